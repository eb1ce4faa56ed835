using UnityEngine;

/// <summary>
/// Holds the global managers. They are added in a fixed order, initialized, then registered for
/// events, and updated every frame in the order they were added.
/// </summary>
public class Context : GameComponentBase
{
	public static Context Me { get; private set; }

	public EventManager EventManager { get; private set; }
	public CookieManager CookieManager { get; private set; }
	public AssetManager AssetManager { get; private set; }
	public TimerManager TimerManager { get; private set; }
	public TeamManager TeamManager { get; private set; }
	public FXManager FXManager { get; private set; }
	public MultiplayerManager MultiplayerManager { get; private set; }
	public GameplayManager GameplayManager { get; private set; }
	public PlayerContextManager PlayerContextManager { get; private set; }
	public ResearchManager ResearchManager { get; private set; }
	public SpawnManager SpawnManager { get; private set; }
	public SelectionManager SelectionManager { get; private set; }
	public LevelManager LevelManager { get; private set; }
	public DayNightManager DayNightManager { get; private set; }
	public CreepManager CreepManager { get; private set; }
	public StatsManager StatsManager { get; private set; }
	public CameraManager CameraManager { get; private set; }
	public PauseManager PauseManager { get; private set; }
	public TriggerZoneManager TriggerZoneManager { get; private set; }
	public AchievementsManager AchievementsManager { get; private set; }
	public AIBrainManager AIBrainManager { get; private set; }
	public DebugManager DebugManager { get; private set; }
	public EnemyWaveManager EnemyWaveManager { get; private set; }
	public GameModeHelperManager GameModeHelperManager { get; private set; }
	public FinalShipManager FinalShipManager { get; private set; }
	public TutorialManager TutorialManager { get; private set; }
	public SaveGameManager SaveGameManager { get; private set; }

	/// <summary>
	/// A match is being played, rather than the main menu shown.
	/// </summary>
	public bool IsGameActive
	{
		get { return GameplayManager != null && GameplayManager.HasGameStarted(); }
	}

	public void Create(GameObject go)
	{
		Me = this;
		SetGO(go);

		EventManager = Add<EventManager>(ComponentType.EventManager);
		CookieManager = Add<CookieManager>(ComponentType.CookieManager);
		AssetManager = Add<AssetManager>(ComponentType.AssetManager);
		TimerManager = Add<TimerManager>(ComponentType.TimerManager);
		TeamManager = Add<TeamManager>(ComponentType.TeamManager);
		FXManager = Add<FXManager>(ComponentType.FXManager);
		MultiplayerManager = Add<MultiplayerManager>(ComponentType.MultiplayerManager);
		GameplayManager = Add<GameplayManager>(ComponentType.GameplayManager);
		PlayerContextManager = Add<PlayerContextManager>(ComponentType.PlayerContextManager);
		ResearchManager = Add<ResearchManager>(ComponentType.ResearchManager);
		SpawnManager = Add<SpawnManager>(ComponentType.SpawnManager);
		SelectionManager = Add<SelectionManager>(ComponentType.SelectionManager);
		LevelManager = Add<LevelManager>(ComponentType.LevelManager);
		DayNightManager = Add<DayNightManager>(ComponentType.DayNightManager);
		CreepManager = Add<CreepManager>(ComponentType.CreepManager);
		StatsManager = Add<StatsManager>(ComponentType.StatsManager);
		CameraManager = Add<CameraManager>(ComponentType.CameraManager);
		PauseManager = Add<PauseManager>(ComponentType.PauseManager);
		TriggerZoneManager = Add<TriggerZoneManager>(ComponentType.TriggerZoneManager);
		AchievementsManager = Add<AchievementsManager>(ComponentType.AchievementsManager);
		AIBrainManager = Add<AIBrainManager>(ComponentType.AIBrainManager);
		DebugManager = Add<DebugManager>(ComponentType.DebugManager);
		EnemyWaveManager = Add<EnemyWaveManager>(ComponentType.EnemyWaveManager);
		GameModeHelperManager = Add<GameModeHelperManager>(ComponentType.GameModeHelperManager);
		FinalShipManager = Add<FinalShipManager>(ComponentType.FinalShipManager);
		TutorialManager = Add<TutorialManager>(ComponentType.TutorialManager);
		SaveGameManager = Add<SaveGameManager>(ComponentType.SaveGameManager);

		Initialize();
		RegisterEvents();

		EventManager.SendEvent(EventId.AllManagersInitialized);
	}

	/// <summary>
	/// Back to the state at launch, without reloading the scene.
	/// </summary>
	public void ResetManagers()
	{
		Destroy();
		EntityFactory.ClearPool();
		Initialize();
		RegisterEvents();
		EventManager.SendEvent(EventId.AllManagersInitialized);
	}
}
