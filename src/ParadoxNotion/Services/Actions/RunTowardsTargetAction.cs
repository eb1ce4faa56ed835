/*
 * Moves the entity toward its current target, or toward its manual target when isManualTarget is
 * set, reissuing the order at most once per second while moving. It fails when the entity is
 * invalid or the chosen target is not valid, and succeeds otherwise.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Makes the character move towards its target
    /// </summary>
    [Category("Custom/Actions")]
    public class RunTowardsTargetAction : ActionTask
    {
        /// <summary>
        /// Chooses which target of the TargetComponent is validated and chased.
        /// </summary>
        public bool isManualTarget;

        private float nextValidTimestamp;

        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();
            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            // Each branch validates only the target kind selected by isManualTarget.
            if ((this.isManualTarget && !thisEntity.Get<TargetComponent>(ComponentType.TargetComponent).IsManualTargetValid()) ||
                (!this.isManualTarget && !thisEntity.Get<TargetComponent>(ComponentType.TargetComponent).IsTargetValid()))
            {
                this.EndAction(false);
                return;
            }

            MoveComponent moveComponent = thisEntity.Get<MoveComponent>(ComponentType.MoveComponent);
            // Within a second of the last order, and while still moving, no new order is sent.
            if (this.nextValidTimestamp > Time.time && moveComponent.IsMoving)
            {
                this.EndAction(true);
                return;
            }

            Vector3 targetPosition = !isManualTarget
                ? thisEntity.Get<TargetComponent>(ComponentType.TargetComponent).Target.Position
                : thisEntity.Get<TargetComponent>(ComponentType.TargetComponent).ManualTarget.Position;

            // An order is skipped when the target lies within tolerance 3 of the current
            // destination, or within 3 units of the entity, which is passed as a squared 9.
            if (!Utils.IsEqual(targetPosition, moveComponent.Destination, 3f) &&
                !EntityUtils.IsPositionTooClose(thisEntity, targetPosition, 3f * 3f))
            {
                // A 0.5 random offset is applied before moving.
                targetPosition = Utils.RandomizePosition(targetPosition, 0.5f);
                moveComponent.StartMovingTo(targetPosition);

                this.nextValidTimestamp = Time.time + 1f;
            }

            this.EndAction(true);
        }
    }
}
