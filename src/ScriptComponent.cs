/*
 * Keeps the entity's flow script switched off during Initialize and switches it on at the first
 * DoUpdate after that, so the script starts one update after the component is set up.
 */
using FlowCanvas;
using UnityEngine;

public class ScriptComponent : EntityComponentBase
{
	public FlowScriptController FlowScriptController
	{
		get;
		set;
	}
	public override void Initialize()
	{
		if (null != this.FlowScriptController)
		{
			this.FlowScriptController.enabled = false;
		}
	}
	public override void DoUpdate(float dt)
	{
		if (null != this.FlowScriptController && !this.FlowScriptController.enabled)
		{
			this.FlowScriptController.enabled = true;
		}
	}
}
