/*
 * Applies multiplayer updates to local entities, found by number in
 * EntityFactory.EntityDictionary, by killing, retargeting or moving them. Each method returns
 * quietly when the number is missing or maps to null, so unknown or stale numbers are dropped. The
 * two destination methods keep per-entity version counters on NetworkCharacterComponent, so only
 * an update newer than the last one applied takes effect.
 */
using UnityEngine;

namespace Game.Scripts.Managers {
    public static class MultiplayerLogicManager {
        public static void KillEntity(int entityNumber) {
            if (!EntityFactory.EntityDictionary.ContainsKey(entityNumber))
                return;

            var entity = EntityFactory.EntityDictionary[entityNumber];

            if (entity == null)
                return;

            var healthComponent = entity.Get<HealthComponent>(ComponentType.HealthComponent);

            // An entity without a health component cannot be killed here, so the request is
            // dropped.
            if (healthComponent == null)
                return;
            
            Debug.LogErrorFormat("Killing Entity: Entity Number: {0}", entityNumber);
            healthComponent.KillEntity(null, true);
        }

        public static void SetTargets(int entityNumber, int targetNumber, int manualTargetNumber) {
            if (!EntityFactory.EntityDictionary.ContainsKey(entityNumber))
                return;

            var entity = EntityFactory.EntityDictionary[entityNumber];

            if (entity == null)
                return;

            var targetComponent = entity.Get<TargetComponent>(ComponentType.TargetComponent);
            
            // A value of -1 means no target. The manual target is set before the regular one, and
            // each id is checked on its own: for example (7, -1, 3) sets only manual target 3 on
            // entity 7.
            if (manualTargetNumber != -1 && EntityFactory.EntityDictionary.ContainsKey(manualTargetNumber)) {
                var manualTarget = EntityFactory.EntityDictionary[manualTargetNumber];
                if (manualTarget != null) {
                    EntityUtils.TrySetManualTargetIfValid(entity, manualTarget);
                }
            }

            if (targetNumber != -1 && EntityFactory.EntityDictionary.ContainsKey(targetNumber)) {
                var target = EntityFactory.EntityDictionary[targetNumber];
                if (target != null) {
                    targetComponent.SetTargetNetwork(target);
                }
            }
        }

        public static void SetManualDestination(int entityNumber, Vector3 destination, int manualDestinationVersion) {
            if (!EntityFactory.EntityDictionary.ContainsKey(entityNumber))
                return;

            var entity = EntityFactory.EntityDictionary[entityNumber];

            if (entity == null)
                return;

            var networkCharacterComponent =
                entity.Get<NetworkCharacterComponent>(ComponentType.NetworkCharacterComponent);

            // Drops repeated or out-of-order updates: with a last synced version of 5, an incoming
            // 4 or 5 is ignored and 6 goes through.
            if (networkCharacterComponent.LastSyncedManualDestinationVersion >= manualDestinationVersion)
                return;
            
            // The version is stored before the move component check, so an entity without a
            // MoveComponent still advances its counter and later lower versions stay rejected.
            networkCharacterComponent.LastSyncedManualDestinationVersion = manualDestinationVersion;

            var moveComponent = entity.Get<MoveComponent>(ComponentType.MoveComponent);

            if (moveComponent == null)
                return;

            EntityUtils.SetManualDestination(entity, destination);
        }
        
        public static void SetDestination(int entityNumber, Vector3 destination, int destinationVersion) {
            if (!EntityFactory.EntityDictionary.ContainsKey(entityNumber))
                return;

            var entity = EntityFactory.EntityDictionary[entityNumber];

            if (entity == null)
                return;

            var networkCharacterComponent =
                entity.Get<NetworkCharacterComponent>(ComponentType.NetworkCharacterComponent);

            // Same rule as the manual path but against a separate counter, so manual and regular
            // destinations are versioned independently.
            if (networkCharacterComponent.LastSyncedDestinationVersion >= destinationVersion)
                return;
            
            networkCharacterComponent.LastSyncedDestinationVersion = destinationVersion;

            var moveComponent = entity.Get<MoveComponent>(ComponentType.MoveComponent);

            if (moveComponent == null)
                return;

            EntityUtils.SetDestination(entity, destination);
        }
    }
}
