/*
 * Keeps one entity's research state: which research it runs, its timed progress, and the level
 * reached. SetResearchId loads cost, duration, text and buff from a ResearchVO. StartResearch
 * spends the team player's cost and starts the timer. DoUpdate advances the timer and, on
 * completion, raises the level and sends ResearchCompleted. This component also listens for that
 * event, so its own completion switches on the "Vfx_ActiveStatue" object. Set restores saved state
 * in one call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchComponent : EntityComponentBase
{
	/// <summary>
	/// Null after Initialize; SetResearchId stores the id even when no ResearchVO is found for it.
	/// </summary>
	public string ResearchId
	{
		get;
		set;
	}
	public bool HasResearchIdSet
	{
		get
		{
			return !string.IsNullOrEmpty(this.ResearchId);
		}
	}
	public ResearchType ResearchType
	{
		get;
		set;
	}
	public float ResearchTime
	{
		get;
		set;
	}
	public string ResearchCostId
	{
		get;
		set;
	}
	public string Title
	{
		get;
		set;
	}
	public string Description
	{
		get;
		set;
	}
	public float BuffValue
	{
		get;
		set;
	}
	public List<ResearchObject> Researches;
	public int ResearchLevel
	{
		get;
		set;
	}
	/// <summary>
	/// The level is clamped to at least 1, so a level-0 entity already yields the base buff:
	/// BuffValue 0.1 at level 0 or 1 gives 0.1, and at level 3 gives 0.3.
	/// </summary>
	public float TotalBuffValue
	{
		get
		{
			return this.BuffValue * Mathf.Max(1, this.ResearchLevel);
		}
	}
	public bool HasResearchStarted
	{
		get;
		private set;
	}
	public bool IsResearchInProgress
	{
		// True only between a successful StartResearch and the update that completes it.
		get
		{
			return this.PercentComplete < 1f && this.HasResearchStarted;
		}
	}
	public bool HasResearched
	{
		get
		{
			return this.ResearchLevel > 0;
		}
	}
	public bool IsResearchComplete
	{
		get
		{
			return this.PercentComplete >= 1f;
		}
	}
	/// <summary>
	/// Timer divided by the duration, with a zero duration replaced by 0.01 to avoid dividing by
	/// zero: ResearchTime 30 and timer 15 gives 0.5.
	/// </summary>
	public float PercentComplete
	{
		get
		{
			float duration = (this.ResearchTime != 0f) ? this.ResearchTime : 0.01f;
			return this.ResearchTimer / Mathf.Abs(duration);
		}
	}
	public float ResearchTimer
	{
		get;
		private set;
	}
	public ResearchComponent()
	{
		this.Researches = new List<ResearchObject>();
	}
	/// <summary>
	/// ResearchTime, Title and BuffValue are not reset here and keep their values until
	/// SetResearchId runs again.
	/// </summary>
	public override void Initialize()
	{
		this.Researches.Clear();
		this.ResearchId = null;
		this.ResearchType = ResearchType.Nothing;
		this.ResearchTimer = 0f;
		this.Description = "Not Set";
		this.HasResearchStarted = false;
		this.ResearchCostId = string.Empty;
		this.ResearchLevel = 0;
	}
	public override void RegisterEvents()
	{
		base.ObserveEvent(EventId.ResearchCompleted);
	}
	/// <summary>
	/// Reacts only to completion of this component's own entity; the event is sent by
	/// CheckIfResearchCompleted.
	/// </summary>
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId != EventId.ResearchCompleted)
		{
			return;
		}
		if (null != args.Entity && args.Entity == base.Entity)
		{
			this.ActivateVFXIfResearchComplete();
		}
	}
	/// <summary>
	/// Shows the statue effect only while PercentComplete is at least 1, and hides it otherwise,
	/// for example after Set restores a half-finished timer.
	/// </summary>
	private void ActivateVFXIfResearchComplete()
	{
		if (null != base.Entity)
		{
			GameObject vfxGO = Utils.FindGameObject(base.Entity.GO, "Vfx_ActiveStatue");
			if (null != vfxGO)
			{
				vfxGO.SetActive(this.IsResearchComplete);
			}
		}
	}
	public bool HasReachedMaxLevel()
	{
		// The level cap comes from the DebugEngine setting, not from the research data.
		return this.ResearchLevel >= DebugEngine.Instance.researchMaxLevel;
	}
	public void SetResearchId(string researchId)
	{
		this.ResearchId = researchId;
		ResearchVO researchVO = BaseVO.GetVO<ResearchVO>(researchId);
		if (researchVO != null)
		{
			// Enum.Parse throws when the VO's type string matches no ResearchType name, and the
			// fields below are then left unchanged.
			ResearchType researchType = (ResearchType)Enum.Parse(typeof(ResearchType), researchVO.ResearchType);
			this.ResearchType = researchType;
			this.ResearchTime = researchVO.Duration;
			this.Title = LocalizationManager.Instance.GetString(researchVO.Title);
			this.Description = LocalizationManager.Instance.GetString(researchVO.Description);
			this.ResearchCostId = researchVO.CostId;
			this.BuffValue = researchVO.Value;
			// Only sent when the VO exists; an unknown id changes ResearchId and nothing else.
			Context.Me.EventManager.SendEvent(EventId.StatueResearchIdSet, this.ResearchId);
		}
	}
	/// <summary>
	/// Does nothing without a cost id or at the level cap. The timer restarts only when the cost is
	/// paid, so a failed payment leaves any earlier progress as it was.
	/// </summary>
	public void StartResearch()
	{
		if (string.IsNullOrEmpty(this.ResearchCostId))
		{
			return;
		}
		if (this.HasReachedMaxLevel())
		{
			return;
		}
		// The cost is charged to the player that owns this entity's team.
		if (Context.Me.PlayerContextManager.GetPlayer(base.Entity.TeamId).ResourceManager.TryConsumingCost(this.ResearchCostId, null))
		{
			this.HasResearchStarted = true;
			this.ResearchTimer = 0f;
		}
	}
	public override void DoUpdate(float dt)
	{
		base.DoUpdate(dt);
		if (!this.HasResearchStarted)
		{
			return;
		}
		// While started, in progress means PercentComplete is still below 1; once the timer is
		// clamped and the level raised, HasResearchStarted is false and the early return above
		// stops further ticks.
		if (this.IsResearchInProgress)
		{
			this.ResearchTimer += dt;
			if (this.ResearchTimer >= this.ResearchTime)
			{
				// Clamping to ResearchTime (or to the 0.01 that PercentComplete uses for a zero
				// duration) makes PercentComplete exactly 1, so the completion check below passes,
				// and the level rises only once per run.
				this.ResearchTimer = Mathf.Max(this.ResearchTime, 0.01f);
				this.CheckIfResearchCompleted();
			}
		}
	}
	/// <summary>
	/// Raises the level by one, ends the run, and broadcasts ResearchCompleted with this entity,
	/// which OnEvent uses to turn on the effect.
	/// </summary>
	private void CheckIfResearchCompleted()
	{
		if (this.PercentComplete >= 1f)
		{
			this.ResearchLevel++;
			this.HasResearchStarted = false;
			Context.Me.EventManager.SendEvent(EventId.ResearchCompleted, base.Entity);
		}
	}
	/// <summary>
	/// SetResearchId must come first because it loads the duration and cost; the saved timer, flag
	/// and level then overwrite the defaults, and the effect is synced last so it reflects the
	/// restored progress.
	/// </summary>
	public void Set(string researchId, bool hasStarted, float researchTimer, int researchLevel)
	{
		this.SetResearchId(researchId);
		this.HasResearchStarted = hasStarted;
		this.ResearchTimer = researchTimer;
		this.ResearchLevel = researchLevel;
		this.ActivateVFXIfResearchComplete();
	}
}
