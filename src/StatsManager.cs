//----------------------------------------------------------------------------------------------------

using UnityEngine;
using System.Collections.Generic;


//----------------------------------------------------------------------------------------------------

public class StatsManager : ManagerBase, ISaveable
{
	//----------------------------------------------------------------------------------------------------
	#region Variables

	public const string STAT_GAMES_STARTED = "stat_gamesStarted";
	public const string STAT_GAMES_ENDED = "stat_gamesEnded";
	public const string STAT_DAYS_SURVIVED = "stat_daysSurvived";
	public const string STAT_GAMES_WON = "stat_gamesWon";
	public const string STAT_GAMES_LOST = "stat_gamesLost";

	public const string STAT_RES_FOOD_COLLECTED = "stat_resFoodCollected";
	public const string STAT_RES_WOOD_COLLECTED = "stat_resWoodCollected";
	public const string STAT_RES_STONE_COLLECTED = "stat_resStoneCollected";

	public const string STAT_ENEMIES_DEFEATED = "stat_enemiesDefeated";
	public const string STAT_HOUSES_BUILT = "stat_housesBuilt";
	public const string STAT_ARCHER_TOWERS_BUILT = "stat_archerTowersBuilt";
	public const string STAT_TREES_BUILT = "stat_treesBuilt";
	public const string STAT_FARMS_BUILT = "stat_farmsBuilt";
	public const string STAT_STONEMINES_BUILT = "stat_stoneMinesBuilt";

	public const string STAT_WARRIORS_TRAINED = "stat_warriorsTrained";
	public const string STAT_WARRIORS_DEAD = "stat_warriorsDead";
	public const string STAT_VILLAGERS_TRAINED = "stat_villagersTrained";
	public const string STAT_VILLAGERS_DEAD = "stat_villagersDead";
	public const string STAT_DEERS_KILLED = "stat_deersKilled";

	private const string SAVE_FILE_NAME = "stats_all_time.sav";

	/// <summary>
	/// All-time totals, kept across games in their own save file through LoadAllTimeStats and
	/// SaveAllTimeStats.
	/// </summary>
	private Dictionary<string, Stat> allTimeStats;
	/// <summary>
	/// Per-game values, written into and read from the shared save stream through Save and Load.
	/// </summary>
	private Dictionary<string, Stat> currentStats;
	/// <summary>
	/// The order of this list is the order in which Save writes values and Load reads them.
	/// Reordering or adding ids shifts which value each stat reads from an existing save.
	/// </summary>
	private List<string> statList;

	#endregion	// Variables
	//----------------------------------------------------------------------------------------------------

	public StatsManager()
	{
		allTimeStats = new Dictionary<string, Stat>();
		currentStats = new Dictionary<string, Stat>();

		statList = new List<string>()
		{
			STAT_GAMES_STARTED,
			STAT_GAMES_ENDED,
			STAT_DAYS_SURVIVED,
			STAT_GAMES_WON,
			STAT_GAMES_LOST,

			STAT_RES_FOOD_COLLECTED,
			STAT_RES_WOOD_COLLECTED,
			STAT_RES_STONE_COLLECTED,

			STAT_ENEMIES_DEFEATED,
			STAT_HOUSES_BUILT,
			STAT_ARCHER_TOWERS_BUILT,

			STAT_WARRIORS_DEAD,
			STAT_WARRIORS_TRAINED,
			STAT_VILLAGERS_TRAINED,
			STAT_VILLAGERS_DEAD,
			STAT_DEERS_KILLED,
		};

		// Each listed id gets its own Stat in both dictionaries. Dictionary.Add throws on a
		// repeated id, so each id can appear in the list only once.
		for (int i = 0; i < statList.Count; i++)
		{
			string statId = statList[i];

			allTimeStats.Add(statId, new Stat(statId, 0));
			currentStats.Add(statId, new Stat(statId, 0));
		}
	}

	public override void Initialize()
	{
		foreach (KeyValuePair<string, Stat> kvp in currentStats)
		{
			// The four game-count stats are skipped, so their current values keep running across
			// Initialize calls while every other stat starts again from 0.
			if (kvp.Key == STAT_GAMES_STARTED ||
				kvp.Key == STAT_GAMES_ENDED ||
				kvp.Key == STAT_GAMES_WON ||
				kvp.Key == STAT_GAMES_LOST)
			{
				continue;
			}

			Stat stat = kvp.Value;
			// Stat is a class, so Reset changes the stored object without writing to the
			// dictionary, and the foreach enumeration stays valid.
			stat.Reset();
		}
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.DayStarted);
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.GameOver);
		ObserveEvent(EventId.ResourceDeltaChanged);
		ObserveEvent(EventId.EntityInitialized);
		ObserveEvent(EventId.EntityDied);
	}

	public int GetAllTimeStat(string statId)
	{
		int value = 0;

		// Any id with no entry reads as 0; the same holds for GetCurrentStat.
		if (allTimeStats.ContainsKey(statId))
		{
			Stat stat = allTimeStats[statId];
			value = stat.Value;
		}

		return value;
	}

	public int GetCurrentStat(string statId)
	{
		int value = 0;

		if (currentStats.ContainsKey(statId))
		{
			Stat stat = currentStats[statId];
			value = stat.Value;
		}

		return value;
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.DayStarted:
			{
				IncrementStat(STAT_DAYS_SURVIVED, 1);
				break;
			}

			case EventId.EntityInitialized:
			{
				Entity entity = args.Entity;
				// Only entities on the local player's team count. The first matching kind wins:
				// warrior, then villager, then building.
				if (entity != null && entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
				{
					if (EntityUtils.IsWarrior(entity))
					{
						IncrementStat(STAT_WARRIORS_TRAINED, 1);
					}
					else if (EntityUtils.IsVillager(entity))
					{
						IncrementStat(STAT_VILLAGERS_TRAINED, 1);
					}
					else if (EntityUtils.IsBuilding(entity))
					{
						BuildingType building = BuildingType.Nothing;
						// If the building type cannot be read, or the type has no case below,
						// statId stays null and nothing is counted.
						if (EntityUtils.TryGetBuildingType(entity, out building))
						{
							string statId = null;
							switch (building)
							{
								case BuildingType.House:
								{
									statId = STAT_HOUSES_BUILT;
									break;
								}
								case BuildingType.BaseTurret:
								{
									statId = STAT_ARCHER_TOWERS_BUILT;
									break;
								}
								case BuildingType.Farm:
								{
									statId = STAT_FARMS_BUILT;
									break;
								}
								case BuildingType.Tree:
								{
									statId = STAT_TREES_BUILT;
									break;
								}
								case BuildingType.GoldMine:
								{
									statId = STAT_STONEMINES_BUILT;
									break;
								}
							}

							if (!string.IsNullOrEmpty(statId))
							{
								IncrementStat(statId, 1);
							}
						}
					}
				}
				break;
			}

			case EventId.EntityDied:
			{
				Entity deadEntity = args.Entity;
				if (deadEntity != null)
				{
					// Deaths on TeamID.Enemy or on the local player's enemy team count as defeated
					// enemies whatever their kind. Deaths on the local team are counted by kind,
					// and deaths on any other team count nothing.
					if ((deadEntity.TeamId == TeamID.Enemy) ||
						(deadEntity.TeamId == Context.Me.PlayerContextManager.LocalPlayerEnemyTeamId))
					{
						IncrementStat(STAT_ENEMIES_DEFEATED, 1);
					}
					else if (deadEntity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
					{
						if (EntityUtils.IsWarrior(deadEntity))
						{
							IncrementStat(STAT_WARRIORS_DEAD, 1);
						}
						else if (EntityUtils.IsVillager(deadEntity))
						{
							IncrementStat(STAT_VILLAGERS_DEAD, 1);
						}
						else if (EntityUtils.HasTag(deadEntity, "Deer"))
						{
							IncrementStat(STAT_DEERS_KILLED, 1);
						}
					}
				}
				break;
			}

			case EventId.ResourceDeltaChanged:
			{
				int resourceDelta = args.IntValue;
				// Only gains count. Wood and Stone have their own stats and every other resource
				// type counts as food, so a +5 wood delta adds 5 to wood while a -3 delta is
				// ignored.
				if (resourceDelta > 0)
				{
					string statName = STAT_RES_FOOD_COLLECTED;
					if (args.ResourceType == ResourceType.Wood)
					{
						statName = STAT_RES_WOOD_COLLECTED;
					}
					else if (args.ResourceType == ResourceType.Stone)
					{
						statName = STAT_RES_STONE_COLLECTED;
					}
					IncrementStat(statName, args.IntValue);
				}
				break;
			}

			case EventId.GameStarted:
			{
				IncrementStat(STAT_GAMES_STARTED);
				break;
			}

			case EventId.GameOver:
			{
				IncrementStat(STAT_GAMES_ENDED);
				// BoolValue true counts as a win, false as a loss. Either way the game also counts
				// as ended.
				if (args.BoolValue)
				{
					IncrementStat(STAT_GAMES_WON);
				}
				else
				{
					IncrementStat(STAT_GAMES_LOST);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Adds the amount to both the all-time and the current copy. Ids with no entry are ignored
	/// rather than added.
	/// </summary>
	private void IncrementStat(string statId, int amount = 1)
	{
		if (allTimeStats.ContainsKey(statId))
		{
			Stat stat = allTimeStats[statId];
			stat.Value += amount;
		}

		if (currentStats.ContainsKey(statId))
		{
			Stat stat = currentStats[statId];
			stat.Value += amount;
		}
	}

	public void LoadAllTimeStats()
	{
		for (int i = 0; i < statList.Count; i++)
		{
			string statId = statList[i];
			Stat stat = allTimeStats[statId];

			// Each stat is stored under its own tag in the all-time file, for example
			// stats_all_time.sav?tag=stat_gamesWon. A missing tag leaves the value in memory
			// unchanged.
			string tag = string.Format("{0}?tag={1}", SAVE_FILE_NAME, statId);
			if (ES2.Exists(tag))
			{
				stat.Value = ES2.Load<int>(tag);
			}
		}
	}

	public void SaveAllTimeStats()
	{
		for (int i = 0; i < statList.Count; i++)
		{
			string statId = statList[i];
			Stat stat = allTimeStats[statId];

			ES2.Save<int>(stat.Value, string.Format("{0}?tag={1}", SAVE_FILE_NAME, statId));
		}
	}

	public void Load(ES2Reader reader)
	{
		for (int i = 0; i < statList.Count; i++)
		{
			string statId = statList[i];
			Stat stat = currentStats[statId];

			// Reads one int per id in statList order, matching what Save writes. Reading a stream
			// with fewer values fails partway through.
			stat.Value = reader.Read<int>();
		}
	}

	public void Save(ES2Writer writer)
	{
		for (int i = 0; i < statList.Count; i++)
		{
			string statId = statList[i];
			Stat stat = currentStats[statId];

			writer.Write<int>(stat.Value);
		}
	}

	/// <summary>
	/// A mutable reference type, so a value changed through a dictionary lookup stays changed in
	/// the dictionary.
	/// </summary>
	private class Stat
	{
		public string Id { get; private set; }
		public int Value { get; set; }

		public Stat(string id, int value)
		{
			Id = id;
			Value = value;
		}

		public void Reset()
		{
			Value = 0;
		}
	}
}
