/*
 * Places a building of the configured id at a free site when its cost is affordable, then charges
 * that cost. The action ends with success on every path.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    [Category("Custom/Actions")]
    public class CreateBuildingNodeAction : ActionTask
    {
        public BBParameter<string> buildingId;

        protected override void OnExecute()
        {
            if (!string.IsNullOrEmpty(this.buildingId.value))
            {
                // The player context comes from a blackboard variable named PlayerContext.
                PlayerContext playerContext = this.blackboard.GetVariable<PlayerContext>("PlayerContext").value;
                BuildingManager buildingManager = playerContext.BuildingManager;
                EntityVO entityVo = BaseVO.GetVO<EntityVO>(this.buildingId.value);
                if (entityVo != null)
                {
                    // Nothing is built when the entity data has no cost id or when the cost cannot
                    // be paid.
                    if (!string.IsNullOrEmpty(entityVo.CostId) &&
                        playerContext.ResourceManager.IsCostAffordable(entityVo.CostId))
                    {
                        Entity entity = buildingManager.CreateBuildingAtAvailableSite(this.buildingId.value);
                        // The cost is charged after the building is created, and the new entity is
                        // passed along with it.
                        playerContext.ResourceManager.TryConsumingCost(entityVo.CostId, entity);
                    }
                }
            }

            this.EndAction(true);
        }
    }
}
