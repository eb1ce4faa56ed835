/*
 * Builds the HUD's goal line, counts the enemies that reached the village, and wins an adventure
 * when the main hero reaches the exit. Until GameplayManager reports a started match, every event
 * but GameStarted is dropped. The count goes through ISaveable as a single int, so a restored
 * match keeps it.
 */
using Shared;

/// <summary>
/// Tracks the goal of the mode being played and tells the HUD how it stands: the days left, the
/// enemy towers left, the enemies that reached the village; and ends the match when the goal is
/// met.
/// </summary>
public class GameModeHelperManager : ManagerBase, ISaveable
{
	/// <summary>
	/// Enemies that got into the village.
	/// </summary>
	public int EnemyTeamScore { get; private set; }

	public override void Initialize()
	{
		EnemyTeamScore = 0;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.DaysSurvivedChanged);
		ObserveEvent(EventId.EntityDied);
		ObserveEvent(EventId.EntityReachedBase);
		ObserveEvent(EventId.EntityReachedAdventureExit);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (!Context.Me.GameplayManager.HasGameStarted() && eventId != EventId.GameStarted)
		{
			return;
		}

		switch (eventId)
		{
			case EventId.GameStarted:
				// A restored match keeps the count that Load read before the match started.
				if (!Context.Me.GameplayManager.IsSavedGame)
				{
					EnemyTeamScore = 0;
				}
				UpdateGoalStatus();
				break;
			case EventId.DaysSurvivedChanged:
			case EventId.EntityDied:
				UpdateGoalStatus();
				break;
			case EventId.EntityReachedBase:
				// Only arrivals flagged true and made by Enemy-team entities count; each adds one
				// and sends the new total.
				if (args.BoolValue && args.Entity.TeamId == TeamID.Enemy)
				{
					EnemyTeamScore++;
					Context.Me.EventManager.SendEvent(EventId.EnemyTeamScoreChanged, EnemyTeamScore);
				}
				break;
			case EventId.EntityReachedAdventureExit:
				if (args.BoolValue && args.Entity == Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player)
				{
					Context.Me.GameplayManager.EndGame(true);
				}
				break;
		}
	}

	private void UpdateGoalStatus()
	{
		GameModeBase gameMode = Context.Me.GameplayManager.GameModeObject;
		string status = null;
		// With Days 3 and a win target of 10, the days format gets 3 and 10; tower rush gets the
		// live enemy tower spawners; other modes send nothing.
		if (gameMode.HasFiniteDaysLeft())
		{
			status = string.Format(LocalizationManager.Instance.GetString("goal_status_days"), Context.Me.GameplayManager.Days, DebugEngine.Instance.GetDaysLeftToWin());
		}
		else if (gameMode.Mode == GameMode.TowerRush)
		{
			status = string.Format(LocalizationManager.Instance.GetString("goal_status_towers"), CountEnemyBuildings(BuildingType.EnemyTowerSpawner));
		}
		if (status != null)
		{
			Context.Me.EventManager.SendEvent(EventId.GoalStatusUpdated, status);
		}
	}

	public int CountEnemyBuildings(BuildingType type)
	{
		TeamID enemy = Context.Me.PlayerContextManager.LocalPlayerEnemyTeamId;
		// Only the enemy team's live buildings of this type count; GameplayManager wins tower rush
		// when this reaches 0.
		return Utils.GetEntityCount(Context.Me.TeamManager.GetTeam(enemy).EntityList, entity => EntityUtils.IsValidAndAlive(entity) && EntityUtils.IsBuildingType(entity, type, enemy));
	}

	public void Load(ES2Reader reader)
	{
		EnemyTeamScore = reader.Read<int>();
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<int>(EnemyTeamScore);
	}
}
