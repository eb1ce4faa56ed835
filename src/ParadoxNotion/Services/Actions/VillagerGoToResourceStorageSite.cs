/*
 * Starts moving the villager toward its recorded storage site and succeeds immediately without
 * waiting for arrival. A missing or dead site succeeds with no move, and an invalid villager
 * fails.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Moves towards the resource storage site
    /// </summary>
    [Category("Custom/Actions")]
    public class VillagerGoToResourceStorageSite : ActionTask
    {
        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            // VillagerFindResourceStorageSite records this site through
            // SetResourceStorageSiteEntity.
            Entity storageEntity = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent).ResourceStorageSiteEntity;
            if (storageEntity == null || !EntityUtils.IsValidAndAlive(storageEntity))
            {
                this.EndAction(true);
                return;
            }

            EntityUtils.MoveTowardsEntity(thisEntity, storageEntity);

            this.EndAction(true);
        }
    }
}
