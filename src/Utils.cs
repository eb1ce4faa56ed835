/// <summary>
/// Helpers shared across the game.
/// </summary>
public static class Utils
{
	private const string PREFS_FILE_NAME = "prefs.sav";
	private const string UNLOCK_FILE_NAME = "unlocks.sav";

	/// <summary>
	/// The ES2 key of a player preference.
	/// </summary>
	public static string GetPrefTag(string key)
	{
		return string.Format("{0}?tag={1}", PREFS_FILE_NAME, key);
	}

	/// <summary>
	/// The ES2 key of a free-version or purchase unlock, kept apart from the preferences.
	/// </summary>
	public static string GetUnlockFreeVersionTag(string key)
	{
		return string.Format("{0}?tag={1}", UNLOCK_FILE_NAME, key);
	}
}
