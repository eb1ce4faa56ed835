using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game through the player's own scene set-up, in a fresh data folder.</summary>
	public static class TestGame
	{
		public static string NewDataPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		public static string Start(string dataPath = null)
		{
			dataPath = dataPath ?? NewDataPath();
			Player.Scene.Load(dataPath);
			Player.Program.RunFrames(1);
			return dataPath;
		}

		/// <summary>Start, single player, the mode's button, the first hero.</summary>
		public static string StartMatch(string modeButton, string dataPath = null)
		{
			dataPath = Start(dataPath);
			Run("click Start", "click SinglePlayer", "click " + modeButton, "click ChooseChief");
			return dataPath;
		}

		public static string Screen() => Player.ScreenText.Show();

		public static void Run(params string[] commands)
		{
			foreach (var command in commands)
			{
				Player.Program.Run(command);
			}
		}
	}
}
