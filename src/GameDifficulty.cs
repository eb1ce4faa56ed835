/*
 * The match difficulty, saved as its int; only Hard is tested.
 */
namespace Shared
{
	public enum GameDifficulty
	{
		Easy,
		Normal,
		Hard,
	}
}
