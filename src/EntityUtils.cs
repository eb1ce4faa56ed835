using UnityEngine;

/// <summary>
/// Entity predicates and commands.
/// </summary>
public static class EntityUtils
{
	public static bool IsEntityOnScreen(Entity entity)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return false;
		}

		Vector3 viewportPos = camera.WorldToViewportPoint(entity.Position);
		return viewportPos.z > 0 && viewportPos.x >= 0 && viewportPos.x <= 1 && viewportPos.y >= 0 && viewportPos.y <= 1;
	}
}
