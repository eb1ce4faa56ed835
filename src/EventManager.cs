/*
 * Sends game events at once to the delegates kept for each EventId, in the order they were added.
 * Each typed overload takes the pooled GameEvent for the current nesting depth, resets it, sets
 * its payload and hands it to SendEvent(EventId, GameEvent), which raises sendDepth while the
 * handlers run. Because the pool is indexed by depth, a send made inside a handler fills the next
 * slot, so the outer payload stays intact.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sends events to their observers at once, in the order they registered. Each send fills a
/// reused GameEvent; an event sent from inside a handler gets its own, so the outer one keeps its
/// payload.
/// </summary>
public class EventManager : ManagerBase
{
	/// <summary>
	/// A list is created when its event gets its first observer and is kept even after it empties.
	/// A delegate registered twice is called twice, and each unregister removes one copy.
	/// </summary>
	private readonly Dictionary<EventId, List<Action<EventId, GameEvent>>> observers = new Dictionary<EventId, List<Action<EventId, GameEvent>>>();
	/// <summary>
	/// One reusable payload per nesting level; its index is sendDepth at the time it is filled.
	/// </summary>
	private readonly List<GameEvent> sharedEvents = new List<GameEvent>();
	/// <summary>
	/// The number of core sends still running; it is 0 outside any handler.
	/// </summary>
	private int sendDepth;

	public void RegisterObserver(EventId eventId, Action<EventId, GameEvent> observer)
	{
		List<Action<EventId, GameEvent>> list;
		if (!observers.TryGetValue(eventId, out list))
		{
			list = new List<Action<EventId, GameEvent>>();
			observers.Add(eventId, list);
		}
		list.Add(observer);
	}

	public void UnregisterObserver(EventId eventId, Action<EventId, GameEvent> observer)
	{
		List<Action<EventId, GameEvent>> list;
		if (observers.TryGetValue(eventId, out list))
		{
			list.Remove(observer);
		}
	}

	public void SendEvent(EventId eventId)
	{
		// The payload is reset first, so fields an overload doesn't set hold reset values rather
		// than the last event's.
		SendEvent(eventId, GetSharedEvent());
	}

	public void SendEvent(EventId eventId, Entity entity)
	{
		GameEvent args = GetSharedEvent();
		args.SetEntity(entity);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, string value)
	{
		GameEvent args = GetSharedEvent();
		args.SetStringValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, bool value)
	{
		GameEvent args = GetSharedEvent();
		args.SetBoolValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, Entity entity, string value)
	{
		GameEvent args = GetSharedEvent();
		args.SetEntity(entity);
		args.SetStringValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, Entity entity, bool value)
	{
		GameEvent args = GetSharedEvent();
		args.SetEntity(entity);
		args.SetBoolValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, Entity entity, int value)
	{
		GameEvent args = GetSharedEvent();
		args.SetEntity(entity);
		args.SetIntValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, int value)
	{
		GameEvent args = GetSharedEvent();
		args.SetIntValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, UnityEngine.Vector3 value)
	{
		GameEvent args = GetSharedEvent();
		args.SetVector3Value(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, int value, float floatValue)
	{
		GameEvent args = GetSharedEvent();
		args.SetIntValue(value);
		args.SetFloatValue(floatValue);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, string value, bool boolValue)
	{
		GameEvent args = GetSharedEvent();
		args.SetStringValue(value);
		args.SetBoolValue(boolValue);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, ResourceType resourceType, int value)
	{
		GameEvent args = GetSharedEvent();
		args.SetResourceType(resourceType);
		args.SetIntValue(value);
		SendEvent(eventId, args);
	}

	public void SendEvent(EventId eventId, GameViewType gameViewType)
	{
		GameEvent args = GetSharedEvent();
		args.SetGameViewType(gameViewType);
		SendEvent(eventId, args);
	}

	/// <summary>
	/// A payload object of its own, such as a collected item.
	/// </summary>
	public void SendEvent(EventId eventId, object cookie)
	{
		GameEvent args = GetSharedEvent();
		args.SetCookie(cookie);
		SendEvent(eventId, args);
	}

	/// <summary>
	/// Sends the given payload as it is; the shared event objects of CookieManager come here.
	/// </summary>
	public void SendEvent(EventId eventId, GameEvent args)
	{
		List<Action<EventId, GameEvent>> list;
		// With no observers, the filled payload is dropped and sendDepth is not touched.
		if (!observers.TryGetValue(eventId, out list) || list.Count == 0)
		{
			return;
		}

		sendDepth++;
		try
		{
			// A handler may register or unregister observers while the event is sent.
			Action<EventId, GameEvent>[] current = list.ToArray();
			// Because the loop runs over the snapshot, an observer removed during the send still
			// gets this event, and one added waits for the next send.
			for (int i = 0; i < current.Length; i++)
			{
				current[i](eventId, args);
			}
		}
		finally
		{
			// This runs in finally, so a handler that throws cannot leave later top-level sends on
			// a deeper slot.
			sendDepth--;
		}
	}

	private GameEvent GetSharedEvent()
	{
		// The pool grows as needed. A send at depth 0 uses slot 0. If a handler of A sends B at
		// depth 1, a second object is added for B, and A's payload stays in slot 0.
		while (sharedEvents.Count <= sendDepth)
		{
			sharedEvents.Add(new GameEvent());
		}
		GameEvent args = sharedEvents[sendDepth];
		args.Reset();
		return args;
	}

	public override void Destroy()
	{
		base.Destroy();
		// Drops every remaining observer, so events sent after this reach no one until something
		// registers again.
		observers.Clear();
	}
}
