using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers shared across the game.
/// </summary>
public static class Utils
{
	private const string PREFS_FILE_NAME = "prefs.sav";
	private const string UNLOCK_FILE_NAME = "unlocks.sav";

	/// <summary>
	/// The ES2 key of a player preference.
	/// </summary>
	public static string GetPrefTag(string key)
	{
		return string.Format("{0}?tag={1}", PREFS_FILE_NAME, key);
	}

	/// <summary>
	/// The ES2 key of a free-version or purchase unlock, kept apart from the preferences.
	/// </summary>
	public static string GetUnlockFreeVersionTag(string key)
	{
		return string.Format("{0}?tag={1}", UNLOCK_FILE_NAME, key);
	}

	/// <summary>
	/// The first object of that name below the parent, at any depth; null if none.
	/// </summary>
	public static GameObject FindGameObject(this GameObject parent, string name)
	{
		if (parent == null)
		{
			return null;
		}
		Transform parentTransform = parent.transform;
		for (int i = 0; i < parentTransform.childCount; i++)
		{
			GameObject child = parentTransform.GetChild(i).gameObject;
			if (child.name == name)
			{
				return child;
			}
			GameObject found = FindGameObject(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static bool IsMobilePlatform()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static bool IsNonMobilePlatform()
	{
		return !IsMobilePlatform();
	}

	public static bool IsEditorOrNonMobilePlatform()
	{
		return Application.isEditor || IsNonMobilePlatform();
	}

	public static bool IsEqual(float a, float b, float tolerance)
	{
		return Mathf.Abs(a - b) <= tolerance;
	}

	public static bool IsEqual(Vector3 a, Vector3 b, float tolerance)
	{
		return (a - b).sqrMagnitude <= tolerance * tolerance;
	}

	/// <summary>
	/// A random point on the ground within radius of the position.
	/// </summary>
	public static Vector3 RandomizePosition(Vector3 pos, float radius)
	{
		Vector3 offset = UnityEngine.Random.insideUnitSphere * radius;
		return new Vector3(pos.x + offset.x, pos.y, pos.z + offset.z);
	}

	/// <summary>
	/// A random point at a distance between min and max from the center, in a random direction on
	/// the ground.
	/// </summary>
	public static Vector3 GetRandomPosition(float minDistance, float maxDistance, Vector3 center)
	{
		float angle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
		float distance = UnityEngine.Random.Range(minDistance, maxDistance);
		return center + new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle)) * distance;
	}

	public static int GetEntityCount(List<Entity> entities, Func<Entity, bool> predicate)
	{
		int count = 0;
		for (int i = 0; i < entities.Count; i++)
		{
			if (predicate(entities[i]))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Moves a captured or hired entity to another team.
	/// </summary>
	public static void SwitchToTeam(TeamID team, Entity entity)
	{
		Context.Me.TeamManager.GetTeam(entity.TeamId).EntityList.Remove(entity);
		entity.TeamId = team;
		Context.Me.TeamManager.GetTeam(team).EntityList.Add(entity);
	}

	/// <summary>
	/// Places a UI object over a point of the world.
	/// </summary>
	public static void SetScreenPosFromWorldPos(GameObject uiGO, GameObject screenRootGO, Vector3 worldPos)
	{
		uiGO.transform.position = Camera.main.WorldToScreenPoint(worldPos);
	}

	/// <summary>
	/// Plays an effect: a VFX entity at the position, under the parent if one is given.
	/// </summary>
	public static void PlayVFX(string vfxId, Vector3 pos, Quaternion rot, Transform parent = null)
	{
		Entity vfx = EntityFactory.CreateEntity(vfxId, EntityType.VFX, TeamID.Neutral, pos, rot);
		if (vfx != null && parent != null)
		{
			vfx.GO.transform.SetParent(parent);
		}
	}
}
