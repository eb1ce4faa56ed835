/*
 * Spawns and tracks creeps at mob points placed in the level. On LevelLoaded it gathers the points
 * from the creep spawn root and its two gang roots, then each update counts down respawn timers
 * and fills at most one empty, ready point. A point's Entity field is its link to the live creep;
 * EntityDied clears that link and starts a new respawn timer. Points flagged as leaders are kept
 * per team, followers are set to follow them, and leaders are sent to a shared fight position on a
 * random interval. Once a second, points with a heal rate top up their creeps, and Save and Load
 * write and rebuild each point's creep in list order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CreepManager : ManagerBase, ISaveable
{
    const string PIRATE_GANG = "PirateGang";
    const string BARBARIAN_GANG = "BarbarianGang";
    const string GANG_FIGHT_POS = "GangFightPosition";

    /// <summary>
    /// Every collected mob point, in child order of the creep root, then the pirate gang root, then
    /// the barbarian gang root; Save and Load rely on this order.
    /// </summary>
    List<MobPointBehavior> mobPoints;
    /// <summary>
    /// Leader points keyed by their TeamID cast to int; a newly spawned leader replaces the team's
    /// previous entry.
    /// </summary>
    Dictionary<int, MobPointBehavior> teamLeaderDictionary;
    GameObject pirateGangGO;
    GameObject barbarianGangGO;
    GameObject gangFightGO;

    /// <summary>
    /// Seconds before any spawning starts; it only counts down while the game mode allows spawning
    /// and the points are gathered.
    /// </summary>
    float initialSpawnTimer;
    /// <summary>
    /// Countdown to the next gang fight, rerolled from the debug fight time range each time it
    /// fires.
    /// </summary>
    float teamFightTimer;
    /// <summary>
    /// One-second tick for HealMobs.
    /// </summary>
    float healTimer;
    bool areMobPointsInitialized;

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.EntityDied);
        ObserveEvent(EventId.GameOver);
        ObserveEvent(EventId.LevelLoaded);
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.LevelLoaded:
                // Must run first, because SetGangPositions moves the gang objects that this call
                // looks up.
                InitializeMobPoints();

                SetGangPositions();
                break;

            case EventId.GameStarted:
                if (!Context.Me.GameplayManager.IsSavedGame)
                {
                }
                break;

            case EventId.GameOver:
                break;

            case EventId.EntityDied:
                if (args.Entity != null)
                {
                    ResetDeadCreepSite(args.Entity);
                }
                break;
        }
    }

    /// <summary>
    /// When the game mode supplies spawn positions, moves whole gang roots to the mode's base
    /// positions, so gang members, which spawn at their own child transforms, appear around the new
    /// bases.
    /// </summary>
    private void SetGangPositions()
    {
        if (Context.Me.GameplayManager.GameModeObject.ShouldGetSpawnPositionsFromLevel())
        {
            if (pirateGangGO != null)
            {
                pirateGangGO.transform.position = Context.Me.GameplayManager.GameModeObject.GetPirateBasePos();
            }
            if (barbarianGangGO != null)
            {
                barbarianGangGO.transform.position = Context.Me.GameplayManager.GameModeObject.GetBarbarianBasePos();
            }
        }
    }

    /// <summary>
    /// Mob points stay unready until LevelLoaded, so DoUpdate does nothing before then.
    /// </summary>
    public override void Initialize()
    {
        initialSpawnTimer = 3f;
        teamFightTimer = GetFightTime();
        healTimer = 1f;

        areMobPointsInitialized = false;
    }
    void InitializeMobPoints()
    {
        // Clearing instead of reallocating lets a later LevelLoaded rebuild the lists without
        // keeping points from the previous level.
        if (teamLeaderDictionary == null)
        {
            teamLeaderDictionary = new Dictionary<int, MobPointBehavior>();
        }
        else
        {
            teamLeaderDictionary.Clear();
        }

        if (mobPoints == null)
        {
            mobPoints = new List<MobPointBehavior>();
        }
        else
        {
            mobPoints.Clear();
        }

        GameObject creeps = Context.Me.LevelManager.CreepSpawnRoot;
        if (creeps != null)
        {
            // Gang roots are looked up by name under the spawn root; either may be null, which
            // GetMobPoints tolerates.
            pirateGangGO = Utils.FindGameObject(creeps, PIRATE_GANG);
            barbarianGangGO = Utils.FindGameObject(creeps, BARBARIAN_GANG);
            gangFightGO = Utils.FindGameObject(creeps, GANG_FIGHT_POS);

            GetMobPoints(creeps);
            GetMobPoints(pirateGangGO);
            GetMobPoints(barbarianGangGO);

            areMobPointsInitialized = true;
        }
        else
        {
            Debug.LogWarningFormat("Couldn't find creep spawn root gameobject!");
        }
    }

    /// <summary>
    /// Only direct children carrying a MobPointBehavior become points. Each starts empty with its
    /// own random respawn timer, so first spawns are staggered.
    /// </summary>
    void GetMobPoints(GameObject rootGO)
    {
        // A level may lack a gang root.
        if (rootGO == null)
        {
            return;
        }

        for (int i = 0; i < rootGO.transform.childCount; i++)
        {
            Transform child = rootGO.transform.GetChild(i);
            if (child != null)
            {
                var mob = child.GetComponent<MobPointBehavior>();
                if (mob != null)
                {
                    mobPoints.Add(mob);

                    mob.Entity = null;
                    mob.respawnTimer = GetRespawnTime(mob);
                }
            }
        }
    }
    public override void DoUpdate(float dt)
    {
        // bail if it's not time to spawn!
        if (!Context.Me.GameplayManager.GameModeObject.ShouldSpawnMob())
        {
            return;
        }

        // bail if I don't have mobPoints yet!
        if (!areMobPointsInitialized)
        {
            return;
        }

        // update initial spawn timer
        if (initialSpawnTimer > 0)
        {
            initialSpawnTimer -= dt;
        }

        // When the fight timer hits zero it is rerolled first and then the fight starts, so the
        // next fight is already scheduled.
        if (teamFightTimer > 0)
        {
            teamFightTimer -= dt;
            if (teamFightTimer <= 0)
            {
                teamFightTimer = GetFightTime();
                StartTeamFight();
            }
        }

        // CheckEmptySitesAndSpawnMobs spawns at most one creep per frame.
        if (initialSpawnTimer <= 0)
        {
            CheckEmptySitesAndSpawnMobs(dt);
        }

        // Healing runs once per second, so amountToHealPerSec is applied as one whole heal per
        // tick.
        if (healTimer > 0)
        {
            healTimer -= dt;
            if (healTimer <= 0)
            {
                HealMobs(dt);
                healTimer = 1f;
            }
        }
    }

    /// <summary>
    /// Does nothing unless the debug creep fight switch is on. The target is the gang fight
    /// object's position, or the origin if it is missing, replaced by the game mode's position when
    /// it supplies spawn positions. Each live leader not on FriendlyNeutral gets a manual
    /// destination from Utils.RandomizePosition around that target.
    /// </summary>
    private void StartTeamFight()
    {
        if (!DebugEngine.Instance.creepFightEnabled)
        {
            return;
        }

        Vector3 gangFightPos = gangFightGO != null ? gangFightGO.transform.position : Vector3.zero;

        if (Context.Me.GameplayManager.GameModeObject.ShouldGetSpawnPositionsFromLevel())
        {
            gangFightPos = Context.Me.GameplayManager.GameModeObject.GetGangFightPos();
        }

        foreach(var leader in teamLeaderDictionary.Values)
        {
            if (leader != null && leader.Entity != null && leader.Entity.TeamId != TeamID.FriendlyNeutral)
            {
                EntityUtils.SetManualDestination(leader.Entity, Utils.RandomizePosition(gangFightPos, 2f));
            }
        }
    }

    /// <summary>
    /// Skips points without a creep or with no heal rate, and creeps already at full health.
    /// </summary>
    private void HealMobs(float dt)
    {
        for(int i = 0; i < mobPoints.Count; i++)
        {
            var mob = mobPoints[i];
            if (mob != null && mob.Entity != null && mob.amountToHealPerSec > 0)
            {
                var entity = mob.Entity;
                if (EntityUtils.IsValid(entity))
                {
                    var health = entity.Get<HealthComponent>(ComponentType.HealthComponent);
                    if (health.CurHealth < health.MaxHealth)
                    {
                        health.Heal(mob.amountToHealPerSec);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random time in the debug min–max range and scales it by the point's multiplier,
    /// treating zero or negative as 1. Example: a range of 10 to 20 with multiplier 2 gives 20 to
    /// 40 seconds; with multiplier 0 it gives 10 to 20.
    /// </summary>
    float GetRespawnTime(MobPointBehavior mob)
    {
        return UnityEngine.Random.Range(DebugEngine.Instance.creepRespawnTimeMin, DebugEngine.Instance.creepRespawnTimeMax)
             * (mob.respawnTimeMultiplier > 0 ? mob.respawnTimeMultiplier : 1f);
    }
    float GetFightTime()
    {
        return UnityEngine.Random.Range(DebugEngine.Instance.creepsFightTimeMin, DebugEngine.Instance.creepsFightTimeMax);
    }

    /// <summary>
    /// Finds the point owning the dead entity by reference and frees it with a new respawn timer.
    /// The loop stops at the first match, and deaths of entities not held by any point leave all
    /// points unchanged.
    /// </summary>
    private void ResetDeadCreepSite(Entity entity)
    {
        for(int i = 0; i < mobPoints.Count; i++)
        {
            MobPointBehavior creep = mobPoints[i];
            if (creep.Entity == entity)
            {
                creep.Entity = null;
                creep.respawnTimer = GetRespawnTime(creep);

                break;
            }
        }
    }

    void CheckEmptySitesAndSpawnMobs(float dt)
    {
        // update all spawns' respawn timers
        for (int i = 0; i < mobPoints.Count; i++)
        {
            MobPointBehavior spawn = mobPoints[i];
            if (spawn.respawnTimer > 0)
            {
                spawn.respawnTimer -= dt;
            }
        }

        // spawn one mob that's ready
        for (int i = 0; i < mobPoints.Count; i++)
        {
            MobPointBehavior spawn = mobPoints[i];

            // Scanning in list order means earlier points fill first when several are ready.
            if (spawn.Entity == null && spawn.respawnTimer <= 0)
            {
                SpawnMob(spawn);
                break;
            }
        }
    }

    /// <summary>
    /// Gang members always spawn at their own point; other points take a random level position when
    /// the game mode supplies positions. Buildings and characters use different SpawnManager calls,
    /// and the entity is linked to the point before CheckRelationships, which reads it.
    /// </summary>
    void SpawnMob(MobPointBehavior mob)
    {
        Vector3 spawnPos = mob.transform.position;

        if (Context.Me.GameplayManager.GameModeObject.ShouldGetSpawnPositionsFromLevel() && ! mob.isPartOfAGang)
        {
            Context.Me.LevelManager.TryGetRandomSpawnPos(out spawnPos);
        }
        var entity = mob.isBuilding ?
           Context.Me.SpawnManager.SpawnBuilding(mob.EntityTypeId, spawnPos, 0f, false, mob.TeamId) :
           Context.Me.SpawnManager.SpawnCharacter(mob.EntityTypeId, spawnPos, mob.TeamId);

        mob.Entity = entity;

        CheckRelationships(mob);
    }

    /// <summary>
    /// A leader point registers itself as its team's leader. Otherwise, a follower point switches
    /// its creep to the FollowTeamLeader stance if the creep has a StanceComponent. A point flagged
    /// as both is handled only as a leader.
    /// </summary>
    void CheckRelationships(MobPointBehavior mob)
    {
        int teamId = (int)mob.TeamId;

        if (mob.isLeader)
        {
            if (teamLeaderDictionary.ContainsKey(teamId))
            {
                teamLeaderDictionary[teamId] = mob;
            }
            else
            {
                teamLeaderDictionary.Add(teamId, mob);
            }
        }
        else if (mob.shouldFollowLeader)
        {
            var entity = mob.Entity;
            if (entity.Has<StanceComponent>(ComponentType.StanceComponent))
            {
                var stance = entity.Get<StanceComponent>(ComponentType.StanceComponent);
                stance.SetStance(StanceType.FollowTeamLeader);
            }
        }
    }
    /// <summary>
    /// Returns the registered leader's entity for the team, or null when none is registered or the
    /// leader's valid entity now reports a different team.
    /// </summary>
    public Entity GetTeamLeader(TeamID teamId)
    {
        int teamNumber = (int)teamId;
        MobPointBehavior mobPoint = null;

        // check the dictionary to see if we have a leader
        if (teamLeaderDictionary.ContainsKey(teamNumber)) {
            mobPoint = teamLeaderDictionary[teamNumber];

            // check if the leader is still valid
            if (mobPoint != null && EntityUtils.IsValid(mobPoint.Entity) && mobPoint.Entity.TeamId != teamId)
            {
                mobPoint = null;
            }
        }

        if (mobPoint != null)
        {
            return mobPoint.Entity;
        }

        return null;
    }

    /// <summary>
    /// Writes type id, team, current health, position and building flag, in the order Load reads
    /// them back.
    /// </summary>
    void SaveEntity(ES2Writer writer, Entity entity)
    {
        writer.Write<string>(entity.TypeId);
        writer.Write<int>((int)entity.TeamId);
        writer.Write<float>(entity.Get<HealthComponent>(ComponentType.HealthComponent).CurHealth);
        writer.Write<Vector3>(entity.Position);
        writer.Write<bool>(EntityUtils.IsBuilding(entity));
    }

    /// <summary>
    /// Reads the count written by Save, then matches records to mob points by index, so mobPoints
    /// must already be rebuilt by LevelLoaded in the same order. Each valid record respawns its
    /// creep, restores its health and respawn timer, and re-registers leader or follower links.
    /// </summary>
    public void Load (ES2Reader reader)
    {
        var count = reader.Read<int>();
        for (int i = 0; i < mobPoints.Count && i < count; i++)
        {
            var mobPoint = mobPoints[i];
            bool isValid = reader.Read<bool>();
            if (isValid)
            {
                string entityType = reader.Read<string>();
                TeamID teamId = (TeamID)reader.Read<int>();
                float curHealth = reader.Read<float>();
                Vector3 position = reader.Read<Vector3>();
                bool isBuilding = reader.Read<bool>();

                var entity = isBuilding ?
                    Context.Me.SpawnManager.SpawnBuilding(entityType, position, 0f, false, teamId) :
                    Context.Me.SpawnManager.SpawnCharacter(entityType, position, teamId);

                // set current health of spawned entity!
                entity.Get<HealthComponent>(ComponentType.HealthComponent).SetCurHealth(curHealth);

                mobPoint.Entity = entity;
                mobPoint.isBuilding = isBuilding;
                // The respawn timer comes after the entity record, matching the order in Save.
                mobPoint.respawnTimer = reader.Read<float>();

                CheckRelationships(mobPoint);
            }
        }
    }

    /// <summary>
    /// For each point, writes a validity flag and, only for a live creep, its entity record
    /// followed by the respawn timer; empty points store just the flag.
    /// </summary>
    public void Save (ES2Writer writer)
    {
        writer.Write<int>(mobPoints.Count);
        for (int i = 0; i < mobPoints.Count; i++)
        {
            var mobPoint = mobPoints[i];

            var isValid = EntityUtils.IsValid(mobPoint.Entity);
            writer.Write<bool>(isValid);
            if (isValid)
            {
                SaveEntity(writer, mobPoint.Entity);

                writer.Write<float>(mobPoint.respawnTimer);
            }
        }
    }
}
