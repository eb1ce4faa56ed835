using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Entity predicates and commands.
/// </summary>
public static class EntityUtils
{
	/// <summary>
	/// The blackboard variable holding the entity that owns a tree or script.
	/// </summary>
	public const string BLACKBOARD_ENTITY = "Entity";

	/// <summary>
	/// The entity whose behaviour tree or flow script reads this blackboard.
	/// </summary>
	public static Entity GetEntity(this IBlackboard blackboard)
	{
		Variable<Entity> variable = blackboard == null ? null : blackboard.GetVariable<Entity>(BLACKBOARD_ENTITY);
		return variable == null ? null : variable.value;
	}

	/// <summary>
	/// Exists and has not been deactivated.
	/// </summary>
	public static bool IsValid(Entity entity)
	{
		return entity != null && entity.IsActive;
	}

	public static bool IsValidAndAlive(Entity entity)
	{
		if (!IsValid(entity))
		{
			return false;
		}
		HealthComponent health = entity.Get<HealthComponent>(ComponentType.HealthComponent);
		return health == null || health.CurHealth > 0;
	}

	public static bool IsCharacter(Entity entity)
	{
		return entity != null && entity.EntityType == EntityType.Character;
	}

	public static bool IsBuilding(Entity entity)
	{
		return entity != null && entity.EntityType == EntityType.Building;
	}

	public static bool IsItem(Entity entity)
	{
		return entity != null && entity.EntityType == EntityType.Item;
	}

	private static bool IsCharacterType(Entity entity, CharacterType type)
	{
		CharacterComponent character = entity == null ? null : entity.Get<CharacterComponent>(ComponentType.CharacterComponent);
		return character != null && character.CharacterType == type;
	}

	public static bool IsVillager(Entity entity)
	{
		return IsCharacterType(entity, CharacterType.Villager);
	}

	public static bool IsWarrior(Entity entity)
	{
		return IsCharacterType(entity, CharacterType.Warrior);
	}

	/// <summary>
	/// A team's hero.
	/// </summary>
	public static bool IsPlayer(Entity entity)
	{
		if (entity == null || Context.Me.PlayerContextManager == null)
		{
			return false;
		}
		PlayerContext player = Context.Me.PlayerContextManager.GetPlayer(entity.TeamId);
		return player != null && player.PlayerManager.Player == entity;
	}

	/// <summary>
	/// The local player's own characters and buildings.
	/// </summary>
	public static bool IsSelectable(Entity entity)
	{
		return IsValid(entity) && (IsCharacter(entity) || IsBuilding(entity)) &&
			entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
	}

	public static bool IsSelected(Entity entity)
	{
		return IsValid(entity) && (entity.IsSelected || entity == Context.Me.SelectionManager.SelectedEntity);
	}

	public static bool IsHireable(Entity entity)
	{
		EntityComponent entityComponent = entity == null ? null : entity.Get<EntityComponent>(ComponentType.EntityComponent);
		return entityComponent != null && entityComponent.VO.IsHireable;
	}

	public static bool IsBuildingType(Entity entity, BuildingType type, TeamID teamId)
	{
		BuildingType buildingType;
		return IsValid(entity) && entity.TeamId == teamId && TryGetBuildingType(entity, out buildingType) && buildingType == type;
	}

	public static bool TryGetBuildingType(Entity entity, out BuildingType type)
	{
		BuildingComponent building = entity == null ? null : entity.Get<BuildingComponent>(ComponentType.BuildingComponent);
		type = building == null ? BuildingType.Nothing : building.BuildingType;
		return building != null;
	}

	public static bool HasTag(Entity entity, string tag)
	{
		TagComponent tags = entity == null ? null : entity.Get<TagComponent>(ComponentType.TagComponent);
		return tags != null && tags.HasTag(tag);
	}

	/// <summary>
	/// A storage building for that resource.
	/// </summary>
	public static bool CanStoreResourceOfType(Entity entity, ResourceType type)
	{
		BuildingResourceComponent resource = entity == null ? null : entity.Get<BuildingResourceComponent>(ComponentType.BuildingResourceComponent);
		return resource != null && resource.IsStorage && resource.ResourceType == type;
	}

	public static bool IsMoving(Entity entity)
	{
		MoveComponent move = entity == null ? null : entity.Get<MoveComponent>(ComponentType.MoveComponent);
		return move != null && move.IsMoving;
	}

	private static bool IsStance(Entity entity, StanceType type)
	{
		StanceComponent stance = entity == null ? null : entity.Get<StanceComponent>(ComponentType.StanceComponent);
		return stance != null && stance.StanceType == type;
	}

	public static bool IsStanceWander(Entity entity)
	{
		return IsStance(entity, StanceType.DefaultWander);
	}

	public static bool IsStanceStandGround(Entity entity)
	{
		return IsStance(entity, StanceType.StandGround);
	}

	/// <summary>
	/// The model is shown.
	/// </summary>
	public static bool IsEntityVisible(Entity entity)
	{
		if (!IsValid(entity))
		{
			return false;
		}
		ViewComponent view = entity.Get<ViewComponent>(ComponentType.ViewComponent);
		return view == null || (view.ViewGO != null && view.ViewGO.activeInHierarchy);
	}

	public static bool IsEntityOnScreen(Entity entity)
	{
		Camera camera = Camera.main;
		if (entity == null || camera == null)
		{
			return false;
		}

		Vector3 viewportPos = camera.WorldToViewportPoint(entity.Position);
		return viewportPos.z > 0 && viewportPos.x >= 0 && viewportPos.x <= 1 && viewportPos.y >= 0 && viewportPos.y <= 1;
	}

	/// <summary>
	/// Inside the rectangle between two viewport corners, given in any order.
	/// </summary>
	public static bool IsEntityOnScreenRect(Entity entity, Vector3 startViewportPos, Vector3 endViewportPos)
	{
		Vector3 pos = Camera.main.WorldToViewportPoint(entity.Position);
		return pos.z > 0 &&
			pos.x >= Mathf.Min(startViewportPos.x, endViewportPos.x) && pos.x <= Mathf.Max(startViewportPos.x, endViewportPos.x) &&
			pos.y >= Mathf.Min(startViewportPos.y, endViewportPos.y) && pos.y <= Mathf.Max(startViewportPos.y, endViewportPos.y);
	}

	/// <summary>
	/// Buildings count only when their data says so; everything else with health can be attacked.
	/// </summary>
	public static bool IsTargetable(Entity entity)
	{
		if (!IsValidAndAlive(entity) || !entity.Has<HealthComponent>(ComponentType.HealthComponent))
		{
			return false;
		}
		BuildingComponent building = entity.Get<BuildingComponent>(ComponentType.BuildingComponent);
		return building == null || building.IsTargetable;
	}

	public static bool IsTargetValid(Entity entity)
	{
		TargetComponent target = entity == null ? null : entity.Get<TargetComponent>(ComponentType.TargetComponent);
		return target != null && target.IsTargetValid();
	}

	public static bool GetValidTarget(Entity entity, ref Entity target)
	{
		if (!IsTargetValid(entity))
		{
			return false;
		}
		target = entity.Get<TargetComponent>(ComponentType.TargetComponent).Target;
		return true;
	}

	public static bool IsTargetInWeaponRange(Entity entity, Entity target)
	{
		WeaponComponent weapon = entity.Get<WeaponComponent>(ComponentType.WeaponComponent);
		return weapon != null && IsValid(target) && weapon.IsInWeaponRange(target.Position);
	}

	public static bool IsTargetInFront(Entity entity, Vector3 targetPos)
	{
		return IsPositionInFront(entity, targetPos, 0.9f);
	}

	/// <summary>
	/// The direction to the position, on the ground, is within the facing given as a dot product.
	/// </summary>
	public static bool IsPositionInFront(Entity entity, Vector3 pos, float dot)
	{
		Vector3 direction = pos - entity.Position;
		direction.y = 0;
		Vector3 forward = entity.GO.transform.forward;
		forward.y = 0;
		return Vector3.Dot(forward.normalized, direction.normalized) >= dot;
	}

	/// <summary>
	/// Closer than the square root of sqrDistance.
	/// </summary>
	public static bool IsPositionTooClose(Entity entity, Vector3 pos, float sqrDistance)
	{
		return (entity.Position - pos).sqrMagnitude < sqrDistance;
	}

	/// <summary>
	/// A valid A is closer to the entity than B, or B is not valid.
	/// </summary>
	public static bool IsEntityACloserThanEntityB(Entity entity, Entity a, Entity b)
	{
		if (!IsValid(a))
		{
			return false;
		}
		if (!IsValid(b))
		{
			return true;
		}
		return (a.Position - entity.Position).sqrMagnitude < (b.Position - entity.Position).sqrMagnitude;
	}

	public static bool TryGetTeammateInDanger(Entity entity, out Entity teammate, out Entity attacker)
	{
		TeamComponent team = entity.Get<TeamComponent>(ComponentType.TeamComponent);
		teammate = null;
		attacker = null;
		if (team == null || !team.HasTeammateInDanger())
		{
			return false;
		}
		teammate = team.ClosestAttackedTeammate;
		attacker = team.ClosestTeammateAttacker;
		return IsValid(attacker);
	}

	/// <summary>
	/// A pet's owner, else the hero of the entity's team.
	/// </summary>
	public static Entity GetPetOwnerOrTeamLeader(Entity entity)
	{
		PetFollowerComponent pet = entity.Get<PetFollowerComponent>(ComponentType.PetFollowerComponent);
		if (pet != null && IsValid(pet.PetOwnerEntity))
		{
			return pet.PetOwnerEntity;
		}
		PlayerContext player = Context.Me.PlayerContextManager.GetPlayer(entity.TeamId);
		return player == null ? null : player.PlayerManager.Player;
	}

	/// <summary>
	/// The aim point: the hit locator, else the position.
	/// </summary>
	public static Vector3 GetHitPosition(Entity entity)
	{
		TargetComponent target = entity.Get<TargetComponent>(ComponentType.TargetComponent);
		if (target != null && target.HitLocator != null)
		{
			return target.HitLocator.transform.position;
		}
		return entity.Position;
	}

	/// <summary>
	/// The turret head, else the model, else the root.
	/// </summary>
	public static GameObject GetRotatingGOForWeapon(Entity entity)
	{
		TurretComponent turret = entity.Get<TurretComponent>(ComponentType.TurretComponent);
		if (turret != null && turret.TurretGO != null)
		{
			return turret.TurretGO;
		}
		ViewComponent view = entity.Get<ViewComponent>(ComponentType.ViewComponent);
		if (view != null && view.ViewGO != null)
		{
			return view.ViewGO;
		}
		return entity.GO;
	}

	/// <summary>
	/// Sets the manual target when the entity can attack it; a null target clears it.
	/// </summary>
	public static bool TrySetManualTargetIfValid(Entity entity, Entity target)
	{
		TargetComponent targetComponent = entity == null ? null : entity.Get<TargetComponent>(ComponentType.TargetComponent);
		if (targetComponent == null)
		{
			return false;
		}
		if (target != null && !targetComponent.IsTargetValid(target, false))
		{
			return false;
		}
		targetComponent.ManualTarget = target;
		Context.Me.EventManager.SendEvent(EventId.EntityManualTargetSet, entity);
		return true;
	}

	/// <summary>
	/// A move the unit decides on itself.
	/// </summary>
	public static void SetDestination(Entity entity, Vector3 pos)
	{
		MoveComponent move = entity.Get<MoveComponent>(ComponentType.MoveComponent);
		if (move != null)
		{
			move.StartMovingTo(pos);
			SendDestination(entity, pos, false);
		}
	}

	/// <summary>
	/// Online, the moves of this player's units go to the other player.
	/// </summary>
	private static void SendDestination(Entity entity, Vector3 pos, bool isManual)
	{
		NetworkCharacterComponent network = entity.Get<NetworkCharacterComponent>(ComponentType.NetworkCharacterComponent);
		if (network != null && !PhotonNetwork.offlineMode && entity.EntityNumber >= 0 && MultiplayerManager.Instance.IsOfflineOrLocalTeam(entity.TeamId))
		{
			network.SendDestination(pos, isManual);
		}
	}

	/// <summary>
	/// A move ordered by the player.
	/// </summary>
	public static void SetManualDestination(Entity entity, Vector3 pos)
	{
		MoveComponent move = entity.Get<MoveComponent>(ComponentType.MoveComponent);
		if (move != null)
		{
			move.StartMovingTo(pos);
			SendDestination(entity, pos, true);
		}
		Context.Me.EventManager.SendEvent(EventId.EntityManualDestinationSet, entity);
	}

	public static void MoveTowardsEntity(Entity entity, Entity target)
	{
		if (IsValid(target))
		{
			SetDestination(entity, target.Position);
		}
	}

	public static void StopMoving(Entity entity)
	{
		entity.StopMoving();
	}

	public static void SetVillagerIdle(Entity entity)
	{
		CharacterResourceComponent resource = entity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
		if (resource != null)
		{
			resource.BecomeIdle();
		}
	}

	public static void HideVillagerToolsAndItems(Entity entity)
	{
		CharacterResourceComponent resource = entity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
		if (resource != null)
		{
			resource.HideToolsAndItems();
		}
	}
}
