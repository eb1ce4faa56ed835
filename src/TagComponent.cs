/*
 * Holds a set of string tags for an entity; the set is cleared when the component is initialized,
 * and adding a tag reports whether it was new.
 */
using System;
using System.Collections.Generic;

public class TagComponent : EntityComponentBase
{
	public HashSet<string> Tags
	{
		get;
		private set;
	}
	public TagComponent()
	{
		this.Tags = new HashSet<string>();
	}
	public override void Initialize()
	{
		if (this.Tags.Count > 0)
		{
			this.Tags.Clear();
		}
	}
	/// <summary>
	/// Returns false for a duplicate, leaving the set unchanged.
	/// </summary>
	public bool AddTag(string tag)
	{
		if (this.Tags.Contains(tag))
		{
			return false;
		}
		this.Tags.Add(tag);
		return true;
	}
	public bool HasTag(string tag)
	{
		return this.Tags.Contains(tag);
	}
	public void RemoveTag(string tag)
	{
		if (this.Tags.Contains(tag))
		{
			this.Tags.Remove(tag);
		}
	}
}
