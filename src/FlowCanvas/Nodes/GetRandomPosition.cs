/*
 * Produces a random point around the blackboard's entity whenever it is requested, with distance
 * bounds taken from two float inputs, and flattens the point to the ground plane.
 */
namespace FlowCanvas.Nodes
{
    using UnityEngine;
    using ParadoxNotion.Design;

    [Name("Get Random Position")]
    [Category("Custom/Utility")]
    public class GetRandomPosition : FlowControlNode
    {
        ValueInput<Vector3> basePosition;
        ValueInput<float> minDistance;
        ValueInput<float> maxDistance;

        public GetRandomPosition()
        {
        }

        protected override void RegisterPorts()
        {
            basePosition = AddValueInput<Vector3>("Base");
            minDistance = AddValueInput<float>("Min Distance");
            maxDistance = AddValueInput<float>("Max Distance");

            AddValueOutput<Vector3>("Position", GetPosition);
        }

        private Vector3 GetPosition()
        {
            // The centre is the entity's own position from the graph blackboard, and the result is
            // recomputed on every read of Position.
            Entity thisEntity = graphBlackboard.GetEntity();
            float min = minDistance.value;
            float max = maxDistance.value;
            Vector3 randomPosition = Utils.GetRandomPosition(min, max, thisEntity.Position);
            // Zeroing y puts the point at height 0, whatever height the entity stands at.
            randomPosition.y = 0f;
            return randomPosition;
        }
    }
}
