/// <summary>
/// The bonuses research at a team's statues gives its units and buildings.
/// </summary>
public class ResearchManager : ManagerBase
{
	public override void RegisterEvents()
	{
		ObserveEvent(EventId.ResearchCompleted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		ResearchComponent research = args.Entity == null ? null : args.Entity.Get<ResearchComponent>(ComponentType.ResearchComponent);
		if (eventId != EventId.ResearchCompleted || research == null)
		{
			return;
		}

		if (research.ResearchType == ResearchType.IncreaseBuildingHitPoints)
		{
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
}
