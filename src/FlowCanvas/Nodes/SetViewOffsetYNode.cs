/*
 * Tweens the local Y position of the object named Asset, found from the entity's GameObject, to
 * the given value over the given seconds with DOTween. Flow continues to Out immediately, without
 * waiting for the tween to finish.
 */
using DG.Tweening;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Set View Offset Y")]
    [Category("Custom/Actions")]
    public class SetViewOffsetYNode : FlowControlNode
    {
        private FlowOutput fOut;
        private ValueInput<Entity> entity;
        private ValueInput<float> offsetY;
        private ValueInput<float> duration;

		protected override void RegisterPorts()
        {
            AddFlowInput("In", Process);

            entity = AddValueInput<Entity>("Entity");
            offsetY = AddValueInput<float>("Offset Y");
            duration = AddValueInput<float>("Duration Secs");

            fOut = AddFlowOutput("Out");
        }
		
		void Process(Flow f)
        {
            if (entity != null && entity.value != null)
            {
                // The object is looked up by name on every call, and if none is found nothing
                // animates.
                GameObject locatorView = entity.value.GO.FindGameObject("Asset");

                if (locatorView != null)
                {
                    // DOLocalMoveY takes an end value, not a delta: Offset Y 2 over 0.5 seconds
                    // ends at local y 2 whatever the starting y.
                    locatorView.transform.DOLocalMoveY(offsetY.value, duration.value);
                }
            }
            
            fOut.Call(f);
        }
    }
}
