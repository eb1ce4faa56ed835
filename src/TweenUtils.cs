using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Small UI animations.
/// </summary>
public static class TweenUtils
{
	private const float FADE_DURATION = 0.3f;

	/// <summary>
	/// Fades the object in or out through its CanvasGroup; it is shown before fading in and hidden
	/// after fading out. A fade still running is completed first.
	/// </summary>
	public static void AnimateFadeInOut(bool show, ref Sequence sequence, GameObject go, Action<bool> setActive)
	{
		if (sequence != null)
		{
			sequence.Kill(true);
		}

		CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();
		sequence = DOTween.Sequence();
		if (show)
		{
			sequence.AppendCallback(() => setActive(true));
		}
		if (canvasGroup != null)
		{
			canvasGroup.alpha = show ? 0f : 1f;
			sequence.Append(canvasGroup.DOFade(show ? 1f : 0f, FADE_DURATION));
		}
		if (!show)
		{
			sequence.AppendCallback(() => setActive(false));
		}
		sequence.Play();
	}
}
