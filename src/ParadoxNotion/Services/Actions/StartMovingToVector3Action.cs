/*
 * Sets the blackboard entity's destination to a fixed vector, the origin by default, and succeeds
 * at once without waiting for arrival.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    [Category("Custom/Actions")]
    public class StartMovingToVector3Action : ActionTask
    {
        public BBParameter<Vector3> finalPos = Vector3.zero;

        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();
            EntityUtils.SetDestination(thisEntity, this.finalPos.value);
            this.EndAction(true);
        }
    }
}
