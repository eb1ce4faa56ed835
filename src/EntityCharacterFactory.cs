/*
 * Builds character entities in two steps, keyed by a data row uid. SetupNewEntity adds a
 * NavMeshAgent, the character component set, villager-only resource state, the behaviour tree and
 * script, and a disabled CharacterController. ConfigureCharacterEntity then copies row stats into
 * those components and adds research bonuses. For warriors on hostile or enemy teams, it first
 * adjusts attack and health through debug-tuned caps. Configure reads components that only
 * SetupNewEntity adds, so it must follow it on the same entity.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class EntityCharacterFactory : EntityFactory
{
    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
    {
        // The NavMeshAgent goes on the GameObject before any entity component is added.
        entity.GO.AddComponent<NavMeshAgent>();
        entity.Add<EntityComponent>(ComponentType.EntityComponent);
        entity.Add<ViewComponent>(ComponentType.ViewComponent);
        entity.Add<AnimationComponent>(ComponentType.AnimationComponent);
        entity.Add<CharacterComponent>(ComponentType.CharacterComponent);
        entity.Add<MoveComponent>(ComponentType.MoveComponent);
        entity.Add<HealthComponent>(ComponentType.HealthComponent);
        entity.Add<TargetComponent>(ComponentType.TargetComponent);
        entity.Add<WeaponComponent>(ComponentType.WeaponComponent);
        entity.Add<CapturableComponent>(ComponentType.CapturableComponent);
        entity.Add<TeamComponent>(ComponentType.TeamComponent);
        entity.Add<StanceComponent>(ComponentType.StanceComponent);
        entity.Add<PetOwnerComponent>(ComponentType.PetOwnerComponent);
        entity.Add<PetFollowerComponent>(ComponentType.PetFollowerComponent);
        entity.Add<MinimapComponent>(ComponentType.MinimapComponent);
        entity.Add<LifeSpanComponent>(ComponentType.LifeSpanComponent);
        entity.Add<TagComponent>(ComponentType.TagComponent);
        // The row is fetched once the components exist, because its values are written straight
        // into them.
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);
        entity.CleanupTime = entityVO.CleanupTimeInSecs;
        entity.Get<EntityComponent>(ComponentType.EntityComponent).VO = entityVO;
        // Enum.Parse ignores case but throws if WeaponType or SubType names no member of its enum.
        WeaponType weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), entityVO.WeaponType, true);
        entity.Get<WeaponComponent>(ComponentType.WeaponComponent).WeaponType = weaponType;
        entity.Get<PetOwnerComponent>(ComponentType.PetOwnerComponent).SetPetId(entityVO.PetId);
        CharacterType characterType = (CharacterType)Enum.Parse(typeof(CharacterType), entityVO.SubType, true);
        // Only villagers get a resource component, and they start with no resource and no
        // profession.
        if (characterType == CharacterType.Villager)
        {
            CharacterResourceComponent characterResourceComponent = entity.Add<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
            characterResourceComponent.SetResourceType(ResourceType.Nothing);
            entity.Get<CharacterComponent>(ComponentType.CharacterComponent).SetProfessionType(ProfessionType.Nothing);
        }
        EntityFactory.SetupBehaviourTreeAndScript(entity, entityVO.BehaviourTree, entityVO.Script);
        // The controller is added disabled. Its capsule is 2 units tall and centred 1 unit up, so
        // it spans from the feet at 0 to a height of 2.
        CharacterController characterController = entity.GO.AddComponent<CharacterController>();
        characterController.enabled = false;
        characterController.center = new Vector3(0f, 1f, 0f);
        characterController.height = 2f;
        characterController.stepOffset = 0.1f;
        characterController.slopeLimit = 0.1f;
        entity.Add<NetworkCharacterComponent>(ComponentType.NetworkCharacterComponent);
    }

    public static void ConfigureCharacterEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
    {
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);
        // SubType is parsed again here because it decides whether the enemy adjustment below
        // applies.
        CharacterType characterType = (CharacterType)Enum.Parse(typeof(CharacterType), entityVO.SubType, true);
        entity.Get<ViewComponent>(ComponentType.ViewComponent).SetView(entityVO);
        entity.Get<MinimapComponent>(ComponentType.MinimapComponent).SetMinimap(entityVO.MinimapPrefab);
        entity.Get<LifeSpanComponent>(ComponentType.LifeSpanComponent).Setup(entityVO.LifeSpanInSecs);
        // Local copies let the enemy adjustment change health and attack without touching the
        // shared row.
        float health = entityVO.Health;
        float attack = entityVO.Attack;
        // Only warriors on the four listed hostile or enemy teams are adjusted. Every other team
        // and character type keeps the row values.
        if (characterType == CharacterType.Warrior)
        {
            switch (teamId)
            {
                case TeamID.Hostile:
                case TeamID.Hostile2:
                case TeamID.Enemy:
                case TeamID.Enemy2:
                    {
                        // Attack comes back as the return value, while health is updated through
                        // the ref parameter.
                        attack = EntityCharacterFactory.ConfigureEnemyAndHostileEntity(attack, ref health, entityVO);
                        break;
                    }
            }
        }
        // The research bonus is added after any cap, so final health can exceed the debug cap. For
        // example, capped health of 100 plus a bonus of 20 gives 120.
        entity.Get<HealthComponent>(ComponentType.HealthComponent).SetAllHealth(health + Context.Me.ResearchManager.GetGlobalResearchValue(ResearchType.IncreaseUnitHealth, entity));
        CharacterComponent characterComponent = entity.Get<CharacterComponent>(ComponentType.CharacterComponent);
        characterComponent.CharacterUid = uid;
        characterComponent.CharacterRow = entityVO;
        characterComponent.SetCharacterType(characterType);
        MoveComponent moveComponent = entity.Get<MoveComponent>(ComponentType.MoveComponent);
        // Speed is likewise the row's speed plus the global research bonus.
        moveComponent.Speed = entityVO.Speed + Context.Me.ResearchManager.GetGlobalResearchValue(ResearchType.IncreaseUnitSpeed, entity);
        moveComponent.TurnSpeed = entityVO.TurnSpeed;
        WeaponComponent weaponComponent = entity.Get<WeaponComponent>(ComponentType.WeaponComponent);
        weaponComponent.WeaponRange = entityVO.WeaponRange;
        weaponComponent.WeaponRangeSquared = entityVO.WeaponRange * entityVO.WeaponRange;
        // This stores the possibly capped attack, not the row's raw value.
        weaponComponent.BaseAttackPower = attack;
        weaponComponent.CooldownTime = entityVO.WeaponCooldown;
        entity.Get<TargetComponent>(ComponentType.TargetComponent).VisionRange = entityVO.TargetVisionRange;
        // The spawn sound is requested through the event manager rather than played here.
        Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity, entityVO.SpawnSound);
    }

    /// <summary>
    /// Adds the debug increases, then caps both values. A cap of 0 or less means no cap, and a cap
    /// is never below the row's own value. Example: attack 20 + 15 with cap 30 gives 30; with cap
    /// 25 and row attack 28 the cap becomes 28.
    /// </summary>
    private static float ConfigureEnemyAndHostileEntity(float attack, ref float health, EntityVO row)
    {
        attack += DebugEngine.Instance.enemyAttackIncrease;
        // Hard difficulty switches to the separate hard caps, both here and for health below.
        float maxAttack = (!Context.Me.GameplayManager.IsDifficultyHard()) ? DebugEngine.Instance.enemyMaxAttack : DebugEngine.Instance.enemyMaxAttackHard;
        if (maxAttack > 0f)
        {
            maxAttack = Mathf.Max(maxAttack, row.Attack);
            attack = Mathf.Min(attack, maxAttack);
        }
        // Health follows the same add-then-cap rule as attack and is written back through the ref
        // parameter.
        health += DebugEngine.Instance.enemyHealthIncrease;
        float maxHealth = (!Context.Me.GameplayManager.IsDifficultyHard()) ? DebugEngine.Instance.enemyMaxHealth : DebugEngine.Instance.enemyMaxHealthHard;
        if (maxHealth > 0f)
        {
            maxHealth = Mathf.Max(maxHealth, row.Health);
            health = Mathf.Min(health, maxHealth);
        }
        return attack;
    }
}
