/*
 * Copies the node's inputs onto the graph entity's ResearchComponent: a research type parsed from
 * a string, the duration, title, description, cost id and buff value. The Is Research Complete
 * query reads the HasResearched flag from the same component. After the write, or when it is
 * skipped, flow continues through Out.
 */
using System;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Set Research Properties")]
    [Category("Custom/Actions")]
    public class SetResearchProperties : FlowControlNode
    {
        private FlowOutput fOut;
        private ValueInput<string> researchTypeStr;
        private ValueInput<string> researchTitle;
        private ValueInput<string> researchDescription;
        private ValueInput<string> researchCostId;
        private ValueInput<float> buffValue;
        private ValueInput<float> duration;

		protected override void RegisterPorts()
        {
            AddFlowInput("In", Process);

            researchTypeStr = AddValueInput<string>("Research Type");
            researchTitle = AddValueInput<string>("Research Title");
            researchDescription = AddValueInput<string>("Research Description");
            researchCostId = AddValueInput<string>("Research Cost Id");
            buffValue = AddValueInput<float>("Buff Value");
            duration = AddValueInput<float>("Research Duration Secs");

            fOut = AddFlowOutput("Out");
        }
		
		void Process(Flow f)
        {
            // Only a null type string skips the write. An empty or unknown name reaches
            // Enum.Parse, which throws ArgumentException, so Out is not reached.
            if (researchTypeStr != null && researchTypeStr.value != null)
            {
                Entity objEntity = graphBlackboard.GetEntity();

                if (objEntity != null && objEntity.Has<ResearchComponent>(ComponentType.ResearchComponent))
                {
                    // The string must match a ResearchType member name exactly, because this
                    // overload of Enum.Parse is case-sensitive.
                    var type = (ResearchType)Enum.Parse(typeof(ResearchType), researchTypeStr.value);
                    var rComp = objEntity.Get<ResearchComponent>(ComponentType.ResearchComponent); 
                    rComp.ResearchType = type;
                    // The Research Duration Secs input is stored as ResearchTime.
                    rComp.ResearchTime = duration.value;
                    rComp.Title = researchTitle.value;
                    rComp.Description = researchDescription.value;
                    rComp.ResearchCostId = researchCostId.value;
                    rComp.BuffValue = buffValue.value;
                }
            }

            fOut.Call(f);
        }
    }
}
