// Stand-in for Unity's physics: colliders as world-space boxes, ray and sphere queries against them, and
// the ground plane y = 0 for rays that hit nothing else.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal,
		Collide,
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Clickable", "Ground" };

		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

		public static int GetMask(params string[] layerNames) =>
			layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | (1 << l));
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 center { get; }
		public Vector3 extents { get; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public Vector3 ClosestPoint(Vector3 p) => new Vector3(
			Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));

		public bool IntersectRay(Ray ray, out float distance)
		{
			float tMin = 0f, tMax = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			distance = tMin;
			return tMin <= tMax;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>The box in local space, scaled and moved with the transform.</summary>
		protected virtual Vector3 LocalCenter => Vector3.zero;
		protected virtual Vector3 LocalSize => Vector3.one;

		public Bounds bounds => new Bounds(transform.TransformPoint(LocalCenter), Vector3.Scale(transform.lossyScale, LocalSize));
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		protected override Vector3 LocalCenter => center;
		protected override Vector3 LocalSize => size;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		internal float radius { get; set; } = 0.5f;
		internal float height { get; set; } = 2f;
		protected override Vector3 LocalCenter => center;
		protected override Vector3 LocalSize => new Vector3(radius * 2, height, radius * 2);
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float height { get; set; } = 2f;
		internal float radius { get; set; } = 0.5f;
		public float stepOffset { get; set; }
		public float slopeLimit { get; set; }
		protected override Vector3 LocalCenter => center;
		protected override Vector3 LocalSize => new Vector3(radius * 2, height, radius * 2);
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// The flags are only stored, and no body is moved by gravity or forces.
		/// </summary>
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		/// <summary>Null where the ray hit the bare ground plane.</summary>
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (var root in HostLoop.roots.ToArray())
			{
				foreach (var c in root.AllComponents())
				{
					if (c is Collider col && col.enabled && !col.destroyed && col.gameObject.activeInHierarchy &&
						(layerMask & (1 << col.gameObject.layer)) != 0)
					{
						yield return col;
					}
				}
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			bool hit = false;
			foreach (var col in Colliders(layerMask))
			{
				// IntersectRay starts tMin at 0, so a box that contains the ray's origin is hit at
				// distance 0. Unity's Raycast does not report colliders that the ray starts
				// inside.
				if (col.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance && distance < hitInfo.distance)
				{
					hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = col };
					hit = true;
				}
			}
			if (!hit && Math.Abs(ray.direction.y) > 1e-6f)
			{
				float distance = -ray.origin.y / ray.direction.y;
				if (distance >= 0 && distance <= maxDistance)
				{
					hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance };
					hit = true;
				}
			}
			return hit;
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			int count = 0;
			foreach (var col in Colliders(layerMask))
			{
				if (count >= results.Length)
				{
					break;
				}
				if ((col.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
				{
					results[count++] = col;
				}
			}
			return count;
		}
	}

	/// <summary>Takes its parameters and triggers; no clip plays, so nothing comes of them.</summary>
	public class Animator : Behaviour
	{
		public void SetFloat(string name, float value) { }
		public void SetInteger(string name, int value) { }
		public void SetTrigger(string name) { }
		public void ResetTrigger(string name) { }
	}
}
