using Shared;
using UnityEngine;

/// <summary>
/// Survive the set number of days.
/// </summary>
public class FixedDaysGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.FixedDays; } }
}

/// <summary>
/// Survive as many days as possible.
/// </summary>
public class InfiniteGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.Infinite; } }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool IsWinnableGameMode() { return false; }
}

/// <summary>
/// Build in peace: no enemies come at night.
/// </summary>
public class ZenGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.Zen; } }
	public override bool ShouldSpawnEnemiesAtNight() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool IsWinnableGameMode() { return false; }
	public override bool ShouldShowGoal() { return false; }
}

/// <summary>
/// Survive without gathering: resources never run out.
/// </summary>
public class NoResourceGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.NoResource; } }
	public override bool HasLimitedResources() { return false; }
}

/// <summary>
/// Win by building the ship before the enemy wins.
/// </summary>
public class BuildShipGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.BuildShip; } }
	public override bool HasFiniteDaysLeft() { return false; }
}

/// <summary>
/// Waves come one after another, day and night; the score is the waves survived.
/// </summary>
public class QuickSurvivalGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.QuickSurvival; } }
	public override bool ShouldShowScore() { return true; }
	public override bool ShouldShowDays() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool IsWinnableGameMode() { return false; }
	public override bool IsGameModeClassicGameplay() { return false; }
	public override bool ShouldSpawnMob() { return false; }
}

/// <summary>
/// One level after another.
/// </summary>
public class CampaignGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.Campaign; } }
	public override bool ShouldMoveOnToNextLevel() { return true; }
}

/// <summary>
/// Lead the hero to the exit.
/// </summary>
public class AdventureGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.Adventure; } }
	public override bool ShouldShowDays() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool IsGameModeClassicGameplay() { return false; }
	public override bool ShouldSpawnEnemiesAtNight() { return false; }
	public override bool CanTrainVillagers() { return false; }
	public override bool ShouldShowBuildButton() { return false; }
}

/// <summary>
/// A new map from a new seed every run.
/// </summary>
public class RogueLiteGameMode : GameModeBase
{
	private const int MAP_SIZE = 64;
	private const int FILL_PERCENT = 45;
	private const int SQUARE_SIZE = 2;

	private LevelInfo levelInfo;

	public override GameMode Mode { get { return GameMode.RogueLite; } }
	public override GameLevelType GetGameLevelType() { return GameLevelType.GeneratedRuntime; }
	public override bool ShouldGetSpawnPositionsFromLevel() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }

	public override void GenerateLevelInfo()
	{
		levelInfo = new LevelInfo
		{
			seed = Random.Range(0, int.MaxValue),
			width = MAP_SIZE,
			height = MAP_SIZE,
			randomFillPercent = FILL_PERCENT,
			squareSize = SQUARE_SIZE,
		};
	}

	public override LevelInfo GetLevelInfo() { return levelInfo; }
}

/// <summary>
/// Destroy the enemy towers of a ready-made generated level.
/// </summary>
public class TowerRushGameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.TowerRush; } }
	public override GameLevelType GetGameLevelType() { return GameLevelType.GeneratedOffline; }
	public override bool ShouldShowDays() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool ShouldSpawnEnemiesAtNight() { return false; }
	public override bool ShouldSpawnMob() { return false; }
	public override bool IsGameModeClassicGameplay() { return false; }
	public override bool AreAllUnitsUnlockedByDefault() { return true; }
}

/// <summary>
/// Two villages: the enemy's is played by the AI. Destroy its town center.
/// </summary>
public class VillageVsVillageAIGameMode : GameModeBase
{
	public const string AI_BEHAVIOUR = "BehaviourTrees/AIPlayer";

	public override GameMode Mode { get { return GameMode.VillageVsVillageAI; } }
	public override bool HasMultipleVillages() { return true; }
	public override bool ShouldUseAIManager() { return !IsMultiplayerMode(); }
	public override string GetAIBehaviourName() { return AI_BEHAVIOUR; }
	public override bool ShouldSpawnEnemiesAtNight() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool ShouldSetDefaultStance(TeamID team) { return team == TeamID.Enemy; }
}

/// <summary>
/// Two players on one device, village against village; the camera shows the whole map.
/// </summary>
public class SameDevice1v1GameMode : GameModeBase
{
	public override GameMode Mode { get { return GameMode.SameDevice1v1; } }
	public override bool HasMultipleVillages() { return true; }
	public override bool IsCameraStatic() { return true; }
	public override bool ShouldCenterCameraOnPlayer() { return false; }
	public override Vector3 GetCameraInitialPosition() { return new Vector3(0f, 60f, -40f); }
	public override Vector3 GetCameraInitialRotation() { return new Vector3(45f, 0f, 0f); }
	public override float GetCameraInitialZoom() { return 45f; }
	public override bool ShouldSpawnEnemiesAtNight() { return false; }
	public override bool ShouldSpawnMob() { return false; }
	public override bool HasFiniteDaysLeft() { return false; }
	public override bool ShouldShowMinimap() { return false; }
}
