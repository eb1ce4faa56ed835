/*
 * Finds a teammate in danger and that teammate's attacker, records the attacker on the entity's
 * TargetComponent, and moves toward it. It fails when there is no such pair or the entity is
 * invalid, and allows at most one new move order per second while moving.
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
    public class RunTowardsTeammateAttacker : ActionTask
    {
        private float nextValidTimestamp;

        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();
            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            MoveComponent moveComponent = thisEntity.Get<MoveComponent>(ComponentType.MoveComponent);
            // Throttle: a recent order plus ongoing movement ends the action with success before
            // any search is made.
            if (this.nextValidTimestamp > Time.time && moveComponent.IsMoving)
            {
                this.EndAction(true);
                return;
            }

            Entity teammate;
            Entity targetEntity;
            if (EntityUtils.TryGetTeammateInDanger(thisEntity, out teammate, out targetEntity) &&
                EntityUtils.IsValid(targetEntity))
            {
                Vector3 targetPosition = targetEntity.Position;
                // The attacker is recorded even when no move order follows.
                thisEntity.Get<TargetComponent>(ComponentType.TargetComponent).SetAttacker(targetEntity);

                // The thresholds match the target chase: tolerance 3 from the current destination
                // and a squared radius of 9.
                if (!Utils.IsEqual(targetPosition, moveComponent.Destination, 3f) &&
                    !EntityUtils.IsPositionTooClose(thisEntity, targetPosition, 3f * 3f))
                {
                    moveComponent.StartMovingTo(Utils.RandomizePosition(targetPosition, 0.5f));
                    // Only a sent order restarts the one-second window.
                    this.nextValidTimestamp = Time.time + 1f;
                }
            }
            else
            {
                this.EndAction(false);
                return;
            }

            this.EndAction(true);
        }
    }
}
