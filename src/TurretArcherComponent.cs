/*
 * Drives a turret archer's attack animation. Initialize ensures the turret object carries an
 * AnimationEventObject. When this entity's weapon is ready to fire, the "Attack" trigger is set if
 * the turret has an Animator and the view is active. Otherwise AnimationEventAttackReceived is
 * sent at once, so the attack goes ahead without an animation.
 */
using UnityEngine;

public class TurretArcherComponent : EntityComponentBase
{
	public override void RegisterEvents()
	{
		base.RegisterEvents();
		base.ObserveEvent(EventId.EntityWeaponReadyToFire);
	}
	public override void Initialize()
	{
		base.Initialize();
		// Both components are looked up on the entity, so only entities with a TurretComponent
		// whose TurretGO was found get the AnimationEventObject.
		if (base.Entity.Has<TurretComponent>(ComponentType.TurretComponent) && null != base.Entity.Get<TurretComponent>(ComponentType.TurretComponent).TurretGO)
		{
			TurretComponent turretComponent = base.Entity.Get<TurretComponent>(ComponentType.TurretComponent);
			if (null == turretComponent.TurretGO.GetComponent<AnimationEventObject>())
			{
				turretComponent.TurretGO.AddComponent<AnimationEventObject>();
			}
		}
	}
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		base.OnEvent(eventId, args);
		if (eventId != EventId.EntityWeaponReadyToFire)
		{
			return;
		}
		if (null != args.Entity && args.Entity == base.Entity && base.Entity.Has<TurretComponent>(ComponentType.TurretComponent) && null != base.Entity.Get<TurretComponent>(ComponentType.TurretComponent).TurretGO)
		{
			TurretComponent turretComponent = base.Entity.Get<TurretComponent>(ComponentType.TurretComponent);
			if (null != turretComponent.TurretGO.GetComponent<Animator>() && base.Entity.Get<ViewComponent>(ComponentType.ViewComponent).ViewGO.activeSelf)
			{
				turretComponent.TurretGO.GetComponent<Animator>().SetTrigger("Attack");
			}
			else
			{
				Context.Me.EventManager.SendEvent(EventId.AnimationEventAttackReceived, base.Entity);
			}
		}
	}
}
