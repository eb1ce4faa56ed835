/*
 * Routes incoming flow to one of three outputs by comparing the team of the graph's blackboard
 * entity with the local player's team and with TeamID.Enemy.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Get Self Entity Team Node")]
    [Category("Custom/Actions")]
    public class GetSelfEntityTeamNode : FlowControlNode
    {
        private FlowOutput fOutFriendly;
        private FlowOutput fOutEnemy; 
        private FlowOutput fOutOther; 
        private ValueInput<float> successPercent;

        public GetSelfEntityTeamNode()
        {}

		protected override void RegisterPorts()
        {
            AddFlowInput("In", Process);
            
            fOutFriendly = AddFlowOutput("Friendly");
            fOutEnemy = AddFlowOutput("Enemy");
            fOutOther = AddFlowOutput("Other");
        }
		
		void Process(Flow f)
        {
            Entity objEntity = graphBlackboard.GetEntity();

            // With no entity, none of the three outputs fires, so the flow ends at this node.
            if (objEntity == null)
            {
                return;
            }
            
            // The local-player check runs first, so if the local team id were TeamID.Enemy the
            // Friendly output would fire, never Enemy.
            if (objEntity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
            {
                fOutFriendly.Call(f);
            }
            else if (objEntity.TeamId == TeamID.Enemy)
            {
                fOutEnemy.Call(f);
            }
            else
            {
                fOutOther.Call(f);
            }
        }
    }
}
