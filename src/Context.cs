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

		Initialize();
		RegisterEvents();

		EventManager.SendEvent(EventId.AllManagersInitialized);
	}
}
