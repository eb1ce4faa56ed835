using Shared;
using UnityEngine;

/// <summary>
/// The rules of the mode being played. The base is the classic match: a village on the default
/// map that must survive a number of days, with enemy waves at night; each mode changes what
/// differs.
/// </summary>
public abstract class GameModeBase
{
	public const string TOWN_CENTER_ID = "buildingTownCenter";

	protected bool isLimitless;

	public abstract GameMode Mode { get; }

	// Multiplayer
	public virtual bool IsMultiplayerMode() { return !PhotonNetwork.offlineMode; }
	public virtual bool DidMultiplayerOpponentDisconnect() { return MultiplayerManager.Instance.DidOpponentDisconnect; }

	// Camera
	public virtual bool IsCameraStatic() { return false; }
	// While the camera rig follows the hero, the camera keeps its plain offset from the rig.
	public virtual Vector3 GetCameraInitialPosition() { return DebugEngine.Instance.followPlayerTopDownView ? Vector3.zero : GetVillageBasePos(Context.Me.PlayerContextManager.LocalPlayerTeamId); }
	public virtual Vector3 GetCameraInitialRotation() { return new Vector3(40f, -135f, 0f); }
	public virtual float GetCameraInitialZoom() { return 15f; }
	public virtual bool ShouldCenterCameraOnPlayer() { return !DebugEngine.Instance.followPlayerTopDownView; }

	// Level
	public virtual GameLevelType GetGameLevelType() { return GameLevelType.DefaultSquare; }
	public virtual void GenerateLevelInfo() { }
	public virtual LevelInfo GetLevelInfo() { return null; }

	// Positions
	public virtual bool ShouldGetSpawnPositionsFromLevel() { return true; }
	public virtual Vector3 GetPirateBasePos() { return new Vector3(-60f, 0f, 60f); }
	public virtual Vector3 GetBarbarianBasePos() { return new Vector3(60f, 0f, 60f); }
	public virtual Vector3 GetGangFightPos() { return new Vector3(0f, 0f, 95f); }

	/// <summary>
	/// Where a team's village stands: the local player's south of the middle, the enemy's north.
	/// </summary>
	public virtual Vector3 GetVillageBasePos(TeamID team)
	{
		switch (team)
		{
			case TeamID.Enemy:
			case TeamID.Friendly2:
				return new Vector3(0f, 0f, 60f);
			default:
				return new Vector3(0f, 0f, -20f);
		}
	}

	// Spawning and AI
	public virtual bool ShouldSpawnMob() { return true; }
	public virtual bool ShouldSpawnEnemiesAtNight() { return true; }
	public virtual bool ShouldUseAIManager() { return false; }
	public virtual string GetAIBehaviourName() { return null; }
	public virtual bool ShouldSetDefaultStance(TeamID team) { return false; }
	public virtual bool HasMultipleVillages() { return false; }
	public virtual bool AreAllUnitsUnlockedByDefault() { return false; }

	// HUD and popups
	public virtual bool ShouldShowScore() { return false; }
	public virtual bool ShouldShowDays() { return true; }
	public virtual bool ShouldShowGoal() { return true; }
	public virtual string GetGoalText() { return LocalizationManager.Instance.GetString("goal_" + Mode.ToString().ToLower()); }
	public virtual bool IsGameModeClassicGameplay() { return true; }
	public virtual bool ShouldShowMinimap() { return true; }
	public virtual bool ShouldShowBuildButton() { return true; }
	public virtual bool CanTrainVillagers() { return true; }
	public virtual bool HasLimitedPopulationSpace() { return true; }
	public virtual bool HasFiniteDaysLeft() { return true; }
	public virtual bool HasLimitedResources() { return !isLimitless; }

	// Outcome
	public virtual bool IsWinnableGameMode() { return true; }
	public virtual bool ShouldMoveOnToNextLevel() { return false; }

	/// <summary>
	/// After a watched ad the lost town center stands again.
	/// </summary>
	public virtual void ReviveGame()
	{
		TeamID team = Context.Me.PlayerContextManager.LocalPlayerTeamId;
		Context.Me.SpawnManager.SpawnBuilding(TOWN_CENTER_ID, GetVillageBasePos(team), team);
	}

	// Setup
	public void SetLimitlessResources(bool limitless)
	{
		isLimitless = limitless;
	}
}
