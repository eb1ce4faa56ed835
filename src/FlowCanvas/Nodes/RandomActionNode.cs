namespace FlowCanvas.Nodes
{
    using UnityEngine;
    using ParadoxNotion.Design;

    [Name("Random Action")]
    [Category("Custom/Actions")]
    public class RandomActionNode : FlowControlNode
    {
        /// <summary>
        /// A chance from 0 to 1, not a percentage. Random.value lies in [0, 1], so 0.25 takes
        /// Success about a quarter of the time.
        /// </summary>
        ValueInput<float> successPercent;

        // end node event
        FlowOutput fOut, fOutOther;

        public RandomActionNode()
        {
        }

        protected override void RegisterPorts()
        {
            AddFlowInput("In", Process); // nodes must be entered from somewhere. This is it
            successPercent = AddValueInput<float>("Success Percent");            

            // define the node outputs
            fOut = AddFlowOutput("Success"); // just the output
            fOutOther = AddFlowOutput("Failure"); // just the output
        }

        void Process(Flow f)
        {
            // Values of 0 or below always fail. Values above 1 always succeed.
            if (Random.value < successPercent.value)
            {
                // activate the "Success" port
                fOut.Call(f);
            }
            else
            {
                // activate the "Failure" port
                fOutOther.Call(f);
            }
        }
    }
}
