/*
 * Finds the first town center building in the entity list of the team keyed by LocalPlayerTeamId
 * and sets it as the entity's manual target. The action ends with success whether or not a town
 * center is found.
 */
namespace ParadoxNotion.Services.Actions
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.AI;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Makes the character move towards the enemy town center
    /// </summary>
    [Category("Custom/Actions")]
    public class RunTowardsEnemyTownCenter : ActionTask
    {
        /// <summary>
        /// Read from the blackboard on the first execution and reused on later runs of this task
        /// instance.
        /// </summary>
        private Entity thisEntity;

        protected override void OnExecute()
        {
            if (thisEntity == null)
            {
                thisEntity = blackboard.GetEntity();
            }

            if (EntityUtils.IsValid(thisEntity))
            {
                // The searched list belongs to the team looked up by LocalPlayerTeamId from the
                // global player context manager.
                List<Entity> entityList =
                    Context.Me.TeamManager.GetTeam(Context.Me.PlayerContextManager.LocalPlayerTeamId).EntityList;
                Entity townCenterEntity = null;
                for (int i = 0; i < entityList.Count; i++)
                {
                    Entity entity = entityList[i];
                    if (entity != null)
                    {
                        BuildingComponent buildingComponent = entity.Get<BuildingComponent>(ComponentType.BuildingComponent);
                        if (buildingComponent != null)
                        {
                            // Null entities and entities without a building component are skipped
                            // before the type is compared.
                            if (buildingComponent.BuildingType == BuildingType.TownCenter)
                            {
                                townCenterEntity = entity;
                                // The search stops at the first match, so with several town
                                // centers the earliest one in the list wins.
                                break;
                            }
                        }
                    }
                }

                // townCenterEntity stays null when no entity matched.
                if (EntityUtils.IsValid(townCenterEntity))
                {
                    EntityUtils.TrySetManualTargetIfValid(thisEntity, townCenterEntity);
                }
            }

            this.EndAction(true);
        }
    }
}
