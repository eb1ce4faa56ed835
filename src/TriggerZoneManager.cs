/*
 * Turns trigger-zone contacts into game events. HandleTriggerZoneEntered handles both entering and
 * leaving through its entered flag, and picks the zone's team from the zone id. Base zones report
 * EntityReachedBase only for entities of that team. The adventure exit forwards every contact. The
 * crystal mine sends a single capture event, guarded by IsMineCaptured, which Initialize and
 * Destroy clear.
 */
using UnityEngine;


public class TriggerZoneManager : ManagerBase
{
	public bool IsMineCaptured = false;

	// -------------------------------------------------------------------
	public TriggerZoneManager()
	{
	}
	// -------------------------------------------------------------------
	public override void RegisterEvents()
	{
		ObserveEvent(EventId.TriggerZoneEntered);
		ObserveEvent(EventId.TriggerZoneExited);
	}
	// -------------------------------------------------------------------
	public override void OnEvent(EventId eventid, GameEvent args)
	{
		switch(eventid)
		{
			case EventId.TriggerZoneEntered:
				{
				}
				break;

			case EventId.TriggerZoneExited:
				{
				}
				break;
		}
	}
	// -------------------------------------------------------------------
	public void HandleTriggerZoneEntered(bool entered, Entity triggerZoneEntity, Entity entityEntered, string triggerZoneId)
	{
		// Invalid or dead entities are ignored for every zone.
		if (!EntityUtils.IsValidAndAlive(entityEntered))
		{
			return;
		}

		TeamID triggerZoneTeam = TeamID.Neutral;
		bool isOurBase = false;

		switch (triggerZoneId)
		{
			case "friendlyBase":
			{
				isOurBase = true;

				// A friendly base belongs to the team of its own zone entity, while an enemy base
				// is always TeamID.Enemy.
				triggerZoneTeam = triggerZoneEntity.TeamId;
				break;
			}

			case "enemyBase":
			{
				isOurBase = true;

				triggerZoneTeam = TeamID.Enemy;
				break;
			}

			case "adventureExit":
			{
				// Every valid entity is forwarded, on both entering and leaving, and the base
				// check below is skipped.
				Context.Me.EventManager.SendEvent(EventId.EntityReachedAdventureExit, entityEntered, entered);
				return;
			}

			case "crystalMine":
			{
				triggerZoneTeam = Context.Me.PlayerContextManager.LocalPlayerTeamId;

				// A unit of the player's team entering captures the mine, once until Initialize or
				// Destroy clears the flag.
				if (entered && entityEntered.TeamId == triggerZoneTeam && !IsMineCaptured)
				{
					IsMineCaptured = true;
					Context.Me.EventManager.SendEvent(EventId.CrystalMineCaptured, true);
				}

				break;
			}
		}

		if (isOurBase)
		{
			// Entities of another team reaching a base send no event, and unknown zone ids fall
			// through without sending any.
			if (entityEntered.TeamId != triggerZoneTeam)
			{
				return;
			}

			Context.Me.EventManager.SendEvent(EventId.EntityReachedBase, entityEntered, entered);
		}
	}
	public override void Initialize()
	{
		IsMineCaptured = false;
	}

	public override void Destroy()
	{
		IsMineCaptured = false;
		
		base.Destroy();
	}
}
