/*
 * Fires its output when an EntityPerformedAttack event names this graph's own blackboard entity.
 * Events for other entities are ignored. Subscription starts with the graph and ends with it.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("On Entity Performed Attack Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnEntityPerformedAttackEventNode : EventNode
    {
        private FlowOutput enter;
        
        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Entity Performed Attack");
        }
        
        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.EntityPerformedAttack, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.EntityPerformedAttack, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            // The blackboard entity is read again on every event, so if the graph's entity
            // changes, the new one is matched.
            var objEntity = graphBlackboard.GetEntity();

            if (eventId != EventId.EntityPerformedAttack)
            {
                return;
            }

            // A null event entity is rejected first, so it never counts as a match.
            if (args.Entity != null && args.Entity == objEntity)
            {
                OnEventReceived();
            }
        }

        void OnEventReceived()
        {
            enter.Call(new Flow(1f));
        }
    }
}
