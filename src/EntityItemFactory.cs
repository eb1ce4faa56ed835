using UnityEngine;

/// <summary>
/// Item entities get all components once at creation; pooled reuse only resets position, health and
/// minimap.
/// </summary>
public class EntityItemFactory : EntityFactory
{
	// called once when entity is created
	public static void SetupNewEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
	{
		// Base-components
		entity.Add<EntityComponent>(ComponentType.EntityComponent);
		entity.Add<HealthComponent>(ComponentType.HealthComponent);
		entity.Add<ViewLiteComponent>(ComponentType.ViewLiteComponent);
		entity.Add<MinimapComponent>(ComponentType.MinimapComponent);
		entity.Add<LifeSpanComponent>(ComponentType.LifeSpanComponent);

		// Add vo to entity component
		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);
		entity.CleanupTime = vo.CleanupTimeInSecs;

		entity.Get<EntityComponent>(ComponentType.EntityComponent).VO = vo;

		// add defaults
		string prefab = vo.Prefab;
		string behaviourTree = vo.BehaviourTree;
		string script = vo.Script;

		// A string cookie is taken as an item id; any other cookie, or an id with no ItemVO, keeps
		// the entity's own prefab.
		if (cookie is string)
		{
			string itemId = (string) cookie;
			ItemVO itemVO = BaseVO.GetVO<ItemVO>(itemId);
			if (itemVO != null)
			{
				// change prefab
				prefab = itemVO.Prefab;

				// add item component
				ItemComponent itemComponent = entity.Add<ItemComponent>(ComponentType.ItemComponent);
				itemComponent.VO = itemVO;
			}
		}

		// attach bt or script
		SetupBehaviourTreeAndScript(entity,  behaviourTree, script);

		// Attach view, if any
		if ( !string.IsNullOrEmpty(prefab) )
		{
			// Only runs on creation, so the view chosen here stays with the pooled entity for
			// every reuse.
			entity.Get<ViewLiteComponent>(ComponentType.ViewLiteComponent).SetView(prefab);
		}
	}

	// called every time entity is acquired from pool
	public static void ConfigureEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
	{
		// Reset so a recycled item does not appear where it last was.
		entity.GO.transform.position = Vector3.zero;

		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);

		// Set health
		entity.Get<HealthComponent>(ComponentType.HealthComponent).SetAllHealth( vo.Health );

		// set minimap
		entity.Get<MinimapComponent>(ComponentType.MinimapComponent).SetMinimap(vo.MinimapPrefab);
	}
}
