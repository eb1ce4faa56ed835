/*
 * Halts the blackboard entity's movement through EntityUtils and ends with success in the same
 * call.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    /// <summary>
    /// Make the target stop its MoveComponent
    /// </summary>
    [Category("Custom/Actions")]
    public class StopMovingAction : ActionTask
    {
        protected override void OnExecute()
        {
            Entity thisEntity = this.blackboard.GetEntity();
            EntityUtils.StopMoving(thisEntity);
            this.EndAction(true);
        }
    }
}
