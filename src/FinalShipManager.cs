using Shared;

/// <summary>
/// The ship of the build-ship mode: every second it takes what it can of one food, one wood and
/// one gold from the village until DebugEngine.shipCost is reached, and then the village sails away
/// and wins.
/// </summary>
public class FinalShipManager : ManagerBase, ISaveable
{
	private const float BUILD_INTERVAL = 1f;

	private int resourcesBuilt;
	private float buildTimer;

	public int BuildPercent
	{
		get { return DebugEngine.Instance.shipCost <= 0 ? 100 : resourcesBuilt * 100 / DebugEngine.Instance.shipCost; }
	}

	public override void Initialize()
	{
		resourcesBuilt = 0;
		buildTimer = BUILD_INTERVAL;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.GameStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.GameStarted && !Context.Me.GameplayManager.IsSavedGame)
		{
			Initialize();
		}
	}

	public override void DoUpdate(float dt)
	{
		if (!Context.Me.GameplayManager.HasGameStarted() || Context.Me.GameplayManager.GameModeObject.Mode != GameMode.BuildShip)
		{
			return;
		}

		buildTimer -= dt;
		if (buildTimer > 0)
		{
			return;
		}
		buildTimer = BUILD_INTERVAL;

		ResourceManager resources = Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager;
		int before = resourcesBuilt;
		foreach (ResourceType type in new[] { ResourceType.Food, ResourceType.Wood, ResourceType.Stone })
		{
			if (resourcesBuilt < DebugEngine.Instance.shipCost && resources.GetResourceAmount(type) > 0)
			{
				resources.RewardResources(type == ResourceType.Food ? -1 : 0, type == ResourceType.Wood ? -1 : 0, type == ResourceType.Stone ? -1 : 0, null);
				resourcesBuilt++;
			}
		}

		if (resourcesBuilt != before)
		{
			Context.Me.EventManager.SendEvent(EventId.FinalShipBuildPercent, BuildPercent);
			if (resourcesBuilt >= DebugEngine.Instance.shipCost)
			{
				Context.Me.GameplayManager.EndGame(true);
			}
		}
	}

	public void Load(ES2Reader reader)
	{
		resourcesBuilt = reader.Read<int>();
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<int>(resourcesBuilt);
	}
}
