/*
 * Turns the blackboard entity on the ground plane toward its target each frame until the target is
 * in front, then succeeds. It fails when the entity is invalid, when there is no valid target
 * within weapon range, or when the target check fails.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Make the character rotate towards the target
    /// </summary>
    [Category("Custom/Actions")]
    public class RotateTowardsTargetAction : ActionTask
    {
        protected override void OnExecute()
        {
            Rotate();
        }

        protected override void OnUpdate()
        {
            Rotate();
        }

        private void Rotate()
        {
            Entity thisEntity = this.blackboard.GetEntity();
            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            Entity targetEntity = null;
            // GetValidTarget fills targetEntity through ref, and the weapon-range check only runs
            // when GetValidTarget returns true.
            if (EntityUtils.GetValidTarget(thisEntity, ref targetEntity) &&
                EntityUtils.IsTargetInWeaponRange(thisEntity, targetEntity))
            {
                if (!EntityUtils.IsTargetValid(thisEntity))
                {
                    this.EndAction(false);
                    return;
                }

                // The action ends at once when the entity already faces the target, before any
                // rotation.
                if (EntityUtils.IsTargetInFront(thisEntity, targetEntity.Position))
                {
                    this.EndAction(true);
                    return;
                }

                Vector3 direction = (targetEntity.Position - thisEntity.Position).normalized;
                // Flattening y keeps the turn horizontal. The step is at most 720 degrees per
                // second, which is about 12 degrees per frame at 60 frames per second.
                direction.y = 0f;
                Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
                thisEntity.GO.transform.rotation =
                    Quaternion.RotateTowards(thisEntity.GO.transform.rotation, targetRotation, 720f * Time.deltaTime);

                // The target is checked again after turning, so the action can succeed in the same
                // frame it lines up.
                if (EntityUtils.IsTargetInFront(thisEntity, targetEntity.Position))
                {
                    this.EndAction(true);
                }
            }
            else
            {
                this.EndAction(false);
            }
        }
    }
}
