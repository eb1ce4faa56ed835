// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the widgets
// hold their state and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (var l in listeners.ToArray())
			{
				l();
			}
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (var l in listeners.ToArray())
			{
				l(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = value;
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;

		/// <summary>
		/// Sets the colour's alpha at once and ignores duration and ignoreTimeScale; Unity's call
		/// fades the rendered alpha over the duration and leaves the color property unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			var c = color;
			color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class ToggleGroup : UIBehaviour
	{
		/// <summary>The toggles below the group that belong to it.</summary>
		internal IEnumerable<Toggle> Toggles => System.Linq.Enumerable.Where(gameObject.GetComponentsInChildren<Toggle>(), t => t.group == this);

		public IEnumerable<Toggle> ActiveToggles() => System.Linq.Enumerable.Where(Toggles, t => t.isOn);
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool isOnValue;
		ToggleGroup groupValue;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public ToggleGroup group
		{
			get => groupValue;
			set => groupValue = value;
		}

		/// <summary>Turning one toggle of a group on turns the others off; a group's toggle stays on.</summary>
		public bool isOn
		{
			get => isOnValue;
			set
			{
				if (isOnValue == value)
				{
					return;
				}
				if (!value && groupValue != null)
				{
					return;
				}
				isOnValue = value;
				if (value && groupValue != null)
				{
					foreach (var other in System.Linq.Enumerable.ToArray(groupValue.Toggles))
					{
						if (other != this && other.isOnValue)
						{
							other.isOnValue = false;
							other.onValueChanged.Invoke(false);
						}
					}
				}
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
	}
}
