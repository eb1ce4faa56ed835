/*
 * Decides how a unit behaves by default: wandering, following its team leader, or holding a
 * stand-ground position. The starting stance depends on the team and on the game mode. It then
 * changes in response to selection, manual orders, stance requests, hiring and capture. The stance
 * held before selection is saved and restored on deselection, and every change is announced with
 * EntityStanceSet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StanceComponent : EntityComponentBase
{
	public StanceType StanceType
	{
		get;
		private set;
	}
	/// <summary>
	/// Anchor for the StandGround stance; SetStance sets it to the move destination, and manual
	/// targeting moves it to the target.
	/// </summary>
	public Vector3 StandGroundPosition
	{
		get;
		private set;
	}
	/// <summary>
	/// Stance to restore on deselection; SetDefaultStance, manual moves and stance requests update
	/// it, and deselection resets it to StandGround.
	/// </summary>
	private StanceType lastStanceBeforeEntitySelection;
	/// <summary>
	/// Square of 7, so it can be compared with squared distances without a square root.
	/// </summary>
	public const float FOLLOW_DISTANCE_SQR = 49f;
	/// <summary>
	/// StandGroundPosition is set last, so the entity's current position replaces the destination
	/// that SetStance(StandGround) may have stored.
	/// </summary>
	public override void Initialize()
	{
		this.SetDefaultStance();
		if (Context.Me.GameplayManager.GameModeObject.ShouldSetDefaultStance(base.Entity.TeamId))
		{
			this.SetFollow();
		}
		this.StandGroundPosition = base.Entity.Position;
	}
	private void SetDefaultStance()
	{
		if (base.Entity.TeamId == TeamID.FriendlyNeutral || base.Entity.TeamId == TeamID.HostileNatural)
		{
			this.SetStance(StanceType.DefaultWander);
		}
		else if (base.Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
		{
			this.SetFollow();
		}
		else
		{
			this.SetStance(StanceType.StandGround);
		}
		this.UpdateLastStance();
	}
	private void UpdateLastStance()
	{
		this.lastStanceBeforeEntitySelection = this.StanceType;
	}
	/// <summary>
	/// The player's own entity never follows, so for it this keeps whatever stance it already had.
	/// </summary>
	private void SetFollow()
	{
		if (!EntityUtils.IsPlayer(base.Entity))
		{
			this.SetStance(StanceType.FollowTeamLeader);
		}
	}
	public override void RegisterEvents()
	{
		base.ObserveEvent(EventId.EntityInitialized);
		base.ObserveEvent(EventId.EntitySelected);
		base.ObserveEvent(EventId.EntityAboutToBeDeselected);
		base.ObserveEvent(EventId.EntityManualDestinationSet);
		base.ObserveEvent(EventId.EntityManualTargetSet);
		base.ObserveEvent(EventId.StanceChangeRequested);
		base.ObserveEvent(EventId.EntityHired);
		base.ObserveEvent(EventId.EntityCaptured);
	}
	/// <summary>
	/// Counts warriors on this team that are in FollowTeamLeader; with a limit of 5, five followers
	/// already returns true.
	/// </summary>
	private bool HasMaxFollowReached()
	{
		bool result = false;
		List<Entity> entityList = Context.Me.TeamManager.GetTeam(base.Entity.TeamId).EntityList;
		int entityCount = Utils.GetEntityCount(entityList, new Func<Entity, bool>(this.IsWarriorFollowingHero));
		result = (entityCount >= DebugEngine.Instance.followHeroNumLimit);
		return result;
	}
	private bool IsWarriorFollowingHero(Entity entity)
	{
		return EntityUtils.IsWarrior(entity) && entity.Get<StanceComponent>(ComponentType.StanceComponent).StanceType == StanceType.FollowTeamLeader;
	}
	public override void OnEvent(EventId eventid, GameEvent args)
	{
		switch (eventid)
		{
		// Selection forces StandGround but first saves the current stance, so
		// EntityAboutToBeDeselected can put it back.
		case EventId.EntitySelected:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				this.UpdateLastStance();
				this.SetStance(StanceType.StandGround);
			}
			return;
		case EventId.EntityAboutToBeDeselected:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				this.SetStance(this.lastStanceBeforeEntitySelection);
				this.lastStanceBeforeEntitySelection = StanceType.StandGround;
			}
			return;
		case EventId.EntityManualTargetSet:
		{
			if (null == args.Entity || args.Entity != base.Entity)
			{
				return;
			}
			TargetComponent targetComponent = args.Entity.Get<TargetComponent>(ComponentType.TargetComponent);
			// IsManualTargetValid also clears an invalid manual target, so the stance only changes
			// for a target that still counts.
			if (targetComponent.IsManualTargetValid())
			{
				this.SetStance(StanceType.StandGround);
				if (this.StanceType == StanceType.StandGround)
				{
					// Overrides the move destination stored by SetStance with the target's
					// position as the anchor.
					this.StandGroundPosition = targetComponent.ManualTarget.Position;
				}
			}
			return;
		}
		case EventId.EntityInitialized:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				this.StandGroundPosition = base.Entity.Position;
			}
			return;
		case EventId.EntityManualDestinationSet:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				this.SetStance(StanceType.StandGround);
				// Saving after the change makes the manual hold survive deselection instead of
				// restoring the pre-selection stance.
				this.UpdateLastStance();
			}
			return;
		case EventId.StanceChangeRequested:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				StanceChangeEvent stanceChangeEvent = args as StanceChangeEvent;
				if (stanceChangeEvent != null)
				{
					this.SetStance(stanceChangeEvent.StanceType);
					this.UpdateLastStance();
				}
			}
			return;
		case EventId.EntityCaptured:
		case EventId.EntityHired:
			if (null != args.Entity && args.Entity == base.Entity)
			{
				this.SetFollow();
			}
			return;
		default:
			return;
		}
	}
	/// <summary>
	/// Sends EntityStanceSet even when the stance is unchanged; the StandGround anchor reads
	/// MoveComponent.Destination, so that component must be present.
	/// </summary>
	public void SetStance(StanceType stanceType)
	{
		this.StanceType = stanceType;
		if (stanceType == StanceType.StandGround)
		{
			this.StandGroundPosition = base.Entity.Get<MoveComponent>(ComponentType.MoveComponent).Destination;
		}
		Context.Me.EventManager.SendEvent(EventId.EntityStanceSet, base.Entity);
	}
}
