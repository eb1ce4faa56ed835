/// <summary>
/// How many villagers and warriors a player has, against the room the town center and houses
/// give.
/// </summary>
public class PopulationManager : ManagerBase
{
	/// <summary>
	/// Each town center adds this much room, so one town center and two houses give a PopulationMax
	/// of 5 + 5 + 5 = 15.
	/// </summary>
	public const int POPULATION_PER_TOWN_CENTER = 5;
	public const int POPULATION_PER_HOUSE = 5;

	public TeamID TeamId { get; private set; }

	public int Population { get; private set; }

	public int PopulationMax { get; private set; }

	public void Setup(TeamID teamId, PlayerContext playerContext)
	{
		TeamId = teamId;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.EntityInitialized);
		ObserveEvent(EventId.EntityDied);
		ObserveEvent(EventId.EntityCaptured);
		ObserveEvent(EventId.EntityHired);
		ObserveEvent(EventId.GameStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		// GameStarted always recounts. Other events recount only when their entity is a character
		// or a building, and args is dereferenced for them, so those events must carry a non-null
		// args.
		if (eventId == EventId.GameStarted || (args.Entity != null && (EntityUtils.IsCharacter(args.Entity) || EntityUtils.IsBuilding(args.Entity))))
		{
			Count();
		}
	}

	/// <summary>
	/// Room for one more; when there is none, the local player is told to build houses.
	/// </summary>
	public bool HasSpace()
	{
		GameModeBase gameMode = Context.Me.GameplayManager.GameModeObject;
		// A mode without limited population space always has room, and nothing is counted or sent.
		// With no mode object the limit still applies.
		if (gameMode != null && !gameMode.HasLimitedPopulationSpace())
		{
			return true;
		}
		// Counting first means the answer reflects the current entities rather than the totals
		// left by the last event.
		Count();
		if (Population < PopulationMax)
		{
			return true;
		}
		// Only the local player's team gets PopulationLimitReached; other teams just get false.
		if (TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
		{
			Context.Me.EventManager.SendEvent(EventId.PopulationLimitReached);
		}
		return false;
	}

	private void Count()
	{
		int population = 0;
		int populationMax = 0;
		foreach (Entity entity in Context.Me.TeamManager.GetTeam(TeamId).EntityList)
		{
			BuildingType buildingType;
			// Invalid or dead entities neither use room nor give it.
			if (!EntityUtils.IsValidAndAlive(entity))
			{
				continue;
			}
			// Player entities never count, even when they are villagers or warriors. Because of
			// the else-if, a counted unit is never also checked as a building.
			if ((EntityUtils.IsVillager(entity) || EntityUtils.IsWarrior(entity)) && !EntityUtils.IsPlayer(entity))
			{
				population++;
			}
			else if (EntityUtils.TryGetBuildingType(entity, out buildingType))
			{
				if (buildingType == BuildingType.TownCenter)
				{
					populationMax += POPULATION_PER_TOWN_CENTER;
				}
				else if (buildingType == BuildingType.House)
				{
					populationMax += POPULATION_PER_HOUSE;
				}
			}
		}

		// changed must be worked out before the properties are overwritten, or it would always be
		// false.
		bool changed = population != Population || populationMax != PopulationMax;
		Population = population;
		PopulationMax = populationMax;
		if (changed && TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
		{
			Context.Me.EventManager.SendEvent(EventId.PopulationValueChanged, Population);
		}
	}
}
