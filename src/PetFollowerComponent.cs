/*
 * Tracks which entity a pet follows and drops that link when either the owner or the pet itself
 * dies.
 */
using UnityEngine;

public class PetFollowerComponent : EntityComponentBase
{
	#region Getters / Setters

	public Entity PetOwnerEntity { get; private set; }

    #endregion

    #region Overrides

    public override void Initialize()
    {
		SetOwner(null);
    }

    public override void RegisterEvents()
    {
	    ObserveEvent(EventId.EntityDied);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
	    switch (eventId)
	    {
		    case EventId.EntityDied:
			    
				if (args.Entity != null && args.Entity == PetOwnerEntity)
				{
					SetOwner(null);
					// When the owner dies the link is cleared first, then the pet's
					// LifeSpanComponent is set up with 20, giving the orphaned pet a limited life.
					Entity.Get<LifeSpanComponent>(ComponentType.LifeSpanComponent).Setup(20);
				}
				else if (args.Entity != null && args.Entity == Entity)
				{
					SetOwner(null);
				}
				break;
	    }
    }
    #endregion

    #region Public Methods

    public void SetOwner(Entity owner)
    {
	    PetOwnerEntity = owner;
    }

    #endregion
}
