using Shared;
using UnityEngine;

/// <summary>
/// The match: its mode and difficulty, the view, the days, how it starts (new or restored), is
/// saved, and ends, and the way back to the main menu.
/// </summary>
public class GameplayManager : ManagerBase, ISaveable
{
	private const string VILLAGER_ID = "charVillager";
	private const string SITE_ID = "buildingSite";
	private const int STARTING_VILLAGERS = 3;

	private GameMode gameMode = GameMode.FixedDays;
	private GameDifficulty difficulty = GameDifficulty.Normal;
	private GameViewType viewType = GameViewType.TopDownView;
	private bool hasGameStarted;
	private bool isWaitingForRevive;

	public GameModeBase GameModeObject { get; private set; }

	/// <summary>
	/// Set while a saved match is being restored.
	/// </summary>
	public bool IsSavedGame { get; set; }

	/// <summary>
	/// Days survived; the first day is day 0.
	/// </summary>
	public int Days { get; private set; }

	/// <summary>
	/// The classic mode stands until the player picks one; the managers that run in the main menu
	/// read it.
	/// </summary>
	public override void Initialize()
	{
		hasGameStarted = false;
		isWaitingForRevive = false;
		IsSavedGame = false;
		Days = 0;
		viewType = GameViewType.TopDownView;
		Time.timeScale = 1f;
		if (GameModeObject == null)
		{
			SetGameMode(GameMode.FixedDays);
		}
		Context.Me.StatsManager.LoadAllTimeStats();
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UIStartNewGameClicked);
		ObserveEvent(EventId.UIResumeGameClicked);
		ObserveEvent(EventId.UIViewToggleButtonClicked);
		ObserveEvent(EventId.GamePaused);
		ObserveEvent(EventId.DayStarted);
		ObserveEvent(EventId.EntityDied);
		ObserveEvent(EventId.ReviveGameRequested);
		ObserveEvent(EventId.UIGameExitClicked);
		ObserveEvent(EventId.UIPauseHomeButtonClicked);
		ObserveEvent(EventId.UIResetClicked);
		ObserveEvent(EventId.UIGameOverNextLevelClicked);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.UIStartNewGameClicked:
				StartGame(false);
				break;
			case EventId.UIResumeGameClicked:
				ResumeGame();
				break;
			case EventId.UIViewToggleButtonClicked:
				viewType = viewType == GameViewType.TopDownView ? GameViewType.FirstPersonView : GameViewType.TopDownView;
				Context.Me.EventManager.SendEvent(EventId.GameViewToggled, viewType);
				break;
			case EventId.GamePaused:
				Time.timeScale = args.BoolValue ? 0f : 1f;
				break;
			case EventId.DayStarted:
				if (hasGameStarted)
				{
					Days++;
					Context.Me.EventManager.SendEvent(EventId.DaysSurvivedChanged, Days);
					CheckDaysSurvived();
					SaveGame();
				}
				break;
			case EventId.EntityDied:
				if (hasGameStarted)
				{
					CheckBuildingLost(args.Entity);
				}
				break;
			case EventId.ReviveGameRequested:
				isWaitingForRevive = false;
				break;
			case EventId.UIPauseHomeButtonClicked:
				// Leaving a match for the menu keeps it to continue later.
				SaveGame();
				ReturnToMainMenu();
				break;
			case EventId.UIGameExitClicked:
				ReturnToMainMenu();
				break;
			case EventId.UIResetClicked:
			case EventId.UIGameOverNextLevelClicked:
				RestartGame();
				break;
		}
	}

	public void SetGameDifficulty(GameDifficulty difficulty)
	{
		this.difficulty = difficulty;
	}

	public bool IsDifficultyHard()
	{
		return difficulty == GameDifficulty.Hard;
	}

	public void SetGameMode(GameMode mode)
	{
		gameMode = mode;
		switch (mode)
		{
			case GameMode.Zen: GameModeObject = new ZenGameMode(); break;
			case GameMode.Infinite: GameModeObject = new InfiniteGameMode(); break;
			case GameMode.NoResource: GameModeObject = new NoResourceGameMode(); break;
			case GameMode.BuildShip: GameModeObject = new BuildShipGameMode(); break;
			case GameMode.QuickSurvival: GameModeObject = new QuickSurvivalGameMode(); break;
			case GameMode.Campaign: GameModeObject = new CampaignGameMode(); break;
			case GameMode.Adventure: GameModeObject = new AdventureGameMode(); break;
			case GameMode.RogueLite: GameModeObject = new RogueLiteGameMode(); break;
			case GameMode.TowerRush: GameModeObject = new TowerRushGameMode(); break;
			case GameMode.VillageVsVillageAI: GameModeObject = new VillageVsVillageAIGameMode(); break;
			case GameMode.SameDevice1v1: GameModeObject = new SameDevice1v1GameMode(); break;
			default: GameModeObject = new FixedDaysGameMode(); break;
		}
	}

	public string GetGameModeString()
	{
		return gameMode.ToString();
	}

	public bool HasGameStarted()
	{
		return hasGameStarted;
	}

	public bool IsTopDownView()
	{
		return viewType == GameViewType.TopDownView;
	}

	public bool IsThirdPersonView()
	{
		return viewType == GameViewType.FirstPersonView;
	}

	/// <summary>
	/// A new match gets its villages; a restored one already has its entities back.
	/// </summary>
	private void StartGame(bool isSavedGame)
	{
		IsSavedGame = isSavedGame;
		hasGameStarted = true;
		isWaitingForRevive = false;
		viewType = GameViewType.TopDownView;
		Time.timeScale = 1f;
		if (!isSavedGame)
		{
			Days = 0;
			Context.Me.DayNightManager.Reset();
		}
		// The first match since the start opens with an ad only where the settings ask for it.
		if (DebugEngine.Instance.showAdsBeforeFirstGame || Context.Me.StatsManager.GetCurrentStat(StatsManager.STAT_GAMES_STARTED) > 0)
		{
			DebugEngine.Instance.ShowAd(true);
		}

		Context.Me.EventManager.SendEvent(EventId.GameStarted);
		// A match opens in the top-down view.
		Context.Me.EventManager.SendEvent(EventId.GameViewToggled, viewType);

		if (!isSavedGame)
		{
			SpawnVillage(Context.Me.PlayerContextManager.LocalPlayerTeamId);
			if (GameModeObject.HasMultipleVillages() && !GameModeObject.IsMultiplayerMode())
			{
				SpawnVillage(Context.Me.PlayerContextManager.LocalPlayerEnemyTeamId);
			}
		}
	}

	private void ResumeGame()
	{
		if (Context.Me.SaveGameManager.Load())
		{
			StartGame(true);
		}
		else
		{
			IsSavedGame = false;
			ReturnToMainMenu();
		}
	}

	/// <summary>
	/// The town center, a storage for each resource, a farm, trees and a gold mine nearby, empty
	/// sites to build on, and the first villagers.
	/// </summary>
	private void SpawnVillage(TeamID team)
	{
		Vector3 center = GameModeObject.GetVillageBasePos(team);
		SpawnManager spawn = Context.Me.SpawnManager;
		spawn.SpawnBuilding(GameModeBase.TOWN_CENTER_ID, center, team);
		spawn.SpawnBuilding("buildingGranary", center + new Vector3(-8f, 0f, 0f), team);
		spawn.SpawnBuilding("buildingLumberMill", center + new Vector3(8f, 0f, 0f), team);
		spawn.SpawnBuilding("buildingStoneStorage", center + new Vector3(0f, 0f, -8f), team);
		spawn.SpawnBuilding("buildingFarm", center + new Vector3(-14f, 0f, 6f), team);
		spawn.SpawnBuilding("buildingTree", center + new Vector3(16f, 0f, 6f), team);
		spawn.SpawnBuilding("buildingTree", center + new Vector3(18f, 0f, -4f), team);
		spawn.SpawnBuilding("buildingGoldMine", center + new Vector3(0f, 0f, -16f), team);
		for (int i = 0; i < 4; i++)
		{
			spawn.SpawnBuilding(SITE_ID, center + new Vector3(-12f + i * 8f, 0f, 12f), 0f, true, team);
		}
		if (GameModeObject.CanTrainVillagers())
		{
			for (int i = 0; i < STARTING_VILLAGERS; i++)
			{
				spawn.SpawnCharacter(VILLAGER_ID, Utils.RandomizePosition(center + new Vector3(0f, 0f, 5f), 2f), team);
			}
		}
	}

	private void CheckDaysSurvived()
	{
		if (GameModeObject.HasFiniteDaysLeft() && Days >= DebugEngine.Instance.GetDaysLeftToWin())
		{
			EndGame(true);
		}
		else if (GameModeObject.Mode == GameMode.Infinite && Days > DebugEngine.Instance.InfiniteModeDaysSurvived)
		{
			DebugEngine.Instance.InfiniteModeDaysSurvived = Days;
			ES2.Save(Days, Utils.GetPrefTag("pref_max_days_infinite_mode"));
		}
	}

	/// <summary>
	/// Losing the town center loses the match, or offers a revive; the enemy losing its town
	/// center, or its last tower in tower rush, wins it.
	/// </summary>
	private void CheckBuildingLost(Entity entity)
	{
		BuildingType type;
		if (!EntityUtils.TryGetBuildingType(entity, out type))
		{
			return;
		}
		TeamID local = Context.Me.PlayerContextManager.LocalPlayerTeamId;
		TeamID enemy = Context.Me.PlayerContextManager.LocalPlayerEnemyTeamId;
		if (type == BuildingType.TownCenter && entity.TeamId == local)
		{
			if (DebugEngine.Instance.canReviveFailedGames && !GameModeObject.IsMultiplayerMode() && !isWaitingForRevive)
			{
				isWaitingForRevive = true;
				Context.Me.EventManager.SendEvent(EventId.RevivableGameEnded);
			}
			else
			{
				EndGame(false);
			}
		}
		else if (type == BuildingType.TownCenter && entity.TeamId == enemy && GameModeObject.HasMultipleVillages())
		{
			EndGame(true);
		}
		else if (type == BuildingType.EnemyTowerSpawner && GameModeObject.Mode == GameMode.TowerRush &&
			Context.Me.GameModeHelperManager.CountEnemyBuildings(BuildingType.EnemyTowerSpawner) == 0)
		{
			EndGame(true);
		}
	}

	/// <summary>
	/// The match is over; GameOver tells whether the local player's side won.
	/// </summary>
	public void EndGame(bool friendlyTeamWon)
	{
		if (!hasGameStarted)
		{
			return;
		}
		hasGameStarted = false;
		isWaitingForRevive = false;
		if (GameModeObject.Mode == GameMode.QuickSurvival)
		{
			int score = Context.Me.EnemyWaveManager.Score;
			if (score > DebugEngine.Instance.QuickSurvivalHighScore)
			{
				DebugEngine.Instance.QuickSurvivalHighScore = score;
				ES2.Save(score, Utils.GetPrefTag("pref_high_score_quick_survival"));
			}
		}
		Context.Me.EventManager.SendEvent(EventId.GameOver, friendlyTeamWon);
		Context.Me.StatsManager.SaveAllTimeStats();
		DebugEngine.Instance.ShowAd(false);
	}

	private void SaveGame()
	{
		if (hasGameStarted)
		{
			Context.Me.SaveGameManager.Save();
			Context.Me.StatsManager.SaveAllTimeStats();
		}
	}

	/// <summary>
	/// Clears the match: every entity goes, and the managers start again as at launch.
	/// </summary>
	private void ReturnToMainMenu()
	{
		hasGameStarted = false;
		foreach (TeamID team in System.Enum.GetValues(typeof(TeamID)))
		{
			foreach (Entity entity in Context.Me.TeamManager.GetTeam(team).EntityList.ToArray())
			{
				entity.DeactivateLite();
			}
		}
		Context.Me.ResetManagers();
	}

	/// <summary>
	/// The match again with the same heroes, on player contexts made anew once the screens observe
	/// them, as the hero popup starts a match.
	/// </summary>
	private void RestartGame()
	{
		PlayerContextManager players = Context.Me.PlayerContextManager;
		string heroId = players.GetMainPlayer().PlayerManager.PlayerId;
		string enemyHeroId = players.GetPlayer(players.LocalPlayerEnemyTeamId).PlayerManager.PlayerId;
		ReturnToMainMenu();
		players.CreatePlayerContexts();
		players.GetMainPlayer().PlayerManager.SetPlayerId(heroId);
		players.GetPlayer(players.LocalPlayerEnemyTeamId).PlayerManager.SetPlayerId(enemyHeroId);
		StartGame(false);
	}

	public void Load(ES2Reader reader)
	{
		SetGameMode((GameMode)reader.Read<int>());
		difficulty = (GameDifficulty)reader.Read<int>();
		Days = reader.Read<int>();
		GameModeObject.SetLimitlessResources(reader.Read<bool>());
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<int>((int)gameMode);
		writer.Write<int>((int)difficulty);
		writer.Write<int>(Days);
		writer.Write<bool>(!GameModeObject.HasLimitedResources());
	}
}
