// Stand-in for Unity's Social API over Game Center: it logs what it is asked and reports nothing anywhere.
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static void ShowAchievementsUI() => Console.WriteLine("Social: achievements shown");

		public static void ShowLeaderboardUI() => Console.WriteLine("Social: leaderboard shown");

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Console.WriteLine("Social: progress " + progress + " on " + achievementID);
			callback(false);
		}
	}
}
