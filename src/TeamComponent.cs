/*
 * Tracks the teammate closest to this entity that is being damaged, together with its attacker.
 * The attacker is passed to TargetComponent if that has none. After each accepted update, damage
 * events are ignored for 4 seconds. The pair is cleared when either entity dies or on a manual
 * move, and HasTeammateInDanger reports whether the attacker is an enemy within an extended vision
 * range.
 */
using UnityEngine;

public class TeamComponent : EntityComponentBase
{
	public Entity ClosestAttackedTeammate
	{
		get;
		private set;
	}
	public Entity ClosestTeammateAttacker
	{
		get;
		private set;
	}
	/// <summary>
	/// Cooldown in seconds; while positive, EntityDamaged is ignored.
	/// </summary>
	private float timer;
	public override void Initialize()
	{
		this.ClosestAttackedTeammate = null;
		this.ClosestTeammateAttacker = null;
		this.timer = 0f;
	}
	public bool HasTeammateInDanger()
	{
		return this.IsAttackerInRange() && this.ClosestTeammateAttacker.TeamId != base.Entity.TeamId && this.IsAttackerInRange();
	}
	public override void RegisterEvents()
	{
		base.ObserveEvent(EventId.EntityDied);
		base.ObserveEvent(EventId.EntityDamaged);
		base.ObserveEvent(EventId.EntityTargetSet);
		base.ObserveEvent(EventId.EntityManualDestinationSet);
		base.ObserveEvent(EventId.EntityStartedMovingTowardsOwner);
	}
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
		case EventId.EntityDied:
			if (null != args.Entity)
			{
				if (args.Entity == this.ClosestAttackedTeammate)
				{
					this.ClosestAttackedTeammate = null;
				}
				if (args.Entity == this.ClosestTeammateAttacker)
				{
					this.ClosestTeammateAttacker = null;
				}
			}
			return;
		case EventId.EntityDamaged:
			if (null != args.Entity && this.timer <= 0f)
			{
				DamageReceivedEvent damageReceivedEvent = args as DamageReceivedEvent;
				// Heals are skipped, so only real damage can choose a teammate to defend.
				if (!damageReceivedEvent.IsHeal())
				{
					Entity attacker = damageReceivedEvent.Attacker;
					this.HandleEntityDamaged(args.Entity, attacker);
				}
			}
			return;
		// Both references are cleared for these events whatever entity they name, since
		// args.Entity is not checked.
		case EventId.EntityManualDestinationSet:
		case EventId.EntityStartedMovingTowardsOwner:
			this.ClosestAttackedTeammate = null;
			this.ClosestTeammateAttacker = null;
			return;
		default:
			return;
		}
	}
	public override void DoUpdate(float dt)
	{
		base.DoUpdate(dt);
		if (this.timer > 0f)
		{
			this.timer -= dt;
		}
	}
	/// <summary>
	/// Accepts only a valid teammate on this team hit by a valid attacker from another team, and
	/// ignores the pair already stored.
	/// </summary>
	private void HandleEntityDamaged(Entity teammate, Entity attacker)
	{
		if (this.ClosestAttackedTeammate == teammate && this.ClosestTeammateAttacker == attacker)
		{
			return;
		}
		if (!EntityUtils.IsValid(teammate))
		{
			return;
		}
		if (teammate.TeamId != base.Entity.TeamId)
		{
			return;
		}
		if (!EntityUtils.IsValid(attacker))
		{
			return;
		}
		if (attacker.TeamId == base.Entity.TeamId)
		{
			return;
		}
		if (null != this.ClosestAttackedTeammate && null != this.ClosestTeammateAttacker)
		{
			// Squared distances decide: a current teammate 5 away (25) is replaced by a new one 3
			// away (9) but not by one 6 away (36).
			float currentDistSq = (this.ClosestAttackedTeammate.Position - base.Entity.Position).sqrMagnitude;
			float newDistSq = (teammate.Position - base.Entity.Position).sqrMagnitude;
			bool compareDistances = true;
			// A non-building teammate under attack takes over from a building, whatever the
			// distances.
			if (EntityUtils.IsBuilding(this.ClosestAttackedTeammate) && !EntityUtils.IsBuilding(teammate))
			{
				compareDistances = false;
			}
			if (compareDistances && currentDistSq <= newDistSq)
			{
				return;
			}
		}
		this.ClosestAttackedTeammate = teammate;
		this.ClosestTeammateAttacker = attacker;
		TargetComponent targetComponent = base.Entity.Get<TargetComponent>(ComponentType.TargetComponent);
		// An attacker already known to TargetComponent is not overwritten.
		if (null != targetComponent && null == targetComponent.Attacker)
		{
			targetComponent.SetAttacker(this.ClosestTeammateAttacker);
		}
		this.timer = 4f;
	}
	/// <summary>
	/// Uses the real distance against the vision range times a debug multiplier, raised by 1 when
	/// the attacked teammate is a building: with range 7 and multiplier 2 the limit is 14, or 21
	/// for a building.
	/// </summary>
	private bool IsAttackerInRange()
	{
		if (!EntityUtils.IsValid(this.ClosestTeammateAttacker))
		{
			return false;
		}
		float visionMultiplier = DebugEngine.Instance.closestTeammateAttackerVisionMultiplier;
		if (EntityUtils.IsBuilding(this.ClosestAttackedTeammate))
		{
			visionMultiplier += 1f;
		}
		float visionRange = base.Entity.Get<TargetComponent>(ComponentType.TargetComponent).VisionRange;
		float distance = (base.Entity.Position - this.ClosestTeammateAttacker.Position).magnitude;
		return distance <= visionRange * visionMultiplier;
	}
}
