/*
 * Base for components tied to one entity: SetEntity links it, and adding it to a container binds
 * its GameObject.
 */
using UnityEngine;

public abstract class EntityComponentBase : GameComponentBase {
    public Entity Entity { get; private set; }
    
    protected EntityComponentBase () {
    }

    public void SetEntity (Entity entity) {
        Entity = entity;
    }

    public override void OnAddedToContainer (GameObject parentGO) {
        base.OnAddedToContainer (parentGO);
        SetGO (parentGO);
    }

    protected bool IsSameEntity (GameEvent args) {
        // True only when the event names this component's own entity.
        return args != null && args.Entity != null && args.Entity == Entity;
    } 
}
