// Stand-in for Unity's Camera: perspective or orthographic projection between world, viewport and screen.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 origin { get; }
		public Vector3 direction { get; }

		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// A new camera here starts orthographic, while a new Unity camera starts in perspective
		/// mode.
		/// </summary>
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 10f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		/// <summary>The first enabled, active camera of the scene, as Unity's camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (var root in HostLoop.roots.ToArray())
				{
					foreach (var c in root.AllComponents())
					{
						if (c is Camera cam && cam.enabled && cam.gameObject.activeInHierarchy)
						{
							return cam;
						}
					}
				}
				return null;
			}
		}

		float Aspect => (float)pixelWidth / pixelHeight;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : local.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Math.Abs(halfHeight) < 1e-6f)
			{
				halfHeight = 1e-6f;
			}
			return new Vector3(0.5f + local.x / (2f * halfHeight * Aspect), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) =>
			new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

		public Ray ViewportPointToRay(Vector3 v)
		{
			float x = (v.x - 0.5f) * 2f, y = (v.y - 0.5f) * 2f;
			Quaternion rot = transform.rotation;
			if (orthographic)
			{
				Vector3 origin = transform.position + rot * new Vector3(x * orthographicSize * Aspect, y * orthographicSize, 0f);
				return new Ray(origin, rot * Vector3.forward);
			}
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			// The perspective ray starts at the camera's position, while Unity's rays start on the
			// near clip plane. nearClipPlane and farClipPlane are never read.
			return new Ray(transform.position, rot * new Vector3(x * tan * Aspect, y * tan, 1f));
		}
	}
}
