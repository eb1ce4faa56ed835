// Stand-in for NodeCanvas and FlowCanvas: the graph assets.
namespace NodeCanvas.BehaviourTrees
{
	public class BehaviourTree : UnityEngine.Object
	{
	}
}

namespace FlowCanvas
{
	public class FlowScript : UnityEngine.Object
	{
	}
}
