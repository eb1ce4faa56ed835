/*
 * Renders the UI as text and finds widgets by name. Show walks each host root depth first and
 * skips inactive objects together with their children. Each Button, Toggle or Text becomes one
 * line. The children of a described object are indented two more spaces, while undescribed objects
 * add no indent. FindActive returns the first component of the type under the roots whose object
 * has that name and is active in the hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The text for a screen: every active Text, Button and Toggle, indented as the hierarchy.
	/// </summary>
	public static class ScreenText
	{
		public static string Show()
		{
			var text = new StringBuilder();
			foreach (var root in HostLoop.Roots)
			{
				Show(root, 0, text);
			}
			return text.ToString();
		}

		static void Show(GameObject go, int depth, StringBuilder text)
		{
			// activeSelf alone decides here: an inactive object hides its whole subtree.
			if (!go.activeSelf)
			{
				return;
			}
			string line = Describe(go);
			if (line != null)
			{
				text.Append(' ', depth * 2).AppendLine(line);
				depth++;
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				Show(go.transform.GetChild(i).gameObject, depth, text);
			}
		}

		static string Describe(GameObject go)
		{
			// Button is checked first, so an object with a button and a text shows as a button.
			// Example lines: "[Play] (disabled)" or "<Sound> on".
			var button = go.GetComponent<Button>();
			if (button != null)
			{
				return "[" + go.name + "]" + (button.interactable ? "" : " (disabled)");
			}
			var toggle = go.GetComponent<Toggle>();
			if (toggle != null)
			{
				return "<" + go.name + "> " + (toggle.isOn ? "on" : "off");
			}
			var label = go.GetComponent<Text>();
			if (label != null)
			{
				return go.name + ": " + label.text;
			}
			return null;
		}

		/// <summary>The active widget of that name, as the EventSystem would reach it.</summary>
		public static T FindActive<T>(string name) where T : Component
		{
			return All(HostLoop.Roots).OfType<T>().FirstOrDefault(c => c.gameObject.name == name && c.gameObject.activeInHierarchy);
		}

		static IEnumerable<Component> All(IEnumerable<GameObject> roots)
		{
			foreach (var root in roots)
			{
				foreach (var c in root.GetComponentsInChildren<Component>())
				{
					yield return c;
				}
			}
		}
	}
}
