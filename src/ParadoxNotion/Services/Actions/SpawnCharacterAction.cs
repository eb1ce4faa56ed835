/*
 * Spawns a character of the configured id near the team's village base when its cost is
 * affordable, charges the cost, and requests a follow-team-leader stance for the new character.
 * The action ends with success on every path.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Spawn an Character
    /// </summary>
    [Category("Custom/Actions")]
    public class SpawnCharacterAction : ActionTask
    {
        public BBParameter<string> characterId;

        protected override void OnExecute()
        {
            if (!string.IsNullOrEmpty(this.characterId.value))
            {
                // The player context is read from the blackboard variable named PlayerContext.
                PlayerContext playerContext = this.blackboard.GetVariable<PlayerContext>("PlayerContext").value;
                EntityVO entityVo = BaseVO.GetVO<EntityVO>(this.characterId.value);
                if (entityVo != null)
                {
                    if (!string.IsNullOrEmpty(entityVo.CostId) &&
                        playerContext.ResourceManager.IsCostAffordable(entityVo.CostId))
                    {
                        Vector3 spawnSiteCenter =
                            Context.Me.GameplayManager.GameModeObject.GetVillageBasePos(playerContext.TeamId);
                        // The spawn point is scattered around the village base position with a
                        // randomization of 3.
                        spawnSiteCenter = Utils.RandomizePosition(spawnSiteCenter, 3f);
                        Entity entity = Context.Me.SpawnManager.SpawnCharacter(this.characterId.value, spawnSiteCenter,
                            playerContext.TeamId);
                        // The cost is charged right after spawning, before the entity is checked
                        // for null.
                        playerContext.ResourceManager.TryConsumingCost(entityVo.CostId, entity);

                        if (entity != null)
                        {
                            StanceChangeEvent stanceChangeEvent = Context.Me.CookieManager.StanceChangeEvent;
                            // The shared stance change event from the cookie manager is filled
                            // with FollowTeamLeader and the new entity, then sent as a request.
                            stanceChangeEvent.SetParams(StanceType.FollowTeamLeader, entity);
                            Context.Me.EventManager.SendEvent(EventId.StanceChangeRequested, stanceChangeEvent);
                        }
                    }
                }
            }

            this.EndAction(true);
        }
    }
}
