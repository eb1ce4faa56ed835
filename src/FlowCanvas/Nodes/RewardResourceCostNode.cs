/*
 * Grants the main player resources for a CMS cost id, but only when the last attacker recorded in
 * the graph entity's HealthComponent is on the local player's team or on TeamID.FriendlyNeutral.
 * The graph entity itself is passed along with the cost id to RewardResources. The Rewarded output
 * fires after the checks whether or not anything was granted.
 */
using System;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("Reward Resource Cost")]
    [Category("Custom/Actions")]
    [Description("Rewards resources based on given CMS cost Id")]
    [FlowNode.ContextDefinedInputs(new Type[] { typeof(string) })]
    public class RewardResourceCostNode : FlowControlNode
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
            // With an empty or missing id the reward is skipped entirely, but flow still reaches
            // Rewarded.
            if (rewardCost != null && !string.IsNullOrEmpty(rewardCost.value))
            {
                Entity lastAttacker = null;
                Entity objEntity = graphBlackboard.GetEntity();

                // An entity without a HealthComponent has no recorded attacker, so it grants
                // nothing.
                if (objEntity.Has<HealthComponent>(ComponentType.HealthComponent))
                {
                    lastAttacker = objEntity.Get<HealthComponent>(ComponentType.HealthComponent).LastAttacker;
                    
                    if (EntityUtils.IsValid(lastAttacker))
                    {
                        // An attacker on any other team, such as TeamID.Enemy, leaves the player's
                        // resources unchanged.
                        if (lastAttacker.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId ||
                            lastAttacker.TeamId == TeamID.FriendlyNeutral)
                        {
                            Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager.RewardResources(
                                rewardCost.value, objEntity);
                        }
                    }
                }
            }
            
            outFlow.Call(f);
        }
    }
}
