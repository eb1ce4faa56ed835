/*
 * Drives a NavMeshAgent to random points. OnExecute picks a first destination, and OnUpdate waits
 * until the agent is close enough, then either picks another point or ends. DoWander only moves
 * non-player entities in wander stance, and OnStop clears the path when the action is paused or
 * stopped.
 */
namespace NodeCanvas.Tasks.Actions
{
    using UnityEngine;
    using UnityEngine.AI;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Makes the agent wander randomly within the navigation map
    /// </summary>
    [Category("Movement/Pathfinding")]
    [Description("Makes the agent wander randomly within the navigation map")]
    public class WanderAction : ActionTask<NavMeshAgent>
    {
        public bool wanderAroundCenter;
        /// <summary>
        /// Extra slack added to the agent's stopping distance when deciding whether it has arrived.
        /// </summary>
        public BBParameter<float> keepDistance = 0.1f;
        public BBParameter<float> minWanderDistance = 5f;
        public BBParameter<float> maxWanderDistance = 20f;
        /// <summary>
        /// Chance from 0 to 1 that an arrival ends the action instead of starting another wander.
        /// </summary>
        public BBParameter<float> percentWanderCancelChance = 0f;

        public bool repeat = true;

        protected override void OnExecute()
        {
            DoWander();
        }

        protected override void OnUpdate()
        {
            if (!this.agent.enabled)
            {
                return;
            }

            Entity thisEntity = this.blackboard.GetEntity();

            // Arrival check: with stoppingDistance 0.5 and keepDistance 0.1, a remaining distance
            // of 0.6 or less counts as arrived, and pathPending excludes paths that are still
            // being computed.
            if (!agent.pathPending && agent.isOnNavMesh && agent.remainingDistance <= (agent.stoppingDistance + keepDistance.value))
            {
                // Wandering again needs repeat on, a random roll above the cancel chance, and the
                // entity not standing its ground; otherwise the action ends.
                if (repeat && UnityEngine.Random.value > percentWanderCancelChance.value && !EntityUtils.IsStanceStandGround(thisEntity))
                {
                    DoWander();
                    return;
                }

                EndAction();
            }
        }

        private void DoWander()
        {
            if (!this.agent.enabled)
            {
                return;
            }

            Entity thisEntity = this.blackboard.GetEntity();

            if (!EntityUtils.IsStanceWander(thisEntity))
            {
                return;
            }

            if (EntityUtils.IsPlayer(thisEntity))
            {
                return;
            }

            float minWanderDistance = this.minWanderDistance.value;
            float maxWanderDistance = this.maxWanderDistance.value;

            // Clamping keeps the bounds in order: min 5 and max 20 stay 5 and 20, while min 30 and
            // max 20 become 20 and 20.
            minWanderDistance = Mathf.Clamp(minWanderDistance, 0.01f, maxWanderDistance);
            maxWanderDistance = Mathf.Clamp(maxWanderDistance, minWanderDistance, maxWanderDistance);

            Vector3 wanderPoint = agent.transform.position;
            if (wanderAroundCenter)
            {
                // This point is an offset of up to maxWanderDistance from the world origin, not
                // from the agent.
                wanderPoint = UnityEngine.Random.insideUnitSphere * maxWanderDistance;
            }
            else
            {
                // The distance is drawn between min and max, so a min equal to max still ends.
                while ((wanderPoint - agent.transform.position).sqrMagnitude < minWanderDistance * minWanderDistance)
                {
                    // Starting from the agent's own position forces at least one pass, and any
                    // pick closer than the minimum distance is redrawn.
                    wanderPoint = Random.insideUnitSphere.normalized * Random.Range(minWanderDistance, maxWanderDistance) + agent.transform.position;
                }
            }

            if (thisEntity != null)
            {
                EntityUtils.SetDestination(thisEntity, wanderPoint);
            }
        }

        protected override void OnPause() { OnStop(); }

        protected override void OnStop()
        {
            // ResetPath is only called on an active agent that is placed on a NavMesh.
            if (agent.gameObject.activeSelf && agent.isOnNavMesh)
            {
                agent.ResetPath();
            }
        }
    }
}
