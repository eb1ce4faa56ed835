/*
 * Among the villager's team entities that can store its carried resource type, picks the one
 * nearest the resource site rather than the villager, and records it as the storage site. The
 * action fails for an invalid entity and succeeds otherwise, including when no site or storage
 * entity is found.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Finds the closest storage site for the collected resource
    /// </summary>
    [Category("Custom/Actions")]
    public class VillagerFindResourceStorageSite : ActionTask
    {
        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            Entity closestEntity = null;
            // Starting at infinity lets the first eligible entity win, and because the comparison
            // is strict, ties keep the earlier entity.
            float closestDistSq = Mathf.Infinity;
            // Stays Nothing when the villager has no CharacterResourceComponent.
            ResourceType resourceType = ResourceType.Nothing;

            Entity resourceEntity = null;
            if (thisEntity.Has<CharacterResourceComponent>(ComponentType.CharacterResourceComponent))
            {
                resourceType = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent).ResourceType;
                resourceEntity = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent).ResourceSiteEntity;
            }

            // Without a live resource site there is no reference point, so the action succeeds
            // without changing the storage site.
            if (!EntityUtils.IsValidAndAlive(resourceEntity))
            {
                this.EndAction(true);
                return;
            }

            EntityTeam entityTeam = Context.Me.TeamManager.GetTeam(thisEntity.TeamId);
            if (entityTeam.EntityList != null)
            {
                for (int i = 0; i < entityTeam.EntityList.Count; i++)
                {
                    Entity entity = entityTeam.EntityList[i];
                    if (EntityUtils.CanStoreResourceOfType(entity, resourceType))
                    {
                        // Distances are compared squared: for entities 3 and 4 units away, 9 beats
                        // 16.
                        float distSq = (entity.Position - resourceEntity.Position).sqrMagnitude;
                        if (distSq < closestDistSq)
                        {
                            closestDistSq = distSq;
                            closestEntity = entity;
                        }
                    }
                }

                // The stored site is only overwritten when a candidate was found.
                if (closestEntity != null)
                {
                    thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent)
                        .SetResourceStorageSiteEntity(closestEntity);
                }
            }

            this.EndAction(true);
        }
    }
}
