/*
 * Create makes this the global instance and adds the managers. It builds a controller for each
 * screen from its prefab under the canvas, runs Initialize and then RegisterEvents, and announces
 * AllManagersInitialized. Initialize shows the start menu; the GameStarted event swaps in the four
 * match screens. Each frame the base part updates first, then every screen in the order it was
 * added. ResetManagers takes down and rebuilds the same managers and screens in place, without
 * making new ones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the global managers. They are added in a fixed order, initialized, then registered for
/// events, and updated every frame in the order they were added.
/// </summary>
public class Context : GameComponentBase
{
	/// <summary>
	/// Must match the scene's canvas object; every screen view is put under it.
	/// </summary>
	private const string CANVAS_NAME = "Canvas";
	/// <summary>
	/// The Resources folder of the screen prefabs; the view name is appended to it.
	/// </summary>
	private const string VIEW_PATH = "Prefabs/UI/";

	/// <summary>
	/// Kept in creation order; Initialize, RegisterEvents, update, late update and Destroy all walk
	/// it in that order.
	/// </summary>
	private readonly List<ScreenControllerBase> screens = new List<ScreenControllerBase>();
	private GameObject canvasGO;

	/// <summary>
	/// Set first in Create, before any manager is added.
	/// </summary>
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
		// Also false while the gameplay manager has not been added yet.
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
		// The stats count a day or a kill before the match can end on it.
		StatsManager = Add<StatsManager>(ComponentType.StatsManager);
		GameplayManager = Add<GameplayManager>(ComponentType.GameplayManager);
		PlayerContextManager = Add<PlayerContextManager>(ComponentType.PlayerContextManager);
		ResearchManager = Add<ResearchManager>(ComponentType.ResearchManager);
		SpawnManager = Add<SpawnManager>(ComponentType.SpawnManager);
		SelectionManager = Add<SelectionManager>(ComponentType.SelectionManager);
		LevelManager = Add<LevelManager>(ComponentType.LevelManager);
		DayNightManager = Add<DayNightManager>(ComponentType.DayNightManager);
		CreepManager = Add<CreepManager>(ComponentType.CreepManager);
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

		// The canvas must exist before the screens are added, since AddScreen puts each view under
		// it.
		canvasGO = GameObject.Find(CANVAS_NAME);
		// Only the four screens that ShowMatchScreens switches are kept in properties; the rest
		// live in the list alone.
		StartMenu = AddScreen<ScreenStartMenuController>("ScreenStartMenu");
		GameHUD = AddScreen<ScreenGameHUDController>("ScreenGameHUD");
		ResourceHUD = AddScreen<ScreenResourceHUDController>("ScreenResourceHUD");
		AddScreen<ScreenHealthBarController>("ScreenHealthBar");
		MainBuild = AddScreen<PopupMainBuildController>("PopupMainBuild");
		AddScreen<PopupSingleMultiplayerController>("PopupSingleMultiplayer");
		AddScreen<PopupNewGameController>("PopupNewGame");
		AddScreen<PopupChooseCharacterController>("PopupChooseCharacter");
		AddScreen<PopupMultiplayerConnectionController>("PopupMultiplayerConnection");
		AddScreen<PopupBuildingCreateController>("PopupBuildingCreate");
		AddScreen<PopupStatueController>("PopupStatue");
		AddScreen<PopupItemsController>("PopupItems");
		AddScreen<PopupGamePauseController>("PopupGamePause");
		AddScreen<PopupInfoController>("PopupInfo");
		AddScreen<PopupGameOverController>("PopupGameOver");
		AddScreen<PopupLanguageController>("PopupLanguage");
		AddScreen<PopupOptionsController>("PopupOptions");
		AddScreen<PopupSupportController>("PopupSupport");
		AddScreen<PopupTipsController>("PopupTips");

		// The event is sent last, after everything has registered, so every manager and screen can
		// hear it.
		Initialize();
		RegisterEvents();

		EventManager.SendEvent(EventId.AllManagersInitialized);
	}

	public ScreenStartMenuController StartMenu { get; private set; }
	public ScreenGameHUDController GameHUD { get; private set; }
	public ScreenResourceHUDController ResourceHUD { get; private set; }
	public PopupMainBuildController MainBuild { get; private set; }

	/// <summary>
	/// A screen on its view, made from its layout on the canvas.
	/// </summary>
	private T AddScreen<T>(string viewName) where T : ScreenControllerBase, new()
	{
		GameObject view = Object.Instantiate(Resources.Load<GameObject>(VIEW_PATH + viewName));
		// Keeps the prefab's name instead of the "(Clone)" suffix that Instantiate adds.
		view.name = viewName;
		// Passing false keeps the prefab's local layout relative to the canvas rather than its
		// world position.
		view.transform.SetParent(canvasGO.transform, false);
		T screen = new T();
		// The screen is attached to the context's object before its view is set.
		screen.OnAddedToContainer(GO);
		screen.SetView(view, canvasGO);
		screens.Add(screen);
		return screen;
	}

	/// <summary>
	/// The managers first, then the screens; the main menu shows until a match starts.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		foreach (ScreenControllerBase screen in screens)
		{
			screen.Initialize();
		}
		// The start menu is shown and the match screens hidden until GameStarted arrives.
		ShowMatchScreens(false);
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		foreach (ScreenControllerBase screen in screens)
		{
			screen.RegisterEvents();
		}
		// Context registers itself last, after every screen.
		ObserveEvent(EventId.GameStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.GameStarted)
		{
			ShowMatchScreens(true);
		}
	}

	private void ShowMatchScreens(bool show)
	{
		// The start menu is always in the opposite state to the three match screens.
		StartMenu.Show(!show);
		GameHUD.Show(show);
		ResourceHUD.Show(show);
		MainBuild.Show(show);
	}

	/// <summary>
	/// A screen is updated while it is shown; DoAlwaysOnUpdate runs in any case.
	/// </summary>
	public override void DoUpdate(float dt)
	{
		base.DoUpdate(dt);
		foreach (ScreenControllerBase screen in screens)
		{
			// A hidden screen skips DoUpdate but still gets DoAlwaysOnUpdate.
			if (screen.IsVisible)
			{
				screen.DoUpdate(dt);
			}
			screen.DoAlwaysOnUpdate(dt);
		}
	}

	public override void DoLateUpdate(float dt)
	{
		base.DoLateUpdate(dt);
		foreach (ScreenControllerBase screen in screens)
		{
			if (screen.IsVisible)
			{
				screen.DoLateUpdate(dt);
			}
		}
	}

	public override void Destroy()
	{
		// Screens are destroyed before the base part.
		foreach (ScreenControllerBase screen in screens)
		{
			screen.Destroy();
		}
		base.Destroy();
	}

	/// <summary>
	/// Back to the state at launch, without reloading the scene.
	/// </summary>
	public void ResetManagers()
	{
		// Reuses the existing manager and screen objects, so the properties keep pointing at the
		// same instances. Initialize shows the start menu again, and AllManagersInitialized is
		// sent again for listeners to start over.
		Destroy();
		EntityFactory.ClearPool();
		Initialize();
		RegisterEvents();
		EventManager.SendEvent(EventId.AllManagersInitialized);
	}
}
