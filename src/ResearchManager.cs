/*
 * Tracks research at statues. On ResearchCompleted it announces building hit point research, and
 * for the local team it also announces the buff granted. It sums finished research of one type
 * over a team's entities. Saving writes every statue that has a research id, keyed by its
 * position. Loading only buffers these entries, and GameStarted then hands each entry to the
 * statues within 0.01 of its position and empties the buffer, so Load has to run before
 * GameStarted for saved research to take effect.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bonuses research at a team's statues gives its units and buildings.
/// </summary>
public class ResearchManager : ManagerBase, ISaveable
{
	/// <summary>
	/// Research read from a save, given back to the statues once they stand again.
	/// </summary>
	private readonly List<KeyValuePair<Vector3, object[]>> savedResearch = new List<KeyValuePair<Vector3, object[]>>();

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.ResearchCompleted);
		ObserveEvent(EventId.GameStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.GameStarted)
		{
			RestoreSavedResearch();
			return;
		}

		// args.Entity may be null on these events, so the component is fetched only when an entity
		// is present.
		ResearchComponent research = args.Entity == null ? null : args.Entity.Get<ResearchComponent>(ComponentType.ResearchComponent);
		if (eventId != EventId.ResearchCompleted || research == null)
		{
			return;
		}

		if (research.ResearchType == ResearchType.IncreaseBuildingHitPoints)
		{
			// This event goes out for every team, unlike the buff notice below, which only the
			// local team gets.
			Context.Me.EventManager.SendEvent(EventId.ResearchBuildingHitPointsCompleted, args.Entity);
		}
		if (args.Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
		{
			Context.Me.EventManager.SendEvent(EventId.BuildingBuffGranted, research.Title);
		}
	}

	/// <summary>
	/// The sum of the completed research of that type at the statues of the entity's team.
	/// </summary>
	public float GetGlobalResearchValue(ResearchType type, Entity entity)
	{
		float value = 0;
		// Every entity of the team is checked, not just statues; those without the component yield
		// null and are skipped. For example, two finished statues with buff totals 10 and 5 give
		// 15.
		foreach (Entity statue in Context.Me.TeamManager.GetTeam(entity.TeamId).EntityList)
		{
			ResearchComponent research = statue.Get<ResearchComponent>(ComponentType.ResearchComponent);
			if (research != null && research.ResearchType == type && research.HasResearched)
			{
				value += research.TotalBuffValue;
			}
		}
		return value;
	}

	private void RestoreSavedResearch()
	{
		foreach (KeyValuePair<Vector3, object[]> saved in savedResearch)
		{
			// Each saved entry is compared with every statue, so all statues within the tolerance
			// of a saved position receive that state. Only statues whose research id is already
			// set are candidates.
			foreach (ResearchComponent research in FindStatues())
			{
				if (Utils.IsEqual(research.Entity.Position, saved.Key, 0.01f))
				{
					object[] state = saved.Value;
					// The indexes follow Load's read order: id, started flag, timer, level. Each
					// cast expects exactly that type.
					research.Set((string)state[0], (bool)state[1], (float)state[2], (int)state[3]);
				}
			}
		}
		// Emptying the buffer keeps a later GameStarted from applying the same save again.
		savedResearch.Clear();
	}

	private IEnumerable<ResearchComponent> FindStatues()
	{
		// Walks every TeamID value, so Save covers the statues of all teams, not just one.
		foreach (TeamID team in System.Enum.GetValues(typeof(TeamID)))
		{
			foreach (Entity entity in Context.Me.TeamManager.GetTeam(team).EntityList)
			{
				ResearchComponent research = entity.Get<ResearchComponent>(ComponentType.ResearchComponent);
				if (research != null && research.HasResearchIdSet)
				{
					yield return research;
				}
			}
		}
	}

	public void Load(ES2Reader reader)
	{
		savedResearch.Clear();
		// The layout is a count followed by, per entry, a position, id, started flag, timer and
		// level, matching Save's write order.
		int count = reader.Read<int>();
		for (int i = 0; i < count; i++)
		{
			Vector3 pos = reader.Read<Vector3>();
			object[] state = { reader.Read<string>(), reader.Read<bool>(), reader.Read<float>(), reader.Read<int>() };
			savedResearch.Add(new KeyValuePair<Vector3, object[]>(pos, state));
		}
	}

	public void Save(ES2Writer writer)
	{
		// The statues are collected into a list first so the count written matches the entries
		// that follow.
		List<ResearchComponent> statues = new List<ResearchComponent>(FindStatues());
		writer.Write<int>(statues.Count);
		foreach (ResearchComponent research in statues)
		{
			writer.Write<Vector3>(research.Entity.Position);
			writer.Write<string>(research.ResearchId);
			writer.Write<bool>(research.HasResearchStarted);
			writer.Write<float>(research.ResearchTimer);
			writer.Write<int>(research.ResearchLevel);
		}
	}
}
