/*
 * Builds one EntityTeam for each TeamID value, records which teams each team treats as enemies,
 * and drives every team's update, late update and destroy in enum value order. Teams are created
 * and each id gets an empty enemy list before any enemy list is filled, because AddEnemyTeams
 * looks teams up through GetTeam. Lookups for an unknown id log an error and fall back to the
 * Neutral team or its enemy list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamManager : ManagerBase
{
	//----------------------------------------------------------------------------------------------------
	#region Variables

	private Dictionary<int, EntityTeam> teams;
	private List<int> teamList;
	private Dictionary<int, List<EntityTeam>> enemyTeams;

	#endregion	// Variables
	//----------------------------------------------------------------------------------------------------

	public override void OnAddedToContainer(GameObject parentGO)
	{
		base.OnAddedToContainer(parentGO);

		teams = new Dictionary<int, EntityTeam>();
		teamList = new List<int>();
		enemyTeams = new Dictionary<int, List<EntityTeam>>();

		// Every enemy list and team must exist before the AddEnemyTeams calls below, which add
		// team objects looked up by id.
		foreach (var teamId in System.Enum.GetValues(typeof(TeamID)))
		{
			enemyTeams.Add((int)teamId, new List<EntityTeam>());
			AddTeam((TeamID)teamId);
		}

		// The numbers are cast to TeamID. A value with no team logs an error in GetTeam and adds
		// the Neutral team in its place.
		AddEnemyTeams(TeamID.Friendly, 4, 7, 8, 1, 2, 6);
		AddEnemyTeams(TeamID.Friendly2, 3, 7, 8, 1, 2, 6);
		AddEnemyTeams(TeamID.FriendlyNeutral, 7, 8, 1, 2, 6);

		AddEnemyTeams(TeamID.Enemy, 3, 4, 1, 2, 6, 5);
		AddEnemyTeams(TeamID.Enemy2, 3, 4, 1, 2, 6, 5);

		AddEnemyTeams(TeamID.Hostile, 3, 4, 7, 8, 2, 6, 5);
		AddEnemyTeams(TeamID.Hostile2, 3, 4, 7, 8, 1, 6);
		AddEnemyTeams(TeamID.HostileNatural, 3, 4, 7, 8, 1, 2, 5);

		// Neutral gets no entries, so it has no enemies.
		AddEnemyTeams(TeamID.Neutral);
	}

	private float GetUpdateSkipTime(TeamID teamId)
	{
		float updateSkipTime = 0;

		// Team ids with no case here get 0, the same as Neutral.
		switch (teamId)
		{
			case TeamID.Friendly:
			case TeamID.Friendly2:
			{
				updateSkipTime = 0.04f;
				break;
			}

			case TeamID.Neutral:
			{
				updateSkipTime = 0;
				break;
			}

			case TeamID.Enemy:
			case TeamID.Enemy2:
			{
				updateSkipTime = 0.05f;
				break;
			}

			case TeamID.Hostile:
			case TeamID.Hostile2:
			case TeamID.FriendlyNeutral:
			case TeamID.HostileNatural:
			{
				updateSkipTime = 0.052f;
				break;
			}
		}

		return updateSkipTime;
	}

	private void AddTeam(TeamID teamId)
	{
		float updateSkipTime = GetUpdateSkipTime(teamId);
		EntityTeam team = new EntityTeam(teamId, updateSkipTime);
		teamList.Add((int)teamId);
		teams.Add((int)teamId, team);
	}

	public EntityTeam GetTeam(TeamID teamId)
	{
		if (teams.ContainsKey((int)teamId))
		{
			return teams[(int)teamId];
		}

		Debug.LogErrorFormat("GetTeam: Couldn't find team: {0}", teamId);
		// The fallback assumes a Neutral team exists; if it does not, the indexer throws
		// KeyNotFoundException.
		return teams[(int)TeamID.Neutral];
	}

	private void AddEnemyTeams(TeamID teamId, params int[] teams)
	{
		List<EntityTeam> enemyTeamList = enemyTeams[(int)teamId];
		for (int i = 0; i < teams.Length; i++)
		{
			enemyTeamList.Add(GetTeam((TeamID)teams[i]));
		}
	}

	public List<EntityTeam> GetEnemyTeams(TeamID teamId)
	{
		if (enemyTeams.ContainsKey((int)teamId))
		{
			// The stored list itself is returned, so a caller that changes it changes the enemy
			// table for every later caller.
			return enemyTeams[(int)teamId];
		}

		Debug.LogErrorFormat("GetEnemyTeams: Couldn't find team: {0}", teamId);
		return enemyTeams[(int)TeamID.Neutral];
	}

	public override void Destroy()
	{
		for (int i = 0; i < teamList.Count; i++)
		{
			GetTeam((TeamID)teamList[i]).Destroy();
		}

		base.Destroy();
	}

	public override void DoUpdate(float dt)
	{
		for (int i = 0; i < teamList.Count; i++)
		{
			GetTeam((TeamID)teamList[i]).Update(dt);
		}
	}

	public override void DoLateUpdate(float dt)
	{
		for (int i = 0; i < teamList.Count; i++)
		{
			GetTeam((TeamID)teamList[i]).LateUpdate(dt);
		}
	}
}
