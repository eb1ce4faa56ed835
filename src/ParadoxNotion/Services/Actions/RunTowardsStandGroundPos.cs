/*
 * Moves the entity back toward the stance component's stand ground position with a 0.5 random
 * offset, unless it is already heading there or is close by. It fails only for an invalid entity.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Makes the character move towards the stand ground pos
    /// </summary>
    [Category("Custom/Actions")]
    public class RunTowardsStandGroundPos : ActionTask
    {
        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();
            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            StanceComponent stanceComponent = thisEntity.Get<StanceComponent>(ComponentType.StanceComponent);

            Vector3 standGroundPosition = stanceComponent.StandGroundPosition;

            MoveComponent moveComponent = thisEntity.Get<MoveComponent>(ComponentType.MoveComponent);
            // No timestamp throttles this action, so each run can issue a new order whenever both
            // checks pass.
            if (!Utils.IsEqual(standGroundPosition, moveComponent.Destination, 3f) &&
                !EntityUtils.IsPositionTooClose(thisEntity, standGroundPosition, 4f))
            {
                // The randomized goal is used only for the order; the checks above use the exact
                // stand ground position.
                moveComponent.StartMovingTo(Utils.RandomizePosition(standGroundPosition, 0.5f));
            }

            this.EndAction(true);
        }
    }
}
