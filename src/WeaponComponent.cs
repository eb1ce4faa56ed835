/*
 * Drives an entity's attacks. While the target is valid, DoUpdate counts down a cooldown. When it
 * expires and the target is in front or very close and within range, DoUpdate announces readiness,
 * except for the selected entity in third person, which relies on the UI buttons. The hit itself
 * comes back later as an animation event, which either requests a projectile or applies melee
 * damage. The special attack heals the entity by three times its attack power if the team can
 * afford the cost. ShootProjectile is public and spawns the projectile entity.
 */
using UnityEngine;

public class WeaponComponent : EntityComponentBase
{
	public WeaponType WeaponType { get; set; }

	public float AttackPower
	{
		get
		{
			// Effective power is base plus buff, so 10 plus 5 gives 15.
			return this.BaseAttackPower + this.AttackPowerBuff;
		}
	}

	public float WeaponRange { get; set; }

	public override void RegisterEvents()
	{
		base.ObserveEvent(EventId.AnimationEventAttackReceived);
		base.ObserveEvent(EventId.AnimationEventSpecialAttackReceived);
		base.ObserveEvent(EventId.UIAttackButtonClicked);
		base.ObserveEvent(EventId.UISpecialAttackButtonClicked);
	}

	public override void OnEvent(EventId eventid, GameEvent args)
	{
		switch (eventid)
		{
		case EventId.UISpecialAttackButtonClicked:
			// UI button events act only on the selected entity, while animation events act only on
			// the entity they name.
			if (EntityUtils.IsSelected(base.Entity))
			{
				this.OnReadyToSpecialAttack();
			}
			break;
		case EventId.AnimationEventSpecialAttackReceived:
			if (args.Entity != null && args.Entity == base.Entity)
			{
				this.PerformSpecialAttack();
			}
			break;
		case EventId.UIAttackButtonClicked:
			if (EntityUtils.IsSelected(base.Entity))
			{
				this.OnReadyToAttack();
			}
			break;
		case EventId.AnimationEventAttackReceived:
			if (args.Entity != null && args.Entity == base.Entity)
			{
				this.PerformAttack();
			}
			break;
		}
	}

	public override void Initialize()
	{
		// The gun locator is looked up by name. If it is missing, projectiles start one unit above
		// the entity.
		this.gunLocator = Utils.FindGameObject(base.Entity.GO, "locator_gun");
		this.cooldownTimer = 0f;
	}

	public override void DoUpdate(float dt)
	{
		if (base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).IsTargetValid())
		{
			this.cooldownTimer -= dt;
			// The timer starts at 0, so the first valid frame fires at once. After that, with a
			// cooldown of 1 and dt of 0.3, the next readiness check comes four frames later. The
			// timer resets even when the checks below fail.
			if (this.cooldownTimer < 0f)
			{
				this.cooldownTimer = this.CooldownTime;
				Vector3 position = base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).Target.Position;
				bool isThirdPerson = Context.Me.GameplayManager.IsThirdPersonView();
				// In third person, the selected entity never attacks automatically.
				if (!isThirdPerson || (isThirdPerson && !EntityUtils.IsSelected(base.Entity)))
				{
					// A target that Utils.IsEqual places within 1 unit of the entity counts even
					// if it is not in front.
					if (EntityUtils.IsTargetInFront(base.Entity, position) || Utils.IsEqual(base.Entity.Position, position, 1f))
					{
						if (this.IsInWeaponRange(position))
						{
							this.OnReadyToAttack();
						}
					}
				}
			}
		}
	}

	private void OnReadyToAttack()
	{
		// The melee whoosh sound plays only in third-person view.
		if (this.WeaponType == WeaponType.Melee && Context.Me.GameplayManager.IsThirdPersonView())
		{
			Context.Me.EventManager.SendEvent(EventId.PlaySFX, base.Entity, "MeleeSwordWhoosh");
		}
		// No damage is dealt here. It is applied when AnimationEventAttackReceived arrives for
		// this entity.
		Context.Me.EventManager.SendEvent(EventId.EntityWeaponReadyToFire, base.Entity);
	}

	private void OnReadyToSpecialAttack()
	{
		Context.Me.EventManager.SendEvent(EventId.EntitySpecialReadyToFire, base.Entity);
	}

	private void PerformAttack()
	{
		if (this.WeaponType == WeaponType.Projectile)
		{
			Context.Me.EventManager.SendEvent(EventId.ShootProjectileRequested, base.Entity);
		}
		else if (this.WeaponType == WeaponType.Melee)
		{
			this.DoMeleeDamage();
		}
	}

	private void PerformSpecialAttack()
	{
		// Affordability is checked first and the cost is consumed after the heal. If the team
		// cannot afford it, nothing happens.
		if (Context.Me.PlayerContextManager.GetPlayer(base.Entity.TeamId).ResourceManager.IsCostAffordable(specialAttackCostId))
		{
			Utils.PlayVFX("vfxSpecialAttackWarrior", base.Entity.Position, Quaternion.identity, null);
			Context.Me.EventManager.SendEvent(EventId.PlaySFX, base.Entity, "WarriorAbility");
			// The heal is three times the current attack power, so 15 power heals 45.
			base.Entity.Get<HealthComponent>(ComponentType.HealthComponent).Heal(this.AttackPower * 3f);
			Context.Me.PlayerContextManager.GetPlayer(base.Entity.TeamId).ResourceManager.TryConsumingCost(specialAttackCostId, base.Entity);
		}
	}

	public void ShootProjectile(string projectileId, string vfxId = null)
	{
		Entity target = base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).Target;
		bool hasTarget = target != null && target.GO != null;
		Vector3 position = (!(this.gunLocator != null)) ? (base.Entity.GO.transform.position + Vector3.up) : this.gunLocator.transform.position;
		Entity entity = EntityFactory.CreateEntity(projectileId, EntityType.Projectile, TeamID.Neutral, position, Quaternion.identity, null, -1);
		// Without a target that has a GameObject, the shot aims 20 units ahead along the entity's
		// forward direction.
		Vector3 targetPosition = (!hasTarget) ? (base.Entity.Position + base.Entity.GO.transform.forward * 20f) : EntityUtils.GetHitPosition(target);
		// AttackPower is read at fire time, so any current buff is included.
		EntityProjectileFactory.SetExtraParams(entity, position, targetPosition, target, base.Entity, this.AttackPower);
		// The muzzle VFX spawns only when both a gun locator and a vfx id exist.
		if (this.gunLocator != null && !string.IsNullOrEmpty(vfxId))
		{
			EntityFactory.CreateEntity(vfxId, EntityType.VFX, TeamID.Neutral, this.gunLocator.transform.position, this.gunLocator.transform.rotation, null, -1);
		}
		Context.Me.EventManager.SendEvent(EventId.EntityPerformedAttack, base.Entity);
	}

	private void DoMeleeDamage()
	{
		this.DoMeleeDamage(this.AttackPower);
	}

	private void DoMeleeDamage(float attackPower)
	{
		// Target validity is checked again because the target can change between readiness and the
		// animation event.
		if (base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).IsTargetValid())
		{
			base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).Target.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(attackPower, base.Entity);
			Context.Me.EventManager.SendEvent(EventId.EntityPerformedAttack, base.Entity);
			Context.Me.EventManager.SendEvent(EventId.PlaySFX, base.Entity, "MeleeSword");
			Entity target = base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).Target;
			if (EntityUtils.IsValid(target) && EntityUtils.IsCharacter(target))
			{
				// The blood effect plays only for valid character targets and is oriented from the
				// target back toward the attacker.
				Utils.PlayVFX("vfxBloodSplatter", EntityUtils.GetHitPosition(target), Quaternion.LookRotation((base.Entity.Position - target.Position).normalized, Vector3.up), null);
			}
		}
	}

	public bool IsInWeaponRange(Vector3 targetPos)
	{
		// This is a squared comparison. With a stored 64, a target at distance 7 gives 49 and is
		// in range.
		return (base.Entity.Position - targetPos).sqrMagnitude <= this.WeaponRangeSquared;
	}

	/// <summary>
	/// These defaults hold until a factory's Configure method overwrites them from the data row.
	/// </summary>
	public float BaseAttackPower = 10f;

	public float CooldownTime = 1f;

	public float WeaponRangeSquared = 8f * 8f;

	private const string specialAttackCostId = "costWarriorSpecialAttack";

	public float AttackPowerBuff;

	private float cooldownTimer;

	private GameObject gunLocator;
}
