/*
 * Exposes the GameplayManager's IsSavedGame flag as a boolean value output, read again from the
 * global context each time the port is pulled.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Is Saved Game")]
    [Category("Custom/Queries")]
    public class IsSavedGameNode : FlowControlNode
    {
		protected override void RegisterPorts()
        {
            AddValueOutput<bool>("Is Saved Game", GetValue);
        }
		
		bool GetValue()
        {
            return Context.Me.GameplayManager.IsSavedGame;
        }
    }
}
