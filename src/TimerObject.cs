using System;

/// <summary>
/// One pooled timer of TimerManager: done once its duration has passed.
/// </summary>
public class TimerObject
{
	private float duration;
	private float elapsed;
	private object cookie;
	private Action<object> callback;

	public bool IsTimerDone
	{
		get { return elapsed >= duration; }
	}

	public void Initialize(float duration, object cookie, Action<object> callback)
	{
		this.duration = duration;
		this.cookie = cookie;
		this.callback = callback;
		elapsed = 0;
	}

	public void Update(float dt)
	{
		elapsed += dt;
	}

	/// <summary>
	/// Calls the callback once with the cookie, then lets both go.
	/// </summary>
	public void CallCallback()
	{
		Action<object> action = callback;
		object value = cookie;
		callback = null;
		cookie = null;
		if (action != null)
		{
			action(value);
		}
	}
}
