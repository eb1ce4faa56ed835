using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of managers, entity components and containers. A container updates the components added
/// to it in the order they were added.
/// </summary>
public abstract class GameComponentBase
{
	private readonly List<GameComponentBase> components = new List<GameComponentBase>();
	private readonly List<EventId> observedEvents = new List<EventId>();

	protected GameComponentBase()
	{
	}

	public GameObject GO { get; private set; }

	protected void SetGO(GameObject go)
	{
		GO = go;
	}

	/// <summary>
	/// Called by the container right after it adds this component, before Initialize.
	/// </summary>
	public virtual void OnAddedToContainer(GameObject parentGO)
	{
	}

	public T Add<T>(ComponentType type) where T : GameComponentBase, new()
	{
		T component = new T();
		components.Add(component);
		component.OnAddedToContainer(GO);
		return component;
	}

	public virtual void Initialize()
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].Initialize();
		}
	}

	public virtual void RegisterEvents()
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].RegisterEvents();
		}
	}

	/// <summary>
	/// From now on every send of the event reaches OnEvent; observing twice changes nothing.
	/// </summary>
	protected void ObserveEvent(EventId eventId)
	{
		if (!observedEvents.Contains(eventId))
		{
			observedEvents.Add(eventId);
			Context.Me.EventManager.RegisterObserver(eventId, OnEvent);
		}
	}

	public virtual void OnEvent(EventId eventId, GameEvent args)
	{
	}

	public virtual void DoUpdate(float dt)
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].DoUpdate(dt);
		}
	}

	public virtual void DoLateUpdate(float dt)
	{
		for (int i = 0; i < components.Count; i++)
		{
			components[i].DoLateUpdate(dt);
		}
	}

	/// <summary>
	/// Clears the added components' data and stops observing events; Initialize and
	/// RegisterEvents start them again.
	/// </summary>
	public virtual void Destroy()
	{
		for (int i = components.Count - 1; i >= 0; i--)
		{
			components[i].Destroy();
		}

		if (Context.Me != null && Context.Me.EventManager != null)
		{
			for (int i = 0; i < observedEvents.Count; i++)
			{
				Context.Me.EventManager.UnregisterObserver(observedEvents[i], OnEvent);
			}
		}
		observedEvents.Clear();
	}
}
