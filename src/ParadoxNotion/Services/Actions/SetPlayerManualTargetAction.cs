/*
 * Gives the blackboard context's player the first valid town center of the local player's team as
 * its manual target. The action succeeds whether or not one is found.
 */
namespace ParadoxNotion.Services.Actions
{
    using System.Collections.Generic;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    [Category("Custom/Actions")]
    public class SetPlayerManualTargetAction : ActionTask
    {
        protected override void OnExecute()
        {
            PlayerContext playerContext = this.blackboard.GetVariable<PlayerContext>("PlayerContext").value;
            PlayerManager playerManager = playerContext.PlayerManager;
            if (EntityUtils.IsValid(playerManager.Player))
            {
                List<Entity> entityList =
                    Context.Me.TeamManager.GetTeam(Context.Me.PlayerContextManager.LocalPlayerTeamId).EntityList;
                Entity townCenterEntity = null;
                for (int i = 0; i < entityList.Count; i++)
                {
                    Entity entity = entityList[i];
                    // An entity qualifies only if it is valid, has a building component, and is of
                    // type TownCenter; Has is checked before Get.
                    if (EntityUtils.IsValid(entity) &&
                        entity.Has<BuildingComponent>(ComponentType.BuildingComponent) && entity
                            .Get<BuildingComponent>(ComponentType.BuildingComponent).BuildingType == BuildingType
                            .TownCenter)
                    {
                        townCenterEntity = entity;
                        // The first match in list order wins.
                        break;
                    }
                }

                // townCenterEntity stays null when no entity matched.
                if (EntityUtils.IsValid(townCenterEntity))
                {
                    EntityUtils.TrySetManualTargetIfValid(playerManager.Player, townCenterEntity);
                }
            }

            this.EndAction(true);
        }
    }
}
