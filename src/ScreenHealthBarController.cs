/*
 * Shows a floating health bar over characters and buildings that take damage while on screen, and
 * hides it after a few seconds or once the entity leaves view. A damage event picks a wrapper for
 * the entity (its cached one, a pooled one, or a new instance), links it through the entity's
 * HealthBarCache and adds it to the active list. DoUpdate sweeps that list about once a second,
 * refreshes each bar, and returns any wrapper marked inactive to a pool that keeps its bar object
 * for reuse. Initialize must run before events arrive, since it creates the list, the pool and the
 * container lookup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScreenHealthBarController : ScreenControllerBase
{
	/// <summary>
	/// Per-entity bar state; instances are recycled through the pool, so Entity is what ties a
	/// wrapper to its current owner.
	/// </summary>
	private class EntityHealthbarWrapper
	{
		public Entity Entity;

		public float CurHealth;

		public GameObject HealthBarGO;

		public Image HealthBarImage;

		public float HealthBarModifiedTimer;

		public float LastShownHealthPct;

		public bool IsActive;

		/// <summary>
		/// Hides the bar and unbinds the entity but keeps HealthBarGO and HealthBarImage, so a
		/// popped wrapper needs no new instantiation.
		/// </summary>
		public void Reset()
		{
			if (HealthBarGO != null && HealthBarGO.activeSelf)
			{
				HealthBarGO.SetActive(false);
			}
			Entity = null;
			CurHealth = 0f;
			HealthBarModifiedTimer = 0f;
			LastShownHealthPct = 1f;
			IsActive = false;
		}
	}

	private System.Collections.Generic.List<EntityHealthbarWrapper> healthBarList;

	/// <summary>
	/// Wrappers bound to no entity; ShowHealthBar pops from here before instantiating a new prefab.
	/// </summary>
	private System.Collections.Generic.Stack<EntityHealthbarWrapper> healthbarPool;

	private float healthBarUpdateTimer;

	private GameObject containerGO;

	private const float TIME_BETWEEN_HEALTH_TEXT = 0.8f;

	/// <summary>
	/// Shared across all entities: once a damage event shows a bar, every further damage event
	/// within 0.8 seconds is ignored.
	/// </summary>
	private float healthTextShowTimer;

	public override void Initialize()
	{
		healthTextShowTimer = 0f;
		if (healthBarList == null)
		{
			healthBarList = new System.Collections.Generic.List<EntityHealthbarWrapper>();
		}
		if (healthbarPool == null)
		{
			healthbarPool = new System.Collections.Generic.Stack<EntityHealthbarWrapper>();
		}
		healthBarUpdateTimer = 0f;
		if (containerGO == null)
		{
			containerGO = Utils.FindGameObject(ScreenGO, "HealthBarContainer");
		}
		Show(true);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.EntityInitialized);
		ObserveEvent(EventId.EntityDied);
		ObserveEvent(EventId.EntityDamaged);
	}

	public override void DoUpdate(float dt)
	{
		if (healthTextShowTimer > 0f)
		{
			healthTextShowTimer -= dt;
		}
		if (healthBarUpdateTimer <= 1f)
		{
			healthBarUpdateTimer += dt;
			if (healthBarUpdateTimer > 1f)
			{
				healthBarUpdateTimer = 0f;
				// Walks backwards so RemoveAt does not skip the next element. Passing 1 as dt
				// makes HealthBarModifiedTimer count sweeps, so the 5 set when a bar appears lasts
				// about five sweeps.
				for (int i = healthBarList.Count - 1; i >= 0; i--)
				{
					EntityHealthbarWrapper entityHealthbarWrapper = healthBarList[i];
					UpdateHealthBar(entityHealthbarWrapper, 1f);
					if (!entityHealthbarWrapper.IsActive)
					{
						entityHealthbarWrapper.Reset();
						healthbarPool.Push(entityHealthbarWrapper);
						healthBarList.RemoveAt(i);
					}
				}
			}
		}
	}

	public override void Destroy()
	{
		for (int i = 0; i < healthBarList.Count; i++)
		{
			EntityHealthbarWrapper entityHealthbarWrapper = healthBarList[i];
			entityHealthbarWrapper.Reset();
			healthbarPool.Push(entityHealthbarWrapper);
		}
		healthBarList.Clear();
		base.Destroy();
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		Entity entity = args.Entity;
		if (entity.EntityType != EntityType.Character && entity.EntityType != EntityType.Building)
		{
			return;
		}
		switch (eventId)
		{
		case EventId.EntityDamaged:
			if (entity != null && healthTextShowTimer <= 0f)
			{
				healthTextShowTimer = 0.8f;
				DamageReceivedEvent damageReceivedEvent = args as DamageReceivedEvent;
				ShowHealthBar(0f - damageReceivedEvent.Damage, entity);
			}
			break;
		case EventId.EntityDied:
			if (entity != null && entity.HealthBarCache != null)
			{
				EntityHealthbarWrapper entityHealthbarWrapper = (EntityHealthbarWrapper)entity.HealthBarCache;
				// Reset happens only when the wrapper still belongs to this entity; the wrapper
				// stays in healthBarList with a null Entity, so the next sweep marks it inactive
				// and pools it.
				if (entityHealthbarWrapper != null && entityHealthbarWrapper.Entity == entity)
				{
					entityHealthbarWrapper.Reset();
				}
				entity.HealthBarCache = null;
			}
			break;
		}
	}

	private void ShowHealthBar(float value, Entity entity)
	{
		if (entity == null || !EntityUtils.IsEntityOnScreen(entity))
		{
			return;
		}
		EntityHealthbarWrapper entityHealthbarWrapper = null;
		GameObject prefab = Context.Me.AssetManager.GetPrefab("Prefabs/UI/", "Healthbar");
		bool isCached = false;
		// The owner check matters because a wrapper may have been pooled and handed to another
		// entity while this entity still points to it.
		if (entity.HealthBarCache != null && entity.HealthBarCache is EntityHealthbarWrapper && ((EntityHealthbarWrapper)entity.HealthBarCache).Entity == entity)
		{
			entityHealthbarWrapper = (EntityHealthbarWrapper)entity.HealthBarCache;
			isCached = true;
		}
		else if (healthbarPool.Count <= 0)
		{
			GameObject healthBarGO = Object.Instantiate(prefab);
			healthBarGO.transform.SetParent(containerGO.transform, false);
			Image barImage = Utils.FindGameObject(healthBarGO, "Bar").GetComponent<Image>();
			entityHealthbarWrapper = new EntityHealthbarWrapper();
			entityHealthbarWrapper.HealthBarGO = healthBarGO;
			entityHealthbarWrapper.HealthBarImage = barImage;
		}
		else
		{
			// A pooled bar stays hidden until UpdateHealthBar shows it and starts its timer.
			entityHealthbarWrapper = healthbarPool.Pop();
		}
		if (!isCached)
		{
			entityHealthbarWrapper.Entity = entity;
			entityHealthbarWrapper.LastShownHealthPct = 1f;
			entityHealthbarWrapper.IsActive = true;
			entity.HealthBarCache = entityHealthbarWrapper;
			healthBarList.Add(entityHealthbarWrapper);
		}
		// A dt of 0 refreshes fill and position at once without counting down the display timer.
		UpdateHealthBar(entityHealthbarWrapper, 0f);
	}

	private void UpdateHealthBar(EntityHealthbarWrapper wrapper, float dt)
	{
		Entity entity = wrapper.Entity;
		GameObject healthBarGO = wrapper.HealthBarGO;
		float curHealth = wrapper.CurHealth;
		// Off-screen or hidden entities end the bar; the next DoUpdate sweep then resets and pools
		// the wrapper.
		if (entity == null || !EntityUtils.IsEntityOnScreen(entity) || !EntityUtils.IsEntityVisible(entity))
		{
			wrapper.IsActive = false;
			return;
		}
		if (!Utils.IsEqual(curHealth, entity.Get<HealthComponent>(ComponentType.HealthComponent).CurHealth, 0.001f))
		{
			curHealth = entity.Get<HealthComponent>(ComponentType.HealthComponent).CurHealth;
			float healthPct = curHealth / entity.Get<HealthComponent>(ComponentType.HealthComponent).MaxHealth;
			wrapper.HealthBarImage.fillAmount = healthPct;
			// A bar shows only below 99% health and when the percentage moved from
			// LastShownHealthPct; for example 45 of 100 gives 0.45, sets the fill to that value
			// and shows the bar for 5 timer units.
			bool shouldShow = healthPct < 0.99f && !Utils.IsEqual(healthPct, wrapper.LastShownHealthPct, 0.001f);
			if (shouldShow && !wrapper.HealthBarGO.activeSelf)
			{
				wrapper.HealthBarGO.SetActive(true);
				wrapper.LastShownHealthPct = healthPct;
				wrapper.HealthBarModifiedTimer = 5f;
			}
			else if (!shouldShow && wrapper.HealthBarGO.activeSelf && wrapper.HealthBarModifiedTimer <= 0f)
			{
				// The bar is hidden here only once its display timer has run out, so a bar that
				// was just shown is not cut short.
				wrapper.HealthBarGO.SetActive(false);
				wrapper.IsActive = false;
				return;
			}
		}
		if (wrapper.HealthBarModifiedTimer > 0f)
		{
			wrapper.HealthBarModifiedTimer -= dt;
			// When the countdown reaches zero the bar is hidden and the wrapper is flagged for
			// pooling on the next sweep.
			if (wrapper.HealthBarModifiedTimer <= 0f)
			{
				wrapper.HealthBarGO.SetActive(false);
				wrapper.IsActive = false;
				return;
			}
		}
		GameObject entityGO = entity.GO;
		// Repositions the bar on every refresh so it follows the entity's world position on
		// screen.
		Utils.SetScreenPosFromWorldPos(healthBarGO, ScreenRootGO, entityGO.transform.position);
	}
}
