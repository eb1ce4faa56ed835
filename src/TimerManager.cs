//----------------------------------------------------------------------------------------------------

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------------------------------------------------

public class TimerManager : ManagerBase
{
	//----------------------------------------------------------------------------------------------------
	#region Variables

	private Stack<TimerObject> timerObjectPool;
	private List<TimerObject> timerObjects;

	#endregion	// Variables
	//----------------------------------------------------------------------------------------------------
	#region ManagerBase Implementation

	public override void Initialize()
	{
		base.Initialize();

		if (timerObjectPool == null)
		{
			timerObjectPool = new Stack<TimerObject>();
		}

		if (timerObjects == null)
		{
			timerObjects = new List<TimerObject>();
		}
	}

	/// <summary>
	/// Initialize must run first, since timerObjects is created there. The callback receives the
	/// cookie once the duration has passed.
	/// </summary>
	public void RegisterTimer(float duration, System.Action<object> callback, object cookie)
	{
		TimerObject timerObject = GetTimerObject();
		timerObject.Initialize(duration, cookie, callback);
		timerObjects.Add(timerObject);
	}

	private TimerObject GetTimerObject()
	{
		TimerObject timerObject = null;
		if (timerObjectPool != null && timerObjectPool.Count > 0)
		{
			timerObject = timerObjectPool.Pop();
		}

		if (timerObject == null)
		{
			timerObject = new TimerObject();
		}

		return timerObject;
	}

	private void ReturnTimerObject(TimerObject timerObject)
	{
		// The check keeps one object from being pushed twice, at the cost of a linear scan of the
		// pool.
		if (!timerObjectPool.Contains(timerObject))
		{
			timerObjectPool.Push(timerObject);
		}
	}

	public override void DoUpdate(float dt)
	{
		for(int i = 0; i < timerObjects.Count; i++)
		{
			TimerObject timerObject = timerObjects[i];
			if (timerObject != null)
			{
				timerObject.Update(dt);
			}
		}

		// Timers that finish during this update fire in the same frame.
		FinishTimersAndReturnToPool(false);
	}

	private void FinishTimersAndReturnToPool(bool force)
	{
		// The loop runs backwards so RemoveAt does not skip the next timer. A callback that
		// registers a new timer appends it at the end, which leaves the indices still to visit
		// unchanged.
		for (int i = timerObjects.Count - 1; i >= 0; i--)
		{
			TimerObject timerObject = timerObjects[i];
			if (timerObject != null)
			{
				if (timerObject.IsTimerDone || force)
				{
					// The callback runs before the object goes back to the pool, so the pool
					// cannot hand it out again while it is still in use.
					timerObject.CallCallback();
					timerObjects.RemoveAt(i);
					ReturnTimerObject(timerObject);
				}
			}
		}
	}

	public override void Destroy()
	{
		// Forcing makes every pending timer fire its callback now, whatever time it has left.
		FinishTimersAndReturnToPool(true);
		base.Destroy();
	}

	public override void RegisterEvents()
	{
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			default:
			{
				break;
			}
		}
	}

	#endregion	// ManagerBase Implementation
	//----------------------------------------------------------------------------------------------------

}
