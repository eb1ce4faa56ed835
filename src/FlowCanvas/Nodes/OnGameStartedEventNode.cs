/*
 * Fires its output once for each GameStarted event delivered while the graph is running, with no
 * entity filtering. Subscription is tied to graph start and stop.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("On Game Started Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnGameStartedEventNode : EventNode
    {
        private FlowOutput enter;

        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Event");
        }
        
        public override void OnGraphStarted()
        {
            // This node reacts only to GameStarted events that are delivered after this
            // registration.
            Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.GameStarted, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            // Ignores any call to the handler that carries a different event id.
            if (eventId != EventId.GameStarted)
            {
                return;
            }

            OnEventReceived();
        }

        void OnEventReceived()
        {
            enter.Call(new Flow(1f));
        }
    }
}
