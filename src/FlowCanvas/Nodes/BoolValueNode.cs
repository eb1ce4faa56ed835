/*
 * Exposes a boolean input as a value output, so a graph can hold a constant bool or relay a
 * connected one to other nodes.
 */
namespace FlowCanvas.Nodes
{
    using UnityEngine;
    using ParadoxNotion.Design;

    [Name("Bool Value")]
    [Category("Custom/Utility")]
    public class BoolValueNode : FlowControlNode
    {
        ValueInput<bool> value;

        public BoolValueNode()
        {
        }

        protected override void RegisterPorts()
        {
            value = AddValueInput<bool>("Value");

            // The output is pulled lazily: GetValue reads the input each time a connected port
            // asks for it.
            AddValueOutput<bool>("Output", GetValue);
        }

        private bool GetValue()
        {
            return value.value;
        }
    }
}
