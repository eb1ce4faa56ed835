using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A unit, building, item, projectile or effect: a root GameObject and the components added to it,
/// updated in the order they were added. Entities are pooled: created once, set up again on every
/// acquire, and returned to the pool once cleaned up.
/// </summary>
public class Entity
{
	private readonly Dictionary<ComponentType, EntityComponentBase> componentsByType = new Dictionary<ComponentType, EntityComponentBase>();
	private readonly List<EntityComponentBase> components = new List<EntityComponentBase>();

	public Entity(string uid, EntityType entityType, string poolKey)
	{
		TypeId = uid;
		EntityType = entityType;
		PoolKey = poolKey;
		EntityNumber = -1;
		GO = new GameObject(uid);
		GO.AddComponent<EntityRef>().Entity = this;
		AudioSource = GO.AddComponent<AudioSource>();
	}

	public GameObject GO { get; private set; }
	public AudioSource AudioSource { get; private set; }

	public Transform transform
	{
		get { return GO.transform; }
	}

	public string TypeId { get; private set; }
	public EntityType EntityType { get; private set; }
	public TeamID TeamId { get; set; }
	public int EntityNumber { get; private set; }
	public string PoolKey { get; private set; }

	public Vector3 Position
	{
		get { return GO.transform.position; }
	}

	public Quaternion Rotation
	{
		get { return GO.transform.rotation; }
	}

	/// <summary>
	/// Seconds a dead character or item stays before it is cleaned up.
	/// </summary>
	public float CleanupTime { get; set; }

	/// <summary>
	/// True from acquire until deactivation.
	/// </summary>
	public bool IsActive { get; private set; }

	public bool IsSelected { get; set; }

	/// <summary>
	/// A slot the UI keeps its health bar in.
	/// </summary>
	public object HealthBarCache { get; set; }

	/// <summary>
	/// The running rise or sink tween of a building.
	/// </summary>
	public Sequence Sequence { get; set; }

	public bool IsPlayer
	{
		get { return EntityUtils.IsPlayer(this); }
	}

	public T Add<T>(ComponentType type) where T : EntityComponentBase, new()
	{
		T component = new T();
		component.SetEntity(this);
		componentsByType.Add(type, component);
		components.Add(component);
		component.OnAddedToContainer(GO);
		return component;
	}

	/// <summary>
	/// Null when the entity has no component of that type.
	/// </summary>
	public T Get<T>(ComponentType type) where T : EntityComponentBase
	{
		EntityComponentBase component;
		componentsByType.TryGetValue(type, out component);
		return component as T;
	}

	public bool Has<T>(ComponentType type) where T : EntityComponentBase
	{
		return Get<T>(type) != null;
	}

	/// <summary>
	/// Takes the entity out of the pool for its team, number and place.
	/// </summary>
	public void Acquire(TeamID teamId, int entityNumber)
	{
		TeamId = teamId;
		EntityNumber = entityNumber;
		IsActive = true;
		IsSelected = false;
		GO.SetActive(true);
	}

	public void InitializeComponents()
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].Initialize();
		}
		for (int i = 0; i < components.Count; i++)
		{
			components[i].RegisterEvents();
		}
		Context.Me.TeamManager.GetTeam(TeamId).EntityList.Add(this);
	}

	public void DoUpdate(float dt)
	{
		for (int i = 0; i < components.Count && IsActive; i++)
		{
			components[i].DoUpdate(dt);
		}
	}

	public void DoLateUpdate(float dt)
	{
		for (int i = 0; i < components.Count && IsActive; i++)
		{
			components[i].DoLateUpdate(dt);
		}
	}

	/// <summary>
	/// Starts the entity's removal: it leaves its team at once, then sinks or lies until its cleanup
	/// time as SpawnManager decides. With cleanUpAtOnce it goes back to the pool straight away.
	/// </summary>
	public void Deactivate(bool cleanUpAtOnce)
	{
		if (!IsActive)
		{
			return;
		}

		Context.Me.EventManager.SendEvent(EventId.EntityAboutToDeactivate, this);
		StopMoving();
		LeaveTeam();

		if (cleanUpAtOnce || !Context.Me.SpawnManager.TryHandleEntityDeactivation(this))
		{
			SetCleanedUpFlag();
		}
	}

	/// <summary>
	/// Back to the pool at once, with no events: projectiles and effects.
	/// </summary>
	public void DeactivateLite()
	{
		if (IsActive)
		{
			LeaveTeam();
		}
		SetCleanedUpFlag();
	}

	/// <summary>
	/// The end of the death or sink: the entity is hidden and goes back to the pool.
	/// </summary>
	public void SetCleanedUpFlag()
	{
		IsActive = false;
		Sequence = null;
		GO.SetActive(false);
		EntityFactory.ReturnToPool(this);
	}

	public void StopMoving()
	{
		MoveComponent moveComponent = Get<MoveComponent>(ComponentType.MoveComponent);
		if (moveComponent != null)
		{
			moveComponent.StopMoving();
		}
	}

	public bool IsCharacter()
	{
		return EntityUtils.IsCharacter(this);
	}

	public bool IsSelectable()
	{
		return EntityUtils.IsSelectable(this);
	}

	public bool IsVillager()
	{
		return EntityUtils.IsVillager(this);
	}

	private void LeaveTeam()
	{
		IsActive = false;
		IsSelected = false;
		Context.Me.TeamManager.GetTeam(TeamId).EntityList.Remove(this);
	}
}
