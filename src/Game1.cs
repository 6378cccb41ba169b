/*
 * Runs a one-screen catching game where three food sprites fall at random speeds and the player
 * slides a walking sprite left or right to catch them. Update reads the keyboard, advances the
 * walk animation, moves the sprite and the food, and changes the score held in count. Draw paints
 * a scrolling background, a score bar count pixels wide, the food and the sprite, then a lose or
 * win screen once count leaves its range. Both methods share every field, so Draw's reset of
 * positions and speeds carries into the next Update.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace WindowsGame1
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game1 : Microsoft.Xna.Framework.Game
	{
		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;
		Texture2D myBGTexture;
		Texture2D BarTexture;
		Texture2D mySpriteTexture;
		KeyboardState oldState;
		int Offset_X = 0;
		Texture2D foodTexture;
		private Song se;
		System.Random Ran1=new System.Random();
		/// <summary>
		/// Frames of a 4 by 4 sprite sheet of 128-pixel cells; Draw picks row Dir and column Seq.
		/// </summary>
		Rectangle[,] srcRect = new Rectangle[4,4];
		int pcW = 128;
		int pcH = 128;
		int Dir = 0; //0 - none, 1 - Left, 2 - Right
		int Seq = 0; //Walking sequence 0-1-2-3
		bool pcStop = true;
		double StepDuration = 0;
		int X1=0;
		int Y1=-160;
		int X2=80;
		int Y2=-60;
		int X3=160;
		int Y3=-60;
		int speed1;
		int speed2;
		int speed3;
		/// <summary>
		/// Score, also the bar width in pixels: it starts at 50, gains 20 per catch and loses 8 per
		/// miss; below 0 loses, and 480 or more (the back-buffer width) wins.
		/// </summary>
		int count=50;
		Texture2D WinScreen;
		Texture2D LoseScreen;
		
		public Game1()
		{
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
			IsMouseVisible = true;
			Window.AllowUserResizing = false;
			graphics.PreferredBackBufferWidth  = 480;
			graphics.PreferredBackBufferHeight = 360;
			Window.Title ="食物追追追";
			for(int row = 0; row<4; row++)
			{
				for(int col = 0; col<4; col++)
				{
					// For example, row 1 and column 2 give the cell whose top-left corner is at
					// (256, 128).
					srcRect[row,col] = new Rectangle(col*pcW, row*pcH, pcW, pcH);
						
				}
			}
		}

		protected override void Initialize(){ base.Initialize(); }
		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			myBGTexture = Content.Load<Texture2D>("BG");
			BarTexture = Content.Load<Texture2D>("BAR");
			mySpriteTexture = Content.Load<Texture2D>("troll");
			foodTexture = Content.Load<Texture2D>("MEAT");
			LoseScreen = Content.Load<Texture2D>("GAMEOVER");
			WinScreen = Content.Load<Texture2D>("WIN");
			se = Content.Load<Song>("EAT");
		}

		protected override void UnloadContent(){}
		protected override void Update(GameTime gameTime)
		{
			GamePadState currentState = GamePad.GetState(PlayerIndex.One);
			if (currentState.Buttons.Back == ButtonState.Pressed) this.Exit();
			KeyboardState newState = Keyboard.GetState();
			if (newState.IsKeyDown(Keys.Escape)) this.Exit();
			else if(newState.IsKeyDown(Keys.Right) && Dir!=2)
			{
				Dir = 2;
				Seq = 0;
				pcStop=false;
			}
			else if(newState.IsKeyDown(Keys.Left) && Dir!=1)
			{
				Dir = 1;
				Seq = 0;
				pcStop=false;
			}
			else if(newState.IsKeyDown(Keys.Space) && oldState.IsKeyUp(Keys.Space))
			{
			 pcStop=!pcStop;
			}
				else if(!pcStop)
				{					
					StepDuration += gameTime.ElapsedGameTime.TotalMilliseconds;
					// Every 300 ms of elapsed time the frame steps through 0-1-2-3 and wraps back
					// to 0.
					if(StepDuration > 300)
					{
						StepDuration = 0;
						Seq++;
						Seq %= 4;
					}
				}
			oldState = newState;
			//Move PC
			
						
			if(pcStop)
			{
				speed1 = Ran1.Next(2,5);
				speed2 = Ran1.Next(2,5);
				speed3 = Ran1.Next(3,6);
			}
			else
			{
			// The bound is checked before the step, so Offset_X can end at 212 or -212.
			if(Dir == 2 && Offset_X <= 210)Offset_X +=2;
			else if(Dir == 1 && Offset_X >= -210)Offset_X -=2;
					}			
			// Dir starts at 0, so nothing falls until an arrow key is first pressed; after that,
			// food keeps falling even while stopped.
			if(Dir != 0)
			{
				Y1 += speed1;
				Y2 += speed2;
				Y3 += speed3;
				if (Y1 >= graphics.PreferredBackBufferHeight)
				{
					count-=8;
					Y1 = -100;
					X1 = Ran1.Next(1,graphics.PreferredBackBufferWidth-60);
				    speed1 = Ran1.Next(2,5);
				}
				// A catch needs the food's top between 250 and 330 and its X from the sprite's
				// left edge to 80 pixels right of it. With a 480-wide window and Offset_X 0, that
				// range is 176 to 256; this first food also accepts 20 pixels further left.
				if(Y1 <= 330 && Y1 >= 250&& X1>= Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X - 20 && X1<=Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X+80)
				{
					count+=20;
					MediaPlayer.Play(se);
					Y1 = -100;
					X1 = Ran1.Next(1,graphics.PreferredBackBufferWidth-60);
					speed1 = Ran1.Next(2,5);
				}
				if (Y2 >= graphics.PreferredBackBufferHeight)
				{
					count-=8;
					Y2 = -80;
					X2 = Ran1.Next(1,graphics.PreferredBackBufferWidth-60);
				    speed2 = Ran1.Next(2,5);
				}
				if(Y2 <= 330 && Y2 >= 250 && X2 >=Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X && X2<=Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X+80)
				{
					count+=20;
					MediaPlayer.Play(se);
					Y2 = -60;
					X2 = Ran1.Next(1,graphics.PreferredBackBufferWidth-60);
					speed2 = Ran1.Next(2,5);
				}
				if (Y3 >= graphics.PreferredBackBufferHeight)
				{
					count-=8;
					Y3 = -60;
					X3 = Ran1.Next(1,graphics.PreferredBackBufferWidth-60);
				    speed3 = Ran1.Next(2,6);
				}
				if(Y3 <= 330 && Y3 >= 250 && X3 >=Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X && X3<=Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X+80)
				{
					count+=20;
					MediaPlayer.Play(se);
					Y3 = -75;
					X3 = Ran1.Next(1,graphics.PreferredBackBufferWidth-60);
					speed3 = Ran1.Next(2,6);
				}
			}
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			#region BG
			GraphicsDevice.Clear(Color.CornflowerBlue);
			int screenWidth = graphics.GraphicsDevice.Viewport.Width;
			spriteBatch.Begin();
			
			for (int i =-1; i <= screenWidth / myBGTexture.Width + 1; i++)
			{
				
				// The background scrolls at twice the sprite's offset, wrapped by the texture
				// width; the extra tiles at each end fill the gap this shift leaves.
				Vector2 BGposition = new Vector2(i * myBGTexture.Width - ((Offset_X*2) % myBGTexture.Width), 0);
				spriteBatch.Draw(myBGTexture , BGposition, Color.White );
								
			}
						
			// This is the same left edge the catch tests use; on a 360-high window the top is 360
			// - 60 - 64 = 236.
			Rectangle position = new Rectangle(
				Window.ClientBounds.Width / 2 - pcW / 2 + Offset_X,
				Window.ClientBounds.Height - 60 - pcH / 2,
				pcW,
				pcH);
			Vector2 position1 = new Vector2(X1,Y1);
			Vector2 position2 = new Vector2(X2,Y2);
			Vector2 position3 = new Vector2(X3,Y3);
			Vector2 screenPosition= new Vector2(0,0);
			Rectangle barposition = new Rectangle(0,0,count,20);
			spriteBatch.Draw(BarTexture, barposition, Color.White);
			spriteBatch.Draw(foodTexture , position1, Color.White);
			spriteBatch.Draw(foodTexture , position2, Color.White);
			spriteBatch.Draw(foodTexture , position3, Color.White);
			// Dir selects the sheet row, so only rows 0 to 2 are ever drawn.
			spriteBatch.Draw(mySpriteTexture, position, srcRect[Dir,Seq], Color.White);
            
			// Setting Y to 0 with zero speed holds the food at the top behind the game-over
			// and win screens.
			if(count<0)
			{
				speed1=0;
				speed2=0;
				speed3=0;
				Y1=0;
				Y2=0;
				Y3=0;
				spriteBatch.Draw(LoseScreen, screenPosition, Color.White);
			}
			if(count>=graphics.PreferredBackBufferWidth)
			{
				speed1=0;
				speed2=0;
				speed3=0;
				Y1=0;
				Y2=0;
				Y3=0;
			spriteBatch.Draw(WinScreen, screenPosition,Color.White);
			}
				spriteBatch.End();//結束spriteBatch的畫圖工作
				base.Draw(gameTime);
		}
	}
	#endregion
}
