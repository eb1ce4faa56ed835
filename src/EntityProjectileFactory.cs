/*
 * Builds pooled projectile entities in three stages. SetupNewEntity runs once per entity, adding
 * components and storing the EntityVO on both the entity and mover components.
 * ConfigureProjectileEntity runs on each reuse to reset position, view and speeds from that VO,
 * and SetExtraParams then places, aims and launches it.
 */
using System;
using UnityEngine;

public class EntityProjectileFactory : EntityFactory
{
	// called once when entity is created
	public static void SetupNewEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
	{
		// Base-components
		entity.Add<EntityComponent>(ComponentType.EntityComponent);
		ProjectileMoveComponent mover = entity.Add<ProjectileMoveComponent>(ComponentType.ProjectileMoveComponent);
		entity.Add<ViewLiteComponent>(ComponentType.ViewLiteComponent);

		// Add vo to entity component
		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);
		entity.Get<EntityComponent>(ComponentType.EntityComponent).VO = vo;
		mover.DataVO = vo;

		// The VO's SubType is matched to an enum member ignoring case; Enum.Parse throws if
		// SubType is null or names no member, leaving MovementType unset.
		ProjectileMovementType type = (ProjectileMovementType) Enum.Parse(typeof (ProjectileMovementType), vo.SubType, true);
		mover.MovementType = type;
	}

	// called every time entity is acquired from pool
	public static void ConfigureProjectileEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
	{
		// Position is reset to the origin; SetExtraParams later moves it to the spawn point.
		entity.GO.transform.position = Vector3.zero;

		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);
		// Attach view, if any
		entity.Get<ViewLiteComponent>(ComponentType.ViewLiteComponent).SetView( vo.Prefab );

		// Move Component
		ProjectileMoveComponent mover = entity.Get<ProjectileMoveComponent>(ComponentType.ProjectileMoveComponent);
		mover.Speed = vo.Speed;
		mover.TurnSpeed = vo.TurnSpeed;
	}

	public static void SetExtraParams( Entity entity, Vector3 fromPos, Vector3 toPos, Entity target, Entity attacker, float attackPower)
	{
		// Position must be set before LookAt so the facing is computed from the spawn point.
		entity.GO.transform.position = fromPos;				// set spawn pos
		entity.GO.transform.LookAt(toPos);					// look at target

		ProjectileMoveComponent mover = entity.Get<ProjectileMoveComponent>(ComponentType.ProjectileMoveComponent);
		mover.Target = target;
		mover.Attacker = attacker;
		mover.AttackPower = attackPower;

		// Movement starts only after the target, attacker and attack power are stored.
		mover.StartMovingTo(fromPos, toPos);
	}
}
