/*
 * Exposes a pull-only boolean that reports the HasResearched flag of the graph entity's
 * ResearchComponent.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Is Research Complete")]
    [Category("Custom/Queries")]
    public class IsResearchCompleteNode : FlowControlNode
    {
		protected override void RegisterPorts()
        {
            AddValueOutput<bool>("Is Research Complete", GetValue);
        }
		
		bool GetValue()
        {
            bool hasValue = false;
            Entity objEntity = graphBlackboard.GetEntity();

            // An invalid entity, or one without a ResearchComponent, reads as false instead of
            // failing.
            if (EntityUtils.IsValid(objEntity) && objEntity.Has<ResearchComponent>(ComponentType.ResearchComponent))
            {
                var rComp = objEntity.Get<ResearchComponent>(ComponentType.ResearchComponent);
                hasValue = rComp.HasResearched;
            }

            return hasValue;
        }
    }
}
