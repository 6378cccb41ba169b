/*
 * Drives a real Game1 through reflection so its private state can be read and forced. The
 * constructor runs one frame to load content, and each Step swaps the static held-key list,
 * advances game time by 100 ms and calls the protected Update then Draw. Tests place food or score
 * with Set, step, then check fields, back-buffer pixels or MediaPlayer state. Parallelization is
 * off because the key list and MediaPlayer are static and shared by every test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsGame1.Tests
{
	// One RunOneFrame loads the real Game1; each Step then runs its Update and Draw with 100 ms
	// of game time while the given keys are held.
	public class GameTests : IDisposable
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// Total game time grows by this much per Step, so the fifth Step sees 500 ms.
		/// </summary>
		static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(100);
		readonly Game1 game = new Game1();
		// MonoGame DesktopGL keeps the keys held down in this list, which each new game replaces.
		readonly List<Keys> heldKeys = (List<Keys>)typeof(Keyboard)
			.GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		TimeSpan total;

		public GameTests() { game.RunOneFrame(); }

		/// <summary>
		/// MediaPlayer is static and a catch starts playback, so stopping here lets the next test
		/// begin in the Stopped state it asserts.
		/// </summary>
		public void Dispose() { MediaPlayer.Stop(); game.Dispose(); }

		/// <summary>
		/// GetField returns null for a misspelt name, so a wrong name fails with
		/// NullReferenceException rather than a clear message.
		/// </summary>
		T Get<T>(string name) => (T)typeof(Game1).GetField(name, Private).GetValue(game);
		void Set(string name, int value) => typeof(Game1).GetField(name, Private).SetValue(game, value);
		// The character's left edge: the window's centre less half a sprite cell, plus Offset_X.
		int LeftEdge() => 480 / 2 - 128 / 2 + Get<int>("Offset_X");

		void Step(params Keys[] held)
		{
			// Clearing first releases every key from the previous Step; an empty call is how a key
			// release is simulated.
			heldKeys.Clear();
			heldKeys.AddRange(held);
			total += Frame;
			GameTime time = new GameTime(total, Frame);
			// Update runs before Draw, as in the game loop, so Draw shows this frame's state.
			typeof(Game1).GetMethod("Update", Private).Invoke(game, new object[] { time });
			typeof(Game1).GetMethod("Draw", Private).Invoke(game, new object[] { time });
		}

		[Fact]
		public void StartLoadsAllContentAndOpensTheWindow()
		{
			foreach (string texture in new[] { "myBGTexture", "BarTexture", "mySpriteTexture", "foodTexture", "LoseScreen", "WinScreen" })
				Assert.NotNull(Get<Texture2D>(texture));
			Assert.NotNull(Get<Song>("se"));
			Assert.Equal("食物追追追", game.Window.Title);
			Assert.Equal(new Point(480, 360), game.Window.ClientBounds.Size);
		}

		[Fact]
		public void RightAndLeftWalkWithFramesUntilTheEdge()
		{
			Step(Keys.Right);
			Assert.Equal(2, Get<int>("Dir"));
			// The character walks 2 pixels per Step.
			Assert.Equal(2, Get<int>("Offset_X"));
			for (int i = 0; i < 3; i++) Step(Keys.Right);
			Assert.Equal(0, Get<int>("Seq"));
			Step(Keys.Right);
			// Seq changes only on the fifth Step, so frames advance slower than movement; 5 Steps
			// of 2 pixels give Offset_X 10.
			Assert.Equal(1, Get<int>("Seq"));
			Assert.Equal(10, Get<int>("Offset_X"));
			Assert.Equal(new Rectangle(128, 256, 128, 128), Get<Rectangle[,]>("srcRect")[2, 1]);
			for (int i = 0; i < 200; i++) Step(Keys.Right);
			// A further 200 Steps would reach 410, so the walk is clamped at 212, and at -212
			// going left.
			Assert.Equal(212, Get<int>("Offset_X"));
			Step(Keys.Left);
			Assert.Equal(1, Get<int>("Dir"));
			Assert.Equal(0, Get<int>("Seq"));
			for (int i = 0; i < 300; i++) Step(Keys.Left);
			Assert.Equal(-212, Get<int>("Offset_X"));
		}

		[Fact]
		public void SpaceTogglesWalkingOncePerPress()
		{
			Step(Keys.Right);
			Step(Keys.Space);
			Step(Keys.Space);
			Step(Keys.Space);
			Assert.True(Get<bool>("pcStop"));
			// A held Space toggles only once, and while paused Offset_X stays at 2.
			Assert.Equal(2, Get<int>("Offset_X"));
			Step();
			Step(Keys.Space);
			Step();
			Assert.False(Get<bool>("pcStop"));
			// From 2 to 6 is two more 2-pixel moves with no arrow held, so walking resumes in the
			// last direction.
			Assert.Equal(6, Get<int>("Offset_X"));
		}

		[Fact]
		public void FoodFallsOnceADirectionIsChosen()
		{
			Step();
			Assert.Equal(new[] { -160, -60, -60 }, new[] { Get<int>("Y1"), Get<int>("Y2"), Get<int>("Y3") });
			Step(Keys.Left);
			Assert.True(Get<int>("Y1") > -160 && Get<int>("Y2") > -60 && Get<int>("Y3") > -60);
		}

		[Fact]
		public void AMissCostsEightAndACatchAddsTwentyAndPlaysEat()
		{
			Step(Keys.Right);
			Set("speed1", 2);
			Set("Y1", 359);
			Set("X1", 0);
			Step();
			// Count starts at 50, so a miss gives 50 - 8 = 42 and the food restarts at -100.
			Assert.Equal(42, Get<int>("count"));
			Assert.Equal(-100, Get<int>("Y1"));
			Assert.Equal(MediaState.Stopped, MediaPlayer.State);
			Set("Y2", 290);
			Set("X2", LeftEdge() + 40);
			Step();
			// 42 + 20 = 62 for the catch, after which Y2 restarts at -60.
			Assert.Equal(62, Get<int>("count"));
			Assert.Equal(-60, Get<int>("Y2"));
			Assert.Equal(MediaState.Playing, MediaPlayer.State);
		}

		[Theory]
		[InlineData(240, 0, true)]
		[InlineData(321, 0, false)]
		[InlineData(290, -20, true)]
		[InlineData(290, -21, false)]
		[InlineData(290, 81, false)]
		public void TheCatchZoneBordersTheCharacter(int y, int fromLeftEdge, bool caught)
		{
			Step(Keys.Right);
			Set("speed1", 10);
			Set("Y1", y);
			// The character walks 2 more pixels before the catch is checked.
			Set("X1", LeftEdge() + 2 + fromLeftEdge);
			Step();
			// Caught food adds 20 to the starting 50.
			Assert.Equal(caught ? 70 : 50, Get<int>("count"));
		}

		[Theory]
		[InlineData(-1, "LoseScreen")]
		[InlineData(0, "myBGTexture")]
		[InlineData(479, "myBGTexture")]
		[InlineData(480, "WinScreen")]
		public void TheRoundEndsBelowZeroAndAtTheFullBar(int count, string shown)
		{
			Step(Keys.Right);
			Set("count", count);
			Step();
			Color[] drawn = new Color[1], texture = new Color[1];
			// The window's centre pixel is compared with the top-left texel of the expected
			// texture.
			game.GraphicsDevice.GetBackBufferData(new Rectangle(240, 180, 1, 1), drawn, 0, 1);
			Get<Texture2D>(shown).GetData(0, new Rectangle(0, 0, 1, 1), texture, 0, 1);
			Assert.Equal(texture[0], drawn[0]);
			if (shown == "myBGTexture") return;
			// Ending the round sets all three speeds to zero.
			Assert.Equal(0, Get<int>("speed1") + Get<int>("speed2") + Get<int>("speed3"));
			// Pausing behind either screen draws new speeds each frame, yet the food stays at the top.
			Step(Keys.Space);
			for (int i = 0; i < 200; i++) Step();
			Assert.Equal(0, Get<int>("Y1"));
			Assert.Equal(count, Get<int>("count"));
		}

		// Game.Run ends its loop once Exit has set this flag.
		[Fact]
		public void EscapeQuits()
		{
			Step(Keys.Escape);
			// The flag is private to the base Game class, so it is read through typeof(Game).
			Assert.True((bool)typeof(Game).GetField("_shouldExit", Private).GetValue(game));
		}
	}
}
