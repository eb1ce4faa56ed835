using UnityEngine;

public class ItemComponent : EntityComponentBase
{
	#region Getters / Setters

	public ItemVO VO { get; set; }

	#endregion

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		ObserveEvent(EventId.EntityAboutToDie);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.EntityAboutToDie:
				// Only the owning entity's death matters, and without a VO there is nothing to
				// credit.
				if (args.Entity != null && args.Entity == Entity && VO != null)
				{
					// The cast assumes every EntityAboutToDie event carries a DamageReceivedEvent;
					// any other event type throws here.
					var deathEvent = (DamageReceivedEvent) args;

					// Only do this local collection if it's an item, and if we were killed by something on our team
					if (Entity.EntityType == EntityType.Item && deathEvent.Attacker != null &&
					    deathEvent.Attacker.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
					{
						Context.Me.PlayerContextManager.GetMainPlayer().ItemCollectibleManager.CollectItem(Entity.TypeId, VO);
					}
				}
				break;
		}
	}
}
