using System.Collections.Generic;
using FlowCanvas;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Creates entities through the factory of their type: SetupNewEntity once when an entity is made,
/// Configure on every acquire from the pool.
/// </summary>
public class EntityFactory
{
	private static readonly Dictionary<string, Stack<Entity>> pool = new Dictionary<string, Stack<Entity>>();

	/// <summary>
	/// Entities by their network-wide number.
	/// </summary>
	public static Dictionary<int, Entity> EntityDictionary { get; } = new Dictionary<int, Entity>();

	/// <summary>
	/// Null, with an error, for a uid that has no data row.
	/// </summary>
	public static Entity CreateEntity(string uid, EntityType type, TeamID teamId, Vector3 position, Quaternion rotation, object cookie = null, int entityNumber = -1)
	{
		bool hasRow = type == EntityType.VFX ? BaseVO.GetVO<VfxVO>(uid) != null : BaseVO.GetVO<EntityVO>(uid) != null;
		if (!hasRow)
		{
			Debug.LogErrorFormat("CreateEntity: no data row for {0}", uid);
			return null;
		}

		// Items made for an item id look like that item, so they are pooled per item.
		string poolKey = cookie is string ? uid + "|" + cookie : uid;
		Stack<Entity> free;
		Entity entity = null;
		if (pool.TryGetValue(poolKey, out free) && free.Count > 0)
		{
			entity = free.Pop();
		}

		bool isNew = entity == null;
		if (isNew)
		{
			entity = new Entity(uid, type, poolKey);
		}
		entity.Acquire(teamId, entityNumber);

		switch (type)
		{
			case EntityType.Character:
				if (isNew)
				{
					EntityCharacterFactory.SetupNewEntity(entity, uid, teamId, cookie);
				}
				EntityCharacterFactory.ConfigureCharacterEntity(entity, uid, teamId, cookie);
				break;
			case EntityType.Building:
				if (isNew)
				{
					EntityBuildingFactory.SetupNewEntity(entity, uid, teamId, cookie);
				}
				EntityBuildingFactory.ConfigureBuildingEntity(entity, uid, teamId, cookie);
				break;
			case EntityType.Item:
				if (isNew)
				{
					EntityItemFactory.SetupNewEntity(entity, uid, teamId, cookie);
				}
				EntityItemFactory.ConfigureEntity(entity, uid, teamId, cookie);
				break;
			case EntityType.Projectile:
				if (isNew)
				{
					EntityProjectileFactory.SetupNewEntity(entity, uid, teamId, cookie);
				}
				EntityProjectileFactory.ConfigureProjectileEntity(entity, uid, teamId, cookie);
				break;
			case EntityType.VFX:
				if (isNew)
				{
					EntityVFXFactory.SetupNewEntity(entity, uid, teamId, cookie);
				}
				EntityVFXFactory.ConfigureVFXEntity(entity, uid, teamId, cookie);
				break;
		}

		// Placed after Configure, which resets the position of recycled items and projectiles.
		entity.GO.transform.position = position;
		entity.GO.transform.rotation = rotation;

		entity.InitializeComponents();
		Context.Me.EventManager.SendEvent(EventId.EntityInitialized, entity);
		return entity;
	}

	public static void ReturnToPool(Entity entity)
	{
		Entity numbered;
		if (EntityDictionary.TryGetValue(entity.EntityNumber, out numbered) && numbered == entity)
		{
			EntityDictionary.Remove(entity.EntityNumber);
		}

		Stack<Entity> free;
		if (!pool.TryGetValue(entity.PoolKey, out free))
		{
			free = new Stack<Entity>();
			pool.Add(entity.PoolKey, free);
		}
		if (!free.Contains(entity))
		{
			free.Push(entity);
		}
	}

	/// <summary>
	/// Drops the pooled entities when the scene is unloaded or the managers start again, since
	/// their components no longer observe anything.
	/// </summary>
	public static void ClearPool()
	{
		foreach (Stack<Entity> free in pool.Values)
		{
			foreach (Entity entity in free)
			{
				Object.Destroy(entity.GO);
			}
		}
		pool.Clear();
		EntityDictionary.Clear();
	}

	/// <summary>
	/// Gives the entity its behaviour tree and flow script, with the entity on their blackboard.
	/// </summary>
	protected static void SetupBehaviourTreeAndScript(Entity entity, string behaviourTree, string script)
	{
		if (string.IsNullOrEmpty(behaviourTree) && string.IsNullOrEmpty(script))
		{
			return;
		}

		Blackboard blackboard = entity.GO.AddComponent<Blackboard>();
		blackboard.AddVariable(EntityUtils.BLACKBOARD_ENTITY, typeof(Entity));
		blackboard.SetValue(EntityUtils.BLACKBOARD_ENTITY, entity);

		if (!string.IsNullOrEmpty(behaviourTree))
		{
			BehaviourTreeOwner owner = entity.GO.AddComponent<BehaviourTreeOwner>();
			owner.blackboard = blackboard;
			owner.behaviour = Context.Me.AssetManager.GetBehaviourTree(behaviourTree);
			owner.repeat = true;
			owner.StartBehaviour();
			entity.Add<BehaviourTreeComponent>(ComponentType.BehaviourTreeComponent).BehaviourTreeOwner = owner;
		}

		if (!string.IsNullOrEmpty(script))
		{
			FlowScriptController controller = entity.GO.AddComponent<FlowScriptController>();
			controller.blackboard = blackboard;
			controller.behaviour = Context.Me.AssetManager.GetScript(script);
			entity.Add<ScriptComponent>(ComponentType.ScriptComponent).FlowScriptController = controller;
		}
	}
}
