/*
 * Holds one player's Food, Wood and Stone, starting from DebugEngine amounts (separate ones for
 * quick survival) times a multiplier. Every later change goes through AddAmount, which clamps
 * between zero and the type's maximum and, for the local player, sends the real delta and the new
 * amount. Gains come from ResourceReceivedFromEntity events for this team, from rewards, from the
 * debug full-resources button and from a per-second trickle in quick survival. TryConsumingCost
 * checks a CostVO and deducts it. Save and Load handle the three amounts in RESOURCE_TYPES order.
 */
using System.Collections.Generic;
using Shared;
using UnityEngine;

/// <summary>
/// A player's food, wood and gold (stone), each held up to its maximum. Costs are CostVO ids.
/// In a mode without limited resources everything is affordable and nothing is spent.
/// </summary>
public class ResourceManager : ManagerBase, ISaveable
{
	/// <summary>
	/// This order fixes the Save/Load layout. Nothing is never stored, so reading amounts for
	/// Nothing throws.
	/// </summary>
	private static readonly ResourceType[] RESOURCE_TYPES = { ResourceType.Food, ResourceType.Wood, ResourceType.Stone };

	private readonly Dictionary<ResourceType, int> amounts = new Dictionary<ResourceType, int>();
	/// <summary>
	/// Holds the fractional part of the quick survival trickle between frames.
	/// </summary>
	private float quickSurvivalResources;

	public TeamID TeamId { get; private set; }

	public void Setup(TeamID teamId, PlayerContext playerContext)
	{
		TeamId = teamId;
	}

	public override void Initialize()
	{
		DebugEngine debug = DebugEngine.Instance;
		bool isQuickSurvival = IsGameMode(GameMode.QuickSurvival);
		int multiplier = debug.resourceMultiplier;
		// Starting amounts are written directly, for example 100 food times a multiplier of 2
		// gives 200, so they are not clamped to the maximum the way AddAmount clamps.
		amounts[ResourceType.Food] = (isQuickSurvival ? debug.resourceFoodQuickSurvival : debug.resourceFood) * multiplier;
		amounts[ResourceType.Wood] = (isQuickSurvival ? debug.resourceWoodQuickSurvival : debug.resourceWood) * multiplier;
		amounts[ResourceType.Stone] = (isQuickSurvival ? debug.resourceGoldQuickSurvival : debug.resourceGold) * multiplier;
		quickSurvivalResources = 0;
		foreach (ResourceType type in RESOURCE_TYPES)
		{
			// The starting amounts are announced; SendAmountChanged itself filters for the local
			// player.
			SendAmountChanged(type);
		}
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.ResourceReceivedFromEntity);
		ObserveEvent(EventId.UIDebugFullResourcesClicked);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.ResourceReceivedFromEntity:
				ResourceEvent resourceEvent = (ResourceEvent)args;
				// Every player's manager receives the event, and only the one whose team matches
				// adds the resource.
				if (resourceEvent.TeamId == TeamId)
				{
					AddAmount(resourceEvent.ResourceType, resourceEvent.ResourceAmount);
				}
				break;
			case EventId.UIDebugFullResourcesClicked:
				if (IsLocalPlayer())
				{
					foreach (ResourceType type in RESOURCE_TYPES)
					{
						// Adding a full maximum fills each resource to its cap once the clamp
						// applies.
						AddAmount(type, GetResourceMax(type));
					}
				}
				break;
		}
	}

	/// <summary>
	/// Quick survival pays a trickle of every resource each second.
	/// </summary>
	public override void DoUpdate(float dt)
	{
		if (!IsGameMode(GameMode.QuickSurvival) || !Context.Me.GameplayManager.HasGameStarted())
		{
			return;
		}

		// With a rate of 0.5 and dt of 0.1, 0.05 accrues each frame. After 20 frames it reaches 1,
		// one of each resource is paid, and the remainder carries over.
		quickSurvivalResources += DebugEngine.Instance.quickSurvivalNumResourcesPerSec * dt;
		if (quickSurvivalResources >= 1f)
		{
			int whole = (int)quickSurvivalResources;
			quickSurvivalResources -= whole;
			// This goes through AddAmount, so the trickle is clamped and announced like any other
			// gain.
			RewardResources(whole, whole, whole, null);
		}
	}

	public int GetResourceAmount(ResourceType type)
	{
		return amounts[type];
	}

	public int GetResourceMax(ResourceType type)
	{
		DebugEngine debug = DebugEngine.Instance;
		switch (type)
		{
			case ResourceType.Food:
				return debug.resourceFoodMax;
			case ResourceType.Wood:
				return debug.resourceWoodMax;
			default:
				// Stone, and Nothing as well, fall through to the gold maximum.
				return debug.resourceGoldMax;
		}
	}

	public bool IsCostAffordable(string costId)
	{
		if (!HasLimitedResources())
		{
			return true;
		}
		CostVO cost = BaseVO.GetVO<CostVO>(costId);
		// Stone is compared against the cost's Gold field. In a limited mode, an unknown costId is
		// never affordable.
		return cost != null && amounts[ResourceType.Food] >= cost.Food && amounts[ResourceType.Wood] >= cost.Wood && amounts[ResourceType.Stone] >= cost.Gold;
	}

	/// <summary>
	/// Pays the cost if it can; otherwise the local player is told what is missing.
	/// </summary>
	public bool TryConsumingCost(string costId, Entity forEntity)
	{
		CostVO cost = BaseVO.GetVO<CostVO>(costId);
		if (cost == null)
		{
			return false;
		}
		// The null check comes first, so an unknown costId fails even in a mode with unlimited
		// resources.
		if (!HasLimitedResources())
		{
			return true;
		}

		if (!IsCostAffordable(costId))
		{
			if (IsLocalPlayer())
			{
				// Each resource reports only what is missing; for example, needing 50 wood while
				// holding 30 sends a shortfall of 20, and resources already covered send nothing.
				SendNeedMore(ResourceType.Food, cost.Food);
				SendNeedMore(ResourceType.Wood, cost.Wood);
				SendNeedMore(ResourceType.Stone, cost.Gold);
			}
			return false;
		}

		// Affordability was checked above, so these negative deltas never hit the zero clamp.
		AddAmount(ResourceType.Food, -cost.Food);
		AddAmount(ResourceType.Wood, -cost.Wood);
		AddAmount(ResourceType.Stone, -cost.Gold);
		return true;
	}

	public void RewardResources(int food, int wood, int gold, Entity source)
	{
		AddAmount(ResourceType.Food, food);
		AddAmount(ResourceType.Wood, wood);
		AddAmount(ResourceType.Stone, gold);
	}

	public void RewardResources(string costId, Entity source)
	{
		CostVO cost = BaseVO.GetVO<CostVO>(costId);
		if (cost != null)
		{
			RewardResources(cost.Food, cost.Wood, cost.Gold, source);
		}
	}

	/// <summary>
	/// A resource a villager puts down, as an item of its kind.
	/// </summary>
	public void CreateItem(Vector3 pos, Quaternion rot, ResourceType type)
	{
		// The spawn id is "item" followed by the enum name, for example "itemWood".
		Entity item = Context.Me.SpawnManager.SpawnItem("item" + type, pos, TeamId);
		if (item != null)
		{
			item.GO.transform.rotation = rot;
		}
	}

	private void SendNeedMore(ResourceType type, int needed)
	{
		int missing = needed - amounts[type];
		if (missing > 0)
		{
			Context.Me.EventManager.SendEvent(EventId.NeedMoreResources, type, missing);
		}
	}

	private void AddAmount(ResourceType type, int delta)
	{
		int before = amounts[type];
		// With 90 food, a maximum of 100 and a delta of +20, the result is 100. The delta sent is
		// the real change of 10, not the 20 asked for.
		int after = Mathf.Clamp(before + delta, 0, GetResourceMax(type));
		if (after == before)
		{
			// A change the clamp cancels sends no events.
			return;
		}
		amounts[type] = after;
		if (IsLocalPlayer())
		{
			Context.Me.EventManager.SendEvent(EventId.ResourceDeltaChanged, type, after - before);
			SendAmountChanged(type);
		}
	}

	private void SendAmountChanged(ResourceType type)
	{
		if (IsLocalPlayer())
		{
			Context.Me.EventManager.SendEvent(EventId.ResourceAmountChanged, type, amounts[type]);
		}
	}

	private bool IsLocalPlayer()
	{
		return TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
	}

	private bool HasLimitedResources()
	{
		GameModeBase gameMode = Context.Me.GameplayManager.GameModeObject;
		return gameMode == null || gameMode.HasLimitedResources();
	}

	private bool IsGameMode(GameMode mode)
	{
		GameModeBase gameMode = Context.Me.GameplayManager.GameModeObject;
		return gameMode != null && gameMode.Mode == mode;
	}

	public void Load(ES2Reader reader)
	{
		foreach (ResourceType type in RESOURCE_TYPES)
		{
			// Loaded amounts are stored directly, in the same order Save wrote them, without
			// clamping.
			amounts[type] = reader.Read<int>();
			SendAmountChanged(type);
		}
	}

	public void Save(ES2Writer writer)
	{
		foreach (ResourceType type in RESOURCE_TYPES)
		{
			writer.Write<int>(amounts[type]);
		}
	}
}
