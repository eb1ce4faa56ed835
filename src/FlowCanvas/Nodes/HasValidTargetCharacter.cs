/*
 * Exposes a pull-only boolean that is true when the graph's entity is valid, has a
 * TargetComponent, and that component holds a valid target which is itself a valid character
 * entity.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Has Valid Target Character")]
    [Category("Custom/Queries")]
    public class HasValidTargetCharacter : FlowControlNode
    {
		protected override void RegisterPorts()
        {
            AddValueOutput<bool>("Has Valid Target", GetValue);
        }
		
		bool GetValue()
        {
            bool hasValue = false;
            Entity objEntity = graphBlackboard.GetEntity();

            if (EntityUtils.IsValid(objEntity) && objEntity.Has<TargetComponent>(ComponentType.TargetComponent))
            {
                TargetComponent targetComp = objEntity.Get<TargetComponent>(ComponentType.TargetComponent);
                // All three checks must pass, so a target that its component reports as valid but
                // that is not a character still yields false.
                hasValue = targetComp.IsTargetValid() && EntityUtils.IsValid(targetComp.Target)
                    && EntityUtils.IsCharacter(targetComp.Target);
            }

            return hasValue;
        }
    }
}
