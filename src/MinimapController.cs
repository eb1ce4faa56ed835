using UnityEngine;

/// <summary>
/// The minimap of the build panel: pressing or dragging on it moves the camera to that part of
/// the map, given as a fraction of the map from its centre.
/// </summary>
public class MinimapController
{
	public void Setup(GameObject minimapImageGO)
	{
		if (minimapImageGO.GetComponent<MinimapPointer>() == null)
		{
			minimapImageGO.AddComponent<MinimapPointer>();
		}
	}

	/// <summary>
	/// Reads the pointer over the minimap image.
	/// </summary>
	private class MinimapPointer : MonoBehaviour
	{
		public void Update()
		{
			RectTransform rect = GetComponent<RectTransform>();
			if (rect == null || !Input.GetMouseButton(0))
			{
				return;
			}
			Vector2 size = rect.sizeDelta;
			Vector3 local = Input.mousePosition - rect.position;
			if (Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f)
			{
				Context.Me.EventManager.SendEvent(EventId.UIHUDMinimapDragged, new Vector3(local.x / size.x, 0f, local.y / size.y));
			}
		}
	}
}
