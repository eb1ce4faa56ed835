namespace FlowCanvas.Nodes
{
    using UnityEngine;
    using ParadoxNotion.Design;

    /// <summary>
    /// Sends the incoming flow to exactly one of If True or If False.
    /// </summary>
    [Name("Do if Bool True")]
    [Category("Custom/Actions")]
    public class DoIfBoolTrue : FlowControlNode
    {
        ValueInput<bool> condition;

        // end node event
        FlowOutput fTrueOut, fFalseOut;

        public DoIfBoolTrue()
        {
        }

        protected override void RegisterPorts()
        {
            AddFlowInput("In", Process); // nodes must be entered from somewhere. This is it
            condition = AddValueInput<bool>("Condition");

            // define the node outputs
            fTrueOut = AddFlowOutput("If True"); // just the output
            fFalseOut = AddFlowOutput("If False"); // just the output
        }

        void Process(Flow f)
        {
            // Condition is read at the moment the flow enters, not cached.
            if (condition.value)
            {
                // activate the "If True" port
                fTrueOut.Call(f);
            }
            else
            {
                // activate the "If False" port
                fFalseOut.Call(f);
            }
        }
    }
}
