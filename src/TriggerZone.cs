using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area of the level: a character walking into or out of it is reported with the zone's id,
/// to the trigger-zone manager and as TriggerZoneEntered or TriggerZoneExited. A zone under an
/// entity's object belongs to that entity.
/// </summary>
public class TriggerZone : MonoBehaviour
{
	public string triggerZoneId;
	public float radius = 5f;

	private readonly HashSet<Entity> inside = new HashSet<Entity>();

	public void Update()
	{
		if (Context.Me == null || !Context.Me.GameplayManager.HasGameStarted())
		{
			inside.Clear();
			return;
		}

		EntityRef owner = transform.root.GetComponent<EntityRef>();
		Entity zoneEntity = owner == null ? null : owner.Entity;
		foreach (TeamID team in System.Enum.GetValues(typeof(TeamID)))
		{
			foreach (Entity entity in Context.Me.TeamManager.GetTeam(team).EntityList.ToArray())
			{
				if (!EntityUtils.IsCharacter(entity))
				{
					continue;
				}
				Vector3 offset = entity.Position - transform.position;
				offset.y = 0;
				bool isInside = EntityUtils.IsValidAndAlive(entity) && offset.sqrMagnitude <= radius * radius;
				if (isInside != inside.Contains(entity))
				{
					if (isInside)
					{
						inside.Add(entity);
					}
					else
					{
						inside.Remove(entity);
					}
					Context.Me.TriggerZoneManager.HandleTriggerZoneEntered(isInside, zoneEntity, entity, triggerZoneId);
					Context.Me.EventManager.SendEvent(isInside ? EventId.TriggerZoneEntered : EventId.TriggerZoneExited, entity, triggerZoneId);
				}
			}
		}
	}
}
