/*
 * Fires its output only when an EntityCaptured event names the same entity that this graph's
 * blackboard holds. The observer is registered when the graph starts and removed when it stops, so
 * captures outside that window are not seen.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("On Entity Captured Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnEntityCapturedEventNode : EventNode
    {
        private FlowOutput enter;
        /// <summary>
        /// Created once and passed to every firing, instead of building a new Flow for each call.
        /// </summary>
        private Flow flow = new Flow(1);
        
        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Entity Captured");
        }
        
        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.EntityCaptured, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.EntityCaptured, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            var objEntity = graphBlackboard.GetEntity();

            if (eventId != EventId.EntityCaptured)
            {
                return;
            }

            // A null event entity never matches, even when the blackboard entity is also null.
            if (args.Entity != null && args.Entity == objEntity)
            {
                OnEventReceived();
            }
        }

        void OnEventReceived()
        {
            enter.Call(flow);
        }
    }
}
