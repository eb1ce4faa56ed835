/*
 * Picks each mode's rules class; saves store the mode as its int.
 */
namespace Shared
{
	public enum GameMode
	{
		Zen,
		Infinite,
		NoResource,
		BuildShip,
		QuickSurvival,
		Campaign,
		Adventure,
		RogueLite,
		TowerRush,
		VillageVsVillageAI,
		SameDevice1v1,
		FixedDays,
	}
}
