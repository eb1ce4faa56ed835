/*
 * Passes a float input straight through to a value output, giving the graph a single float source
 * that other nodes can read.
 */
namespace FlowCanvas.Nodes
{
    using UnityEngine;
    using ParadoxNotion.Design;

    [Name("Float Value")]
    [Category("Custom/Utility")]
    public class FloatValueNode : FlowControlNode
    {
        private ValueInput<float> floatValue;

        public FloatValueNode()
        {
        }

        protected override void RegisterPorts()
        {
            floatValue = AddValueInput<float>("Value");

            // The output is evaluated on demand, so each read of Output re-reads the current input
            // value.
            AddValueOutput<float>("Output", GetValue);
        }

        private float GetValue()
        {
            return floatValue.value;
        }
    }
}
