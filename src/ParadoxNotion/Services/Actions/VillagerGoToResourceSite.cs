/*
 * Starts moving the villager toward its recorded resource site and succeeds at once. A missing or
 * dead site also counts as success, and only an invalid villager fails.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Moves towards the resource site
    /// </summary>
    [Category("Custom/Actions")]
    public class VillagerGoToResourceSite : ActionTask
    {
        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            Entity resourcesEntity = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent).ResourceSiteEntity;
            if (resourcesEntity == null || !EntityUtils.IsValidAndAlive(resourcesEntity))
            {
                this.EndAction(true);
                return;
            }

            // MoveTowardsEntity issues the move, and the action does not wait for arrival.
            EntityUtils.MoveTowardsEntity(thisEntity, resourcesEntity);

            this.EndAction(true);
        }
    }
}
