/*
 * Picks what an entity attacks. A valid manual target takes priority. Otherwise, after a random
 * wait, a search scans enemy teams one team per update and takes the closest valid entity in
 * vision range. Target validity can be cached for a frame, and the cache is cleared in
 * DoLateUpdate. Death, swap and move events drop stale references. The recorded Attacker allows
 * friendly-neutral entities to be targeted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetComponent : EntityComponentBase
{
	private float visionRange = 7f;
	private float searchTimer;
	/// <summary>
	/// Wait between searches, rerolled at each search: 0.5–0.9 s on screen and 2–5 s off screen, so
	/// off-screen entities search less often.
	/// </summary>
	private float SEARCH_TIME = 0.5f;
	private bool isFindingTarget;
	private int lastEntityListIndex;
	/// <summary>
	/// Enemy teams scanned per call to FindTarget.
	/// </summary>
	private int numPerFrame = 1;
	private float findTargetTimer;
	/// <summary>
	/// Seconds a search phase may last before DoUpdate ends it, even if not every team has been
	/// scanned.
	/// </summary>
	private float FIND_TARGET_MAX_TIME = 1f;
	private bool isTargetValidCacheSet;
	/// <summary>
	/// Result of the parameterless IsTargetValid for the current frame; it is valid only while the
	/// flag above is set.
	/// </summary>
	private bool isTargetValidCache;
	public Entity Target
	{
		get;
		private set;
	}
	public GameObject HitLocator
	{
		get;
		private set;
	}
	public float VisionRangeSquared
	{
		get;
		private set;
	}
	/// <summary>
	/// The setter keeps the squared range in step, so range checks compare squared distances: a
	/// range of 7 gives 49.
	/// </summary>
	public float VisionRange
	{
		get
		{
			return this.visionRange;
		}
		set
		{
			this.visionRange = value;
			this.VisionRangeSquared = this.visionRange * this.visionRange;
		}
	}
	public Entity ManualTarget
	{
		get;
		set;
	}
	public Entity Attacker
	{
		get;
		private set;
	}
	public override void RegisterEvents()
	{
		base.ObserveEvent(EventId.EntityDamaged);
		base.ObserveEvent(EventId.EntityDied);
		base.ObserveEvent(EventId.CharacterSwapped);
		base.ObserveEvent(EventId.EntityManualDestinationSet);
		base.ObserveEvent(EventId.EntityStartedMovingTowardsOwner);
	}
	public override void Initialize()
	{
		this.SEARCH_TIME = UnityEngine.Random.Range(0.5f, 0.9f);
		this.ClearAllTargets();
		this.HitLocator = Utils.FindGameObject(base.Entity.GO, "locator_hit");
	}
	public override void OnEvent(EventId eventid, GameEvent args)
	{
		switch (eventid)
		{
		case EventId.EntityDamaged:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				// Keeps the new attacker only when the helper reports it closer than the one
				// already recorded.
				Entity attacker = (args as DamageReceivedEvent).Attacker;
				if (EntityUtils.IsEntityACloserThanEntityB(base.Entity, attacker, this.Attacker))
				{
					this.Attacker = attacker;
				}
			}
			return;
		// Any entity's death clears every reference this component holds to it.
		case EventId.EntityDied:
			if (null != args.Entity)
			{
				if (args.Entity == this.Target)
				{
					this.SetTarget(null);
				}
				if (args.Entity == this.ManualTarget)
				{
					this.ManualTarget = null;
				}
				if (args.Entity == this.Attacker)
				{
					this.Attacker = null;
				}
			}
			return;
		case EventId.CharacterSwapped:
			if (null != args.Entity && args.Entity == this.Target)
			{
				this.SetTarget(null);
			}
			return;
		case EventId.EntityManualDestinationSet:
		case EventId.EntityStartedMovingTowardsOwner:
			// A manual move or return to the owner drops the manual target and the recorded
			// attacker, so the entity stops chasing them.
			if (null == args.Entity || args.Entity != base.Entity)
			{
				return;
			}
			this.ManualTarget = null;
			this.SetAttacker(null);
			return;
		default:
			return;
		}
	}
	public override void DoUpdate(float dt)
	{
		if (null != this.ManualTarget)
		{
			// An in-range manual target becomes the target. An out-of-range one is checked without
			// range and kept while still valid, so it can be taken up again once in range.
			if (this.IsTargetValid(this.ManualTarget, true))
			{
				this.SetTarget(this.ManualTarget);
			}
			else
			{
				this.IsManualTargetValid();
			}
		}
		// Two phases. While idle, the timer counts to SEARCH_TIME and then starts a search. While
		// searching, FindTarget runs every update until a target is found, every team has been
		// scanned, or FIND_TARGET_MAX_TIME passes.
		if (!this.isFindingTarget)
		{
			this.searchTimer += dt;
			if (this.searchTimer > this.SEARCH_TIME)
			{
				this.searchTimer = 0f;
				if (EntityUtils.IsEntityOnScreen(base.Entity))
				{
					this.SEARCH_TIME = UnityEngine.Random.Range(0.5f, 0.9f);
				}
				else
				{
					this.SEARCH_TIME = UnityEngine.Random.Range(2f, 5f);
				}
				this.isFindingTarget = true;
				this.FindTarget();
			}
		}
		else
		{
			this.FindTarget();
			this.findTargetTimer += dt;
			if (this.findTargetTimer > this.FIND_TARGET_MAX_TIME)
			{
				this.findTargetTimer = 0f;
				this.isFindingTarget = false;
			}
		}
	}
	/// <summary>
	/// Clears the cache so the next frame re-checks the target.
	/// </summary>
	public override void DoLateUpdate(float dt)
	{
		this.isTargetValidCacheSet = false;
	}
	public void SetTargetNetwork(Entity target)
	{
		this.SetTarget(target);
	}
	private void SetTarget(Entity target)
	{
		Entity previousTarget = this.Target;
		this.Target = target;
		this.isTargetValidCacheSet = false;
		// The event fires only on a real change, so setting null over null or setting the same
		// target again sends nothing.
		if (previousTarget != target && (null != target || null != previousTarget))
		{
			TargetSetEvent targetSetEvent = Context.Me.CookieManager.TargetSetEvent;
			targetSetEvent.SetParams(base.Entity, this.Target);
			Context.Me.EventManager.SendEvent(EventId.EntityTargetSet, targetSetEvent);
		}
	}
	public override void Destroy()
	{
		this.ClearAllTargets();
		base.Destroy();
	}
	public bool IsManualTargetValid()
	{
		if (!this.IsTargetValid(this.ManualTarget, false))
		{
			this.ManualTarget = null;
			return false;
		}
		return true;
	}
	/// <summary>
	/// Checks the current target with the range check, drops it on failure, and caches the answer
	/// for the rest of the frame.
	/// </summary>
	public bool IsTargetValid()
	{
		if (this.isTargetValidCacheSet)
		{
			return this.isTargetValidCache;
		}
		bool isValid = true;
		if (!this.IsTargetValid(this.Target, true))
		{
			this.SetTarget(null);
			isValid = false;
		}
		this.isTargetValidCacheSet = true;
		this.isTargetValidCache = isValid;
		return isValid;
	}
	/// <summary>
	/// Round-robin over enemy teams. With 3 teams and index 2, endIndex is 3, team 2 is scanned,
	/// the index reaches 3, wraps to 0 and ends the search. A find breaks early, so the next search
	/// starts at the team where the target was found.
	/// </summary>
	public void FindTarget()
	{
		List<EntityTeam> enemyTeams = Context.Me.TeamManager.GetEnemyTeams(base.Entity.TeamId);
		int count = enemyTeams.Count;
		if (this.lastEntityListIndex >= count)
		{
			this.lastEntityListIndex = 0;
		}
		int endIndex = Mathf.Min(this.lastEntityListIndex + this.numPerFrame, count);
		int i;
		for (i = this.lastEntityListIndex; i < endIndex; i++)
		{
			if (this.FindTarget(enemyTeams[i].EntityList))
			{
				this.isFindingTarget = false;
				break;
			}
		}
		this.lastEntityListIndex = i;
		if (this.lastEntityListIndex >= count)
		{
			this.lastEntityListIndex = 0;
			this.isFindingTarget = false;
		}
	}
	private bool FindTarget(List<Entity> enemyCharacterList)
	{
		if (enemyCharacterList == null)
		{
			return false;
		}
		// A target that is still valid is kept, so a closer enemy does not take over.
		if (null != this.Target)
		{
			if (this.IsTargetValid(this.Target, true))
			{
				return true;
			}
			this.SetTarget(null);
		}
		Entity entity = this.FindClosestTarget(enemyCharacterList);
		if (this.IsTargetValid(entity, true))
		{
			this.SetTarget(entity);
			return true;
		}
		return false;
	}
	private Entity FindClosestTarget(List<Entity> enemyCharacterList)
	{
		Entity result = null;
		float closestDistance = float.MaxValue;
		for (int i = 0; i < enemyCharacterList.Count; i++)
		{
			Entity entity = enemyCharacterList[i];
			if (!(null == entity))
			{
				if (this.IsInVisionRange(entity.Position))
				{
					// Range is already checked above, so validity is tested without it; squared
					// distances give the same order as real ones.
					if (this.IsTargetValid(entity, false))
					{
						float distance = this.GetDistance(entity);
						if (distance < closestDistance)
						{
							result = entity;
							closestDistance = distance;
						}
					}
				}
			}
		}
		return result;
	}
	public bool IsTargetValid(Entity target, bool checkVisionRange = true)
	{
		if (!EntityUtils.IsValid(target))
		{
			return false;
		}
		// An item counts as a target only for the local team's player entity, and the team and
		// range rules below do not apply to it.
		if (target.EntityType == EntityType.Item)
		{
			return this.Entity.IsPlayer && this.Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
		}
		// Beyond the range check, the target must be targetable, on another team, and not
		// FriendlyNeutral unless it is the recorded Attacker.
		return EntityUtils.IsTargetable(target) && (!checkVisionRange || (checkVisionRange && this.IsInVisionRange(target.Position))) && this.Entity.TeamId != target.TeamId && (target.TeamId != TeamID.FriendlyNeutral || target == this.Attacker);
	}
	private float GetDistance(Entity target)
	{
		return (this.Entity.Position - target.Position).sqrMagnitude;
	}
	private bool IsInVisionRange(Vector3 targetPos)
	{
		return (this.Entity.Position - targetPos).sqrMagnitude <= this.VisionRangeSquared;
	}
	private void ClearAllTargets()
	{
		this.SetTarget(null);
		this.ManualTarget = null;
		this.Attacker = null;
		// With the timer already at SEARCH_TIME, the first update with a positive dt pushes it
		// past the limit and starts a search at once.
		this.searchTimer = this.SEARCH_TIME;
	}
	public void SetAttacker(Entity attacker)
	{
		this.Attacker = attacker;
	}
}
