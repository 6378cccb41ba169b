/*
 * Entry point that creates the game, runs its loop, then disposes it.
 */
#region Using Statements
#endregion

namespace WindowsGame1
{
	static class Program
	{
		
		private static void Main(string[] args)
		{
			using (Game1 game = new Game1())
			{
				game.Run();
			}
		}
	}
}
