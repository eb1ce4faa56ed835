/*
 * Grants the main player resources for a CMS cost id each time flow enters, passing the graph's
 * entity along with no team or attacker check, then continues through the Rewarded output.
 */
using System;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("Reward Resource Cost by this Entity")]
    [Category("Custom/Actions")]
    [Description("Rewards resources based on given CMS cost Id")]
    [FlowNode.ContextDefinedInputs(new Type[] { typeof(string) })]
    public class RewardResourcesByThisEntityNode : FlowControlNode
    {
        private ValueInput<string> rewardCost;   // id from cms
        private FlowOutput outFlow;

		protected override void RegisterPorts()
        {
            rewardCost = AddValueInput<string>("RewardCostId", "");
            outFlow = AddFlowOutput("Rewarded");
            AddFlowInput("In", GiveReward);
        }
        
        void GiveReward(Flow f)
        {
            // Only a non-empty id triggers the reward, while the Rewarded output fires either way.
            if (rewardCost != null && !string.IsNullOrEmpty(rewardCost.value))
            {
                Entity objEntity = graphBlackboard.GetEntity();
                Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager.RewardResources(
                    rewardCost.value, objEntity);
            }
            
            outFlow.Call(f);
        }
    }
}
