/*
 * Plays a two-step deposit for a villager. OnExecute enters PutDownItem, and OnUpdate counts down
 * the timer and advances one state each time it expires. DepositItem hands the carried resource
 * over, and reaching LastState ends the action with success. An invalid entity ends the action
 * with failure.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Deposits the carried resource
    /// </summary>
    [Category("Custom/Actions")]
    public class VillagerDepositResource : ActionTask
    {
        /// <summary>
        /// Advanced by adding one, so the enum's order sets the sequence.
        /// </summary>
        private ResourceCollectionState state;
        /// <summary>
        /// Seconds remaining in the current step.
        /// </summary>
        private float actionTimer;

        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
            }

            // SwitchState repeats the validity check and does nothing for an invalid entity.
            this.SwitchState(ResourceCollectionState.PutDownItem);
        }

        private void SwitchState(ResourceCollectionState state)
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                return;
            }

            this.state = state;

            string eventName = null;

            switch (state)
            {
                case ResourceCollectionState.PutDownItem:
                    // PutDownItem lasts 1.2 seconds and DepositItem 1 second, so LastState is
                    // reached after about 2.2 seconds.
                    actionTimer = 1.2f;

                    eventName = "PutDownItem";
                    break;

                case ResourceCollectionState.DepositItem:
                    actionTimer = 1f;

                    if (thisEntity.Has<CharacterResourceComponent>(ComponentType.CharacterResourceComponent))
                    {
                        CharacterResourceComponent characterResourceComponent = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
                        // Only entities with a CharacterResourceComponent deposit and raise
                        // ResourceDeposited.
                        characterResourceComponent.DepositResource();
                        Context.Me.EventManager.SendEvent(EventId.ResourceDeposited, thisEntity);
                    }
                    break;
            }

            // DepositItem sets no name, so only PutDownItem sends a state change.
            if (!string.IsNullOrEmpty(eventName))
            {
                Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStateChanged, thisEntity, eventName);
            }
        }

        /// <summary>
        /// Ends with failure once the entity is invalid. Otherwise advances at most one step per
        /// frame and ends with success on LastState.
        /// </summary>
        protected override void OnUpdate()
        {
            if (!EntityUtils.IsValid(this.blackboard.GetEntity()))
            {
                this.EndAction(false);
                return;
            }

            this.actionTimer -= Time.deltaTime;
            if (this.actionTimer <= 0f && this.state != ResourceCollectionState.LastState)
            {
                // Advancing from DepositItem reaches LastState, which has no case in SwitchState
                // and sends nothing.
                this.SwitchState(this.state + 1);
            }

            if (this.state == ResourceCollectionState.LastState)
            {
                this.EndAction(true);
            }
        }

        /// <summary>
        /// LastState must stay last for the ordering check in OnUpdate.
        /// </summary>
        private enum ResourceCollectionState
        {
            PutDownItem,
            DepositItem,

            LastState
        }
    }
}
