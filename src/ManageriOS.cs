using UnityEngine;

/// <summary>
/// Game Center achievements and leaderboard, and the App Store page.
/// </summary>
public class ManageriOS
{
	private const string APP_STORE_URL = "https://app.example/ios";

	public void OpenRatingPage()
	{
		Application.OpenURL(APP_STORE_URL);
	}

	public void ShowAchievements()
	{
		Social.ShowAchievementsUI();
	}

	public void ShowLeaderBoard()
	{
		Social.ShowLeaderboardUI();
	}

	public bool IsATestflightBuild()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer && Application.installMode == ApplicationInstallMode.Adhoc;
	}

	/// <summary>
	/// Makes the achievement known to Game Center, not yet earned.
	/// </summary>
	public void RegisterAchievement(string achievementId)
	{
		ReportProgress(achievementId, 0.0);
	}

	public void UnlockAchievement(string achievementId)
	{
		ReportProgress(achievementId, 100.0);
	}

	private void ReportProgress(string achievementId, double progress)
	{
		Social.ReportProgress(achievementId, progress, success =>
		{
			Debug.LogFormat("Achievement {0} reported: {1}", achievementId, success);
		});
	}
}
