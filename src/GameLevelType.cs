/// <summary>
/// Which map a mode asks for; GameModeBase returns DefaultSquare unless overridden.
/// </summary>
public enum GameLevelType
{
	DefaultSquare,
	GeneratedOffline,
	GeneratedRuntime,
}
