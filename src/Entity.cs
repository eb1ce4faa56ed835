using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit, building, item, projectile or effect: a root GameObject and the components added to it,
/// updated in the order they were added.
/// </summary>
public class Entity
{
	private readonly Dictionary<ComponentType, EntityComponentBase> componentsByType = new Dictionary<ComponentType, EntityComponentBase>();
	private readonly List<EntityComponentBase> components = new List<EntityComponentBase>();

	public GameObject GO { get; private set; }
	public AudioSource AudioSource { get; private set; }

	public string TypeId { get; private set; }
	public EntityType EntityType { get; private set; }
	public TeamID TeamId { get; set; }

	public Vector3 Position
	{
		get { return GO.transform.position; }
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

	public void DoUpdate(float dt)
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].DoUpdate(dt);
		}
	}

	public void DoLateUpdate(float dt)
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].DoLateUpdate(dt);
		}
	}
}
