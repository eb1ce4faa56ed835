/*
 * Plays a timed resource-gathering sequence for a villager. OnExecute enters Initialize. OnUpdate
 * counts down actionTimer and, when it runs out, advances one state, turning the villager toward
 * its resource site during the rotate state; it ends with success on LastState. SwitchState sets
 * each state's duration, broadcasts the action type, the sub type and an optional state name, and
 * in CarryItem takes an amount from the site. The action fails once the entity becomes invalid.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Collect's resource
    /// </summary>
    [Category("Custom/Actions")]
    public class VillagerCollectResource : ActionTask
    {
        /// <summary>
        /// The current step. It is advanced by adding one, so the enum's declared order is the
        /// sequence.
        /// </summary>
        private ResourceCollectionState state;
        /// <summary>
        /// Seconds left in the current step; each state sets it, and OnUpdate subtracts the frame
        /// time.
        /// </summary>
        private float actionTimer;

        protected override void OnExecute()
        {
            this.SwitchState(ResourceCollectionState.Initialize);
        }

        protected override void OnUpdate()
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                this.EndAction(false);
                return;
            }

            float dt = Time.deltaTime;

            if (this.state == ResourceCollectionState.RotateTowardsResource)
            {
                Entity resourceEntity = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent).ResourceSiteEntity;
                if (EntityUtils.IsValidAndAlive(resourceEntity))
                {
                    // Rotation is skipped once the site is roughly in front (0.98 threshold) or
                    // the villager is within 0.5 of it, where the direction could shrink to zero.
                    if (!EntityUtils.IsPositionInFront(thisEntity, resourceEntity.Position, 0.98f) &&
                        !EntityUtils.IsPositionTooClose(thisEntity, resourceEntity.Position, .5f))
                    {
                        Vector3 direction = (resourceEntity.Position - thisEntity.Position).normalized;
                        direction.y = 0f;
                        Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
                        // The villager turns at up to 720 degrees per second.
                        thisEntity.GO.transform.rotation = Quaternion.RotateTowards(thisEntity.GO.transform.rotation, targetRotation, 720f * dt);
                    }
                }
            }

            this.actionTimer -= dt;
            // At most one state advance happens per frame. Tracing the timers: Initialize 0.2,
            // rotate 0.2, start 0.4, perform 1.2, finish 1.2 and carry 1, so LastState is reached
            // after about 4.2 seconds.
            if (this.actionTimer <= 0f && this.state != ResourceCollectionState.LastState)
            {
                // Advancing from CarryItem reaches LastState, which has no case in the switch but
                // still triggers the type and subtype events.
                this.SwitchState(this.state + 1);
            }

            // This is checked after the advance, so the action ends in the same frame that
            // LastState is reached.
            if (this.state == ResourceCollectionState.LastState)
            {
                this.EndAction(true);
            }
        }

        /// <summary>
        /// Does nothing if the entity is invalid, leaving state and timer unchanged.
        /// </summary>
        private void SwitchState(ResourceCollectionState state)
        {
            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsValid(thisEntity))
            {
                return;
            }

            this.state = state;

            string eventName = null;

            // Type and subtype are recomputed on each switch; the subtype is random, so it can
            // change between steps.
            int actionType = this.GetActionType(thisEntity);
            int actionSubType = this.GetActionSubType(thisEntity);

            switch (state)
            {
                case ResourceCollectionState.Initialize:
                    actionTimer = 0.2f;

                    EntityUtils.HideVillagerToolsAndItems(thisEntity);
                    break;

                case ResourceCollectionState.RotateTowardsResource:
                    actionTimer = 0.2f;
                    break;

                case ResourceCollectionState.StartCollecting:
                    actionTimer = 0.4f;

                    eventName = "StartAction";

                    // The collection-start notification is sent only on entering StartCollecting.
                    Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStarted, thisEntity);

                    break;

                case ResourceCollectionState.PerformAction:
                    actionTimer = 1.2f;

                    eventName = "PerformAction";
                    break;

                case ResourceCollectionState.FinishCollecting:
                    actionTimer = 1.2f;

                    eventName = "FinishAction";
                    break;

                case ResourceCollectionState.CarryItem:
                    Context.Me.EventManager.SendEvent(EventId.ResourceCollectionAboutToCarryItem, thisEntity);
                    actionTimer = 1f;

                    eventName = "CarryItem";

                    // Without a valid, live site the tools are hidden, and the empty name
                    // suppresses the state-change event. With a site, an amount is collected only
                    // if the site has a BuildingResourceComponent and the villager is at the site.
                    if (thisEntity.Has<CharacterResourceComponent>(ComponentType.CharacterResourceComponent))
                    {
                        CharacterResourceComponent characterResourceComponent = thisEntity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);

                        if (EntityUtils.IsValidAndAlive(characterResourceComponent.ResourceSiteEntity))
                        {
                            if (characterResourceComponent.ResourceSiteEntity.Has<BuildingResourceComponent>(ComponentType.BuildingResourceComponent) &&
                                AIGenericConsiderations.IsAtResourceSite(thisEntity))
                            {
                                // The amount returned by the site's CollectResource is handed to
                                // SetResourceAmount.
                                characterResourceComponent.SetResourceAmount(characterResourceComponent.ResourceSiteEntity.Get<BuildingResourceComponent>(ComponentType.BuildingResourceComponent).CollectResource());
                            }
                        }
                        else
                        {
                            EntityUtils.HideVillagerToolsAndItems(thisEntity);
                            eventName = string.Empty;
                        }
                    }
                    break;
            }

            // These are sent on every switch, including LastState, so listeners receive type and
            // subtype even without a named state.
            Context.Me.EventManager.SendEvent(EventId.ResourceCollectionActionTypeSet, thisEntity, actionType);
            Context.Me.EventManager.SendEvent(EventId.ResourceCollectionActionSubTypeSet, thisEntity, actionSubType);

            // Initialize, RotateTowardsResource and LastState leave eventName null, so they send
            // no state change.
            if (!string.IsNullOrEmpty(eventName))
            {
                Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStateChanged, thisEntity, eventName);
            }
        }

        /// <summary>
        /// Maps the carried resource type to an action type: Food gives 10, and any other type, or
        /// no component, gives 0.
        /// </summary>
        private int GetActionType(Entity entity)
        {
            int value = 0;

            if (entity.Has<CharacterResourceComponent>(ComponentType.CharacterResourceComponent))
            {
                CharacterResourceComponent characterResourceComponent = entity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
                switch (characterResourceComponent.ResourceType)
                {
                    case ResourceType.Food: value = 10;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Wood yields 0 or 1 and Stone yields 1 or 2, each with roughly even odds; other types and
        /// entities without the component give 0.
        /// </summary>
        private int GetActionSubType(Entity entity)
        {
            int value = 0;

            if (entity.Has<CharacterResourceComponent>(ComponentType.CharacterResourceComponent))
            {
                CharacterResourceComponent characterResourceComponent = entity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
                switch (characterResourceComponent.ResourceType)
                {
                    case ResourceType.Wood:
                        value = Random.value > 0.5f ? 0 : 1;
                        break;

                    case ResourceType.Stone:
                        value = Random.value > 0.5f ? 1 : 2;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// States advance by adding one, so declaration order is playback order, and LastState must
        /// stay last.
        /// </summary>
        private enum ResourceCollectionState
        {
            Initialize,
            RotateTowardsResource,
            StartCollecting,
            PerformAction,
            FinishCollecting,
            CarryItem,

            LastState
        }
    }
}
