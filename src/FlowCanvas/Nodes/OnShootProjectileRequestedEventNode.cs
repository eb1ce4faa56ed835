/*
 * Fires its output when a ShootProjectileRequested event names this graph's blackboard entity, so
 * each graph reacts only to requests for its own entity. The observer lives from graph start to
 * graph stop.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("On Shoot Projectile Requested Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnShootProjectileRequestedEventNode : EventNode
    {
        private FlowOutput enter;
        
        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Shoot Projectile Requested");
        }
        
        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.ShootProjectileRequested, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.ShootProjectileRequested, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            // The entity is looked up on every event instead of being cached, so the check follows
            // the current blackboard value.
            var objEntity = graphBlackboard.GetEntity();

            if (eventId != EventId.ShootProjectileRequested)
            {
                return;
            }

            // The event entity must be non-null and the same entity as the blackboard's, otherwise
            // nothing fires.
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
