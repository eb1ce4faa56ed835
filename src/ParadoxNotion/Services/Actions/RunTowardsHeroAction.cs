/*
 * Sends the entity toward its pet owner or team leader with a small random offset, allowing at
 * most one new order per second while the entity is moving. It fails only for an invalid entity.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Makes the character move towards the owner
    /// </summary>
    [Category("Custom/Actions")]
    public class RunTowardsHeroAction : ActionTask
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
            // Within a second of the last order, a moving entity keeps its current path and the
            // action succeeds.
            if (this.nextValidTimestamp > Time.time && moveComponent.IsMoving)
            {
                this.EndAction(true);
                return;
            }

            Entity owner = EntityUtils.GetPetOwnerOrTeamLeader(thisEntity);
            // With no valid owner, the entity's own position becomes the goal.
            Vector3 ownerPosition = !EntityUtils.IsValid(owner) ? thisEntity.Position : owner.Position;
            // A new order goes out only when the goal is not within tolerance 3 of the current
            // destination and not within the 7-unit radius, which is passed as 49 squared.
            if (!Utils.IsEqual(ownerPosition, moveComponent.Destination, 3f) &&
                !EntityUtils.IsPositionTooClose(thisEntity, ownerPosition, 7f * 7f))
            {
                ownerPosition = Utils.RandomizePosition(ownerPosition, 0.5f);
                moveComponent.StartMovingTo(ownerPosition);

                Context.Me.EventManager.SendEvent(EventId.EntityStartedMovingTowardsOwner, thisEntity);

                // The timestamp is only set when an order is actually sent.
                this.nextValidTimestamp = Time.time + 1f;
            }

            this.EndAction(true);
        }
    }
}
