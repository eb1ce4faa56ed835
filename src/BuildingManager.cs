using UnityEngine;

/// <summary>
/// A player's buildings: building on the empty sites of the town, upgrading, and training
/// villagers and warriors at the town center and the barracks.
/// </summary>
public class BuildingManager : ManagerBase, ISaveable
{
	public const string BUILDING_SITE_ID = "buildingSite";
	private const string VILLAGER_ID = "charVillager";
	private const string WARRIOR_ID = "charWarrior";
	private const float SPAWN_SPREAD = 3f;

	public TeamID TeamId { get; private set; }

	public void Setup(TeamID teamId)
	{
		TeamId = teamId;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UIUpgradeBuildingClicked);
		ObserveEvent(EventId.UnitButtonClicked);
		ObserveEvent(EventId.VillagerButtonClicked);
		ObserveEvent(EventId.WarriorNeeded);
		ObserveEvent(EventId.WorkerVillagerNeeded);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.WarriorNeeded:
				// The barracks calls up a warrior for free now and then, while there is room.
				if (args.Entity.TeamId == TeamId && Context.Me.PlayerContextManager.GetPlayer(TeamId).PopulationManager.HasSpace())
				{
					Context.Me.SpawnManager.SpawnCharacter(WARRIOR_ID, Utils.RandomizePosition(args.Entity.Position, SPAWN_SPREAD), TeamId);
				}
				return;
			case EventId.WorkerVillagerNeeded:
				if (args.Entity.TeamId == TeamId)
				{
					AssignIdleVillager(args.Entity);
				}
				return;
		}

		if (TeamId != Context.Me.PlayerContextManager.LocalPlayerTeamId)
		{
			return;
		}

		switch (eventId)
		{
			case EventId.UIUpgradeBuildingClicked:
				UpgradeBuilding(args.Entity);
				break;
			case EventId.UnitButtonClicked:
				TrainUnit(args.StringValue);
				break;
			case EventId.VillagerButtonClicked:
				TrainUnit(VILLAGER_ID);
				break;
		}
	}

	/// <summary>
	/// Pays and puts the building on the site; the site goes away.
	/// </summary>
	public Entity BuildAtSite(Entity site, string buildingId)
	{
		EntityVO vo = BaseVO.GetVO<EntityVO>(buildingId);
		PlayerContext player = Context.Me.PlayerContextManager.GetPlayer(TeamId);
		if (vo == null || !EntityUtils.IsValid(site) || string.IsNullOrEmpty(vo.CostId) || !player.ResourceManager.TryConsumingCost(vo.CostId, site))
		{
			return null;
		}

		Vector3 pos = site.Position;
		site.Deactivate(true);
		return Context.Me.SpawnManager.SpawnBuilding(buildingId, pos, TeamId);
	}

	/// <summary>
	/// Puts the building on the team's first empty site; the caller pays for it.
	/// </summary>
	public Entity CreateBuildingAtAvailableSite(string buildingId)
	{
		foreach (Entity entity in Context.Me.TeamManager.GetTeam(TeamId).EntityList)
		{
			if (entity.TypeId == BUILDING_SITE_ID && EntityUtils.IsValid(entity))
			{
				Vector3 pos = entity.Position;
				entity.Deactivate(true);
				return Context.Me.SpawnManager.SpawnBuilding(buildingId, pos, TeamId);
			}
		}
		return null;
	}

	/// <summary>
	/// Up to BuildingComponent.MAX_LEVEL; each level costs the building's price and restores its
	/// health.
	/// </summary>
	private void UpgradeBuilding(Entity building)
	{
		if (!EntityUtils.IsValid(building) || building.TeamId != TeamId)
		{
			return;
		}
		BuildingComponent buildingComponent = building.Get<BuildingComponent>(ComponentType.BuildingComponent);
		if (buildingComponent.LevelNumber >= BuildingComponent.MAX_LEVEL || string.IsNullOrEmpty(buildingComponent.DataVO.CostId))
		{
			return;
		}
		if (Context.Me.PlayerContextManager.GetPlayer(TeamId).ResourceManager.TryConsumingCost(buildingComponent.DataVO.CostId, building))
		{
			buildingComponent.SetLevelNumber(buildingComponent.LevelNumber + 1);
			HealthComponent health = building.Get<HealthComponent>(ComponentType.HealthComponent);
			health.SetCurHealth(health.MaxHealth);
		}
	}

	/// <summary>
	/// Villagers come out of the town center, warriors out of the barracks (or the town center
	/// while there is none), when there is room and the cost is paid.
	/// </summary>
	private Entity TrainUnit(string characterId)
	{
		EntityVO vo = BaseVO.GetVO<EntityVO>(characterId);
		PlayerContext player = Context.Me.PlayerContextManager.GetPlayer(TeamId);
		if (vo == null || string.IsNullOrEmpty(vo.CostId) || !player.PopulationManager.HasSpace() || !player.ResourceManager.TryConsumingCost(vo.CostId, null))
		{
			return null;
		}

		Entity townCenter = FindBuilding(BuildingType.TownCenter);
		Entity barracks = characterId == VILLAGER_ID ? null : FindBuilding(BuildingType.Barracks);
		Entity from = barracks ?? townCenter;
		Vector3 pos = from != null ? from.Position : Context.Me.GameplayManager.GameModeObject.GetVillageBasePos(TeamId);
		return Context.Me.SpawnManager.SpawnCharacter(characterId, Utils.RandomizePosition(pos, SPAWN_SPREAD), TeamId);
	}

	/// <summary>
	/// The nearest villager without a resource site goes to work there.
	/// </summary>
	private void AssignIdleVillager(Entity site)
	{
		Entity closest = null;
		foreach (Entity entity in Context.Me.TeamManager.GetTeam(TeamId).EntityList)
		{
			CharacterResourceComponent resource = entity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
			if (resource != null && EntityUtils.IsValidAndAlive(entity) && !EntityUtils.IsValidAndAlive(resource.ResourceSiteEntity) &&
				EntityUtils.IsEntityACloserThanEntityB(site, entity, closest))
			{
				closest = entity;
			}
		}
		if (closest != null)
		{
			site.Get<BuildingResourceComponent>(ComponentType.BuildingResourceComponent).SetWorker(closest);
		}
	}

	private Entity FindBuilding(BuildingType type)
	{
		foreach (Entity entity in Context.Me.TeamManager.GetTeam(TeamId).EntityList)
		{
			if (EntityUtils.IsBuildingType(entity, type, TeamId))
			{
				return entity;
			}
		}
		return null;
	}

	/// <summary>
	/// The team's buildings, sites included, and its villagers and warriors; the hero is the
	/// player manager's.
	/// </summary>
	private bool IsSaved(Entity entity)
	{
		return EntityUtils.IsValidAndAlive(entity) && !EntityUtils.IsPlayer(entity) &&
			(EntityUtils.IsBuilding(entity) || EntityUtils.IsVillager(entity) || EntityUtils.IsWarrior(entity));
	}

	public void Load(ES2Reader reader)
	{
		int count = reader.Read<int>();
		for (int i = 0; i < count; i++)
		{
			string typeId = reader.Read<string>();
			bool isBuilding = reader.Read<bool>();
			Vector3 pos = reader.Read<Vector3>();
			float health = reader.Read<float>();
			int level = reader.Read<int>();
			Entity entity = isBuilding
				? Context.Me.SpawnManager.SpawnBuilding(typeId, pos, 0f, typeId == BUILDING_SITE_ID, TeamId)
				: Context.Me.SpawnManager.SpawnCharacter(typeId, pos, TeamId);
			entity.Get<HealthComponent>(ComponentType.HealthComponent).SetCurHealth(health);
			if (isBuilding)
			{
				entity.Get<BuildingComponent>(ComponentType.BuildingComponent).SetLevelNumber(level);
			}
		}
	}

	public void Save(ES2Writer writer)
	{
		System.Collections.Generic.List<Entity> entities = Context.Me.TeamManager.GetTeam(TeamId).EntityList.FindAll(IsSaved);
		writer.Write<int>(entities.Count);
		foreach (Entity entity in entities)
		{
			bool isBuilding = EntityUtils.IsBuilding(entity);
			writer.Write<string>(entity.TypeId);
			writer.Write<bool>(isBuilding);
			writer.Write<Vector3>(entity.Position);
			writer.Write<float>(entity.Get<HealthComponent>(ComponentType.HealthComponent).CurHealth);
			writer.Write<int>(isBuilding ? entity.Get<BuildingComponent>(ComponentType.BuildingComponent).LevelNumber : 0);
		}
	}
}
