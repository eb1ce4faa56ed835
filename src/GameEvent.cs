/*
 * An event payload with one slot per kind of value: entity, cookie, int, float, string, bool,
 * vector, resource type and view type. Setter methods fill the slots, and Reset returns every slot
 * to its default so the same instance can carry a new event.
 */
using UnityEngine;

public class GameEvent
{
	public GameEvent()
	{
	}

	public GameEvent(Entity entity)
	{
		this.Entity = entity;
	}

	public Entity Entity { get; set; }

	public object Cookie { get; set; }

	public int IntValue { get; set; }

	public float FloatValue { get; set; }

	public string StringValue { get; set; }

	public bool BoolValue { get; set; }

	public Vector3 Vector3Value { get; set; }

	public ResourceType ResourceType { get; set; }

	public GameViewType GameViewType { get; set; }

	public void SetEntity(Entity entity)
	{
		this.Entity = entity;
	}

	public void SetCookie(object cookie)
	{
		// Entities belong in the Entity slot. Passing one as the cookie logs an error, but the
		// value is still stored.
		if (cookie is Entity)
		{
			Debug.LogErrorFormat("Entity set to cookie object: Investigate! Expected: Set Entity using SetEntity().", new object[0]);
		}
		this.Cookie = cookie;
	}

	public void SetIntValue(int value)
	{
		this.IntValue = value;
	}

	public void SetFloatValue(float value)
	{
		this.FloatValue = value;
	}

	/// <summary>
	/// Reset sets ResourceType to Nothing and GameViewType to TopDownView, rather than leaving them
	/// as they were.
	/// </summary>
	public void Reset()
	{
		this.Entity = null;
		this.Cookie = null;
		this.IntValue = 0;
		this.FloatValue = 0f;
		this.StringValue = null;
		this.BoolValue = false;
		this.Vector3Value = Vector3.zero;
		this.ResourceType = ResourceType.Nothing;
		this.GameViewType = GameViewType.TopDownView;
	}

	public void SetStringValue(string value)
	{
		this.StringValue = value;
	}

	public void SetBoolValue(bool value)
	{
		this.BoolValue = value;
	}

	public void SetVector3Value(Vector3 value)
	{
		this.Vector3Value = value;
	}

	public void SetResourceType(ResourceType resourceType)
	{
		this.ResourceType = resourceType;
	}

	public void SetGameViewType(GameViewType gameViewType)
	{
		this.GameViewType = gameViewType;
	}
}
