/*
 * Builds building entities in two steps, keyed by a data row uid. SetupNewEntity attaches the
 * component set, adds extra components based on the row's SubType and ResourceType, and wires up
 * the behaviour tree and script. ConfigureBuildingEntity then fills those components with values
 * from the row. ConfigureBuildingEntity reads MinimapComponent, BuildingComponent, ViewComponent
 * and HealthComponent unconditionally, so SetupNewEntity must have run first on the same entity.
 * Neither method reads its teamId or cookie parameter.
 */
using System;

public class EntityBuildingFactory : EntityFactory
{
    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
    {
        // The enum parses below read this row's string fields. They ignore case but throw if a
        // name matches no enum member.
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);
        entity.Add<EntityComponent>(ComponentType.EntityComponent);
        entity.Add<HealthComponent>(ComponentType.HealthComponent);
        entity.Add<ViewComponent>(ComponentType.ViewComponent);
        entity.Add<BuildingComponent>(ComponentType.BuildingComponent);
        entity.Add<MinimapComponent>(ComponentType.MinimapComponent);
        entity.Add<TeamComponent>(ComponentType.TeamComponent);
        entity.Add<CapturableComponent>(ComponentType.CapturableComponent);
        // The same row is stored on both EntityComponent and BuildingComponent.
        entity.Get<EntityComponent>(ComponentType.EntityComponent).VO = entityVO;
        entity.Get<BuildingComponent>(ComponentType.BuildingComponent).DataVO = entityVO;
        entity.Get<BuildingComponent>(ComponentType.BuildingComponent).IsTargetable = entityVO.IsTargetable;
        entity.Add<LifeSpanComponent>(ComponentType.LifeSpanComponent);
        // The building type is parsed before the resource block but used only by the switch. An
        // unknown SubType throws here, before any resource component is added.
        BuildingType buildingType = (BuildingType)Enum.Parse(typeof(BuildingType), entityVO.SubType, true);
        // A null or empty ResourceType skips resource setup, and a value that parses to Nothing
        // also adds no component.
        if (!string.IsNullOrEmpty(entityVO.ResourceType))
        {
            ResourceType resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), entityVO.ResourceType, true);
            if (resourceType != ResourceType.Nothing)
            {
                BuildingResourceComponent buildingResourceComponent = entity.Add<BuildingResourceComponent>(ComponentType.BuildingResourceComponent);
                buildingResourceComponent.SetResourceType(resourceType, entityVO.IsResourceStorage);
                // Non-storage buildings start holding their full ResourceCapacity, while storage
                // buildings get no starting amount here.
                if (!entityVO.IsResourceStorage)
                {
                    buildingResourceComponent.SetResourceAmount(entityVO.ResourceCapacity, 1);
                }
            }
        }
        // SubTypes not listed here keep only the common components.
        switch (buildingType)
        {
            case BuildingType.Barracks:
                entity.Add<BuildingBarracksComponent>(ComponentType.BuildingBarracksComponent);
                break;
            // These four types share the turret setup. Their row must carry a valid WeaponType,
            // which is parsed only on this path.
            case BuildingType.BaseTurret:
            case BuildingType.TownCenter:
            case BuildingType.CapturableFire:
            case BuildingType.EnemyTowerSpawner:
                entity.Add<TargetComponent>(ComponentType.TargetComponent);
                entity.Add<WeaponComponent>(ComponentType.WeaponComponent);
                entity.Add<TurretComponent>(ComponentType.TurretComponent);
                entity.Add<TurretArcherComponent>(ComponentType.TurretArcherComponent);
                WeaponType weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), entityVO.WeaponType, true);
                entity.Get<WeaponComponent>(ComponentType.WeaponComponent).WeaponType = weaponType;
                break;
            case BuildingType.Statue:
                entity.Add<ResearchComponent>(ComponentType.ResearchComponent);
                break;
        }
        // This runs last, after every component has been attached.
        EntityFactory.SetupBehaviourTreeAndScript(entity, entityVO.BehaviourTree, entityVO.Script);
    }

    public static void ConfigureBuildingEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
    {
        // The row is fetched again by uid rather than read back from EntityComponent.
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);
        BuildingType t = (BuildingType)Enum.Parse(typeof(BuildingType), entityVO.SubType, true);
        entity.Get<MinimapComponent>(ComponentType.MinimapComponent).SetMinimap(entityVO.MinimapPrefab);
        // Weapon and target values apply only when SetupNewEntity attached those components, which
        // happens for the four turret-like types.
        if (entity.Has<WeaponComponent>(ComponentType.WeaponComponent))
        {
            WeaponComponent weaponComponent = entity.Get<WeaponComponent>(ComponentType.WeaponComponent);
            weaponComponent.BaseAttackPower = entityVO.Attack;
            weaponComponent.WeaponRange = entityVO.WeaponRange;
            // The squared range is stored so range checks can compare squared distances. For
            // example, a range of 8 stores 64.
            weaponComponent.WeaponRangeSquared = entityVO.WeaponRange * entityVO.WeaponRange;
            weaponComponent.CooldownTime = entityVO.WeaponCooldown;
        }
        if (entity.Has<TargetComponent>(ComponentType.TargetComponent))
        {
            entity.Get<TargetComponent>(ComponentType.TargetComponent).VisionRange = entityVO.TargetVisionRange;
        }
        entity.Get<BuildingComponent>(ComponentType.BuildingComponent).SetBuildingType(t);
        entity.Get<ViewComponent>(ComponentType.ViewComponent).SetView(entityVO);
        // Starting health is the row's health plus the global research bonus, so 500 plus a bonus
        // of 50 gives 550.
        entity.Get<HealthComponent>(ComponentType.HealthComponent).SetAllHealth(entityVO.Health + Context.Me.ResearchManager.GetGlobalResearchValue(ResearchType.IncreaseBuildingHitPoints, entity));
        // The spawn sound is requested through the event manager rather than played here.
        Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity, entityVO.SpawnSound);
    }
}
