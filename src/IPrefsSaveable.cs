/// <summary>
/// A player preference kept across runs through ES2.
/// </summary>
public interface IPrefsSaveable
{
	void LoadPrefs();
	void SavePrefs();
}
