/*
 * Fires a flow output whenever any entity dies, no matter which entity owns this graph, and
 * exposes the dead entity as a value output. It subscribes to EntityDied when the graph starts and
 * unsubscribes when the graph stops. The handler stores the event's entity before calling the
 * output, so nodes that pull Entity during that flow see the entity that just died.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("On Any Entity Died Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnAnyEntityDiedEventNode : EventNode
    {
        private FlowOutput enter;
        /// <summary>
        /// Keeps the most recent dead entity after the flow finishes, until the next death
        /// overwrites it.
        /// </summary>
        private Entity entity;

        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Entity Died");
            AddValueOutput<Entity>("Entity", GetEntity);
        }
        
        private Entity GetEntity()
        {
            return entity;
        }
        
        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.EntityDied, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            if (eventId != EventId.EntityDied)
            {
                return;
            }

            entity = args.Entity;
            OnEventReceived();
        }

        void OnEventReceived()
        {
            enter.Call(new Flow(1f));
        }
    }
}
