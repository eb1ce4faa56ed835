// Stand-in for DOTween: tweens run on game time with their ease, OnComplete fires once, a Sequence plays
// its items in order, and Kill(true)/DOKill(true) complete at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		OutQuad,
		InOutQuad,
		InOutCubic,
		InOutSine,
		OutSine,
		OutElastic,
	}

	/// <summary>
	/// Only Yoyo is named here, and the field's default 0 plays as restart loops; DOTween names 0
	/// Restart and also has Incremental.
	/// </summary>
	public enum LoopType
	{
		Yoyo = 1,
	}

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delay;
		internal float elapsed;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenCallback onComplete;
		internal bool isComplete;
		internal bool killed;

		/// <summary>Advances by dt; returns the time left over once complete.</summary>
		internal abstract float Advance(float dt);

		/// <summary>Jumps to the end, running what is pending.</summary>
		internal abstract void CompleteNow();

		protected void FireComplete()
		{
			isComplete = true;
			var callback = onComplete;
			onComplete = null;
			callback?.Invoke();
		}
	}

	public sealed class Tweener : Tween
	{
		readonly Func<float> getter;
		readonly Action<float> setter;
		readonly float endValue;
		float startValue;
		bool started;

		internal Tweener(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
		}

		void Begin()
		{
			if (!started)
			{
				started = true;
				startValue = getter();
			}
		}

		internal override float Advance(float dt)
		{
			if (isComplete)
			{
				return dt;
			}
			if (delay > 0)
			{
				float used = Math.Min(delay, dt);
				delay -= used;
				dt -= used;
				if (delay > 0)
				{
					return 0;
				}
			}
			Begin();
			elapsed += dt;
			int loop = duration <= 0 ? 0 : (int)(elapsed / duration);
			if (loops >= 0 && (duration <= 0 || loop >= loops))
			{
				float left = duration <= 0 ? elapsed : elapsed - loops * duration;
				setter(loops > 0 && loopType == LoopType.Yoyo && loops % 2 == 0 ? startValue : endValue);
				FireComplete();
				return left;
			}
			float t = (elapsed - loop * duration) / duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				t = 1 - t;
			}
			setter(startValue + (endValue - startValue) * Easing.Evaluate(ease, t));
			return 0;
		}

		internal override void CompleteNow()
		{
			if (!isComplete)
			{
				Begin();
				setter(endValue);
				FireComplete();
			}
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<object> items = new List<object>();
		int index;

		internal void Add(object item) => items.Add(item);

		/// <summary>
		/// Delay, loops and ease set on a Sequence are ignored here, while DOTween applies all
		/// three to sequences.
		/// </summary>
		internal override float Advance(float dt)
		{
			while (index < items.Count)
			{
				switch (items[index])
				{
					case TweenCallback callback:
						index++;
						callback();
						break;
					case float interval:
						elapsed += dt;
						if (elapsed < interval)
						{
							return 0;
						}
						dt = elapsed - interval;
						elapsed = 0;
						index++;
						break;
					case Tween tween:
						dt = tween.Advance(dt);
						if (!tween.isComplete)
						{
							return 0;
						}
						index++;
						break;
				}
				if (killed)
				{
					return 0;
				}
			}
			if (!isComplete)
			{
				FireComplete();
			}
			return dt;
		}

		internal override void CompleteNow()
		{
			while (index < items.Count)
			{
				var item = items[index++];
				if (item is TweenCallback callback)
				{
					callback();
				}
				else if (item is Tween tween)
				{
					tween.CompleteNow();
				}
			}
			if (!isComplete)
			{
				FireComplete();
			}
		}
	}

	static class Easing
	{
		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InOutQuad:
					return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
				case Ease.InOutCubic:
					return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
				case Ease.InOutSine:
					return -((float)Math.Cos(Math.PI * t) - 1) / 2;
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2);
				case Ease.OutElastic:
					return t <= 0 ? 0 : t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
				default:
					return 1 - (1 - t) * (1 - t);
			}
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> running = new List<Tween>();

		static DOTween()
		{
			HostLoop.Ticked += Update;
		}

		internal static T Run<T>(T tween) where T : Tween
		{
			running.Add(tween);
			return tween;
		}

		internal static void Adopt(Tween tween) => running.Remove(tween);

		static void Update(float dt)
		{
			foreach (var tween in running.ToArray())
			{
				if (!tween.killed)
				{
					tween.Advance(dt);
				}
				if (tween.killed || tween.isComplete)
				{
					running.Remove(tween);
				}
			}
		}

		internal static int KillTarget(object target, bool complete)
		{
			int count = 0;
			foreach (var tween in running.ToArray())
			{
				if (ReferenceEquals(tween.target, target))
				{
					tween.Kill(complete);
					count++;
				}
			}
			return count;
		}

		public static Sequence Sequence() => Run(new Sequence());
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t.killed)
			{
				return;
			}
			if (complete)
			{
				t.CompleteNow();
			}
			t.killed = true;
			DOTween.Adopt(t);
		}

		/// <summary>
		/// Play returns the tween unchanged here, since every tween already runs from creation; in
		/// DOTween, Play also resumes a paused tween.
		/// </summary>
		public static T Play<T>(this T t) where T : Tween => t;
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTween.Adopt(t);
			s.Add(t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.Add(interval);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.Add(callback);
			return s;
		}
	}

	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);

		public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
			DOTween.Run(new Tweener(target, () => target.volume, v => target.volume = v, endValue, duration));

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
			DOTween.Run(new Tweener(target, () => target.alpha, v => target.alpha = v, endValue, duration));

		public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration) =>
			DOTween.Run(new Tweener(target, () => target.color.a,
				v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue, duration));

		public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
			DOTween.Run(new Tweener(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration));

		public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
			DOTween.Run(new Tweener(target, () => target.position.y,
				v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, duration));

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
			DOTween.Run(new Tweener(target, () => target.localPosition.y,
				v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration));

		public static Tweener DOScale(this Transform target, float endValue, float duration) =>
			target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		/// <summary>
		/// The start scale is read when the tween is created, while DOTween reads it when the tween
		/// starts, so a delay or an earlier tween on the same target can give a different start.
		/// </summary>
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = target.localScale;
			return DOTween.Run(new Tweener(target, () => 0f,
				v => target.localScale = start + (endValue - start) * v, 1f, duration));
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			// As with DOScale, the start rotation is taken at creation rather than when the tween
			// starts.
			Quaternion start = target.rotation;
			Quaternion end = Quaternion.Euler(endValue);
			return DOTween.Run(new Tweener(target, () => 0f,
				v => target.rotation = Quaternion.Slerp(start, end, v), 1f, duration));
		}
	}
}
