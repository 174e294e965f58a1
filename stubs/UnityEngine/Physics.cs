// Stand-in for Unity's Physics, RaycastHit, LayerMask and colliders (UnityEngine): queries against enabled colliders' world bounds on masked layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 hitPoint;
		internal Vector3 hitNormal;
		internal float hitDistance;
		internal Collider hitCollider;

		public Vector3 point { get { return hitPoint; } }
		public Vector3 normal { get { return hitNormal; } }
		public float distance { get { return hitDistance; } }
		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return (object)hitCollider == null ? null : hitCollider.transform; } }
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
		static int nextLayer;
		int mask;

		static LayerMask () { Clear(); }
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int (LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask (int intVal) { return new LayerMask { mask = intVal }; }

		public static int NameToLayer (string layerName)
		{
			// An unknown name gets the next free layer from 8 upward, not -1 as in Unity; -1 comes
			// only once layer 31 has been handed out.
			if (!layers.TryGetValue(layerName, out int layer))
			{
				if (nextLayer > 31)
					return -1;
				layer = nextLayer++;
				layers[layerName] = layer;
			}
			return layer;
		}

		public static int GetMask (params string[] layerNames)
		{
			int result = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0)
					result |= 1 << layer;
			}
			return result;
		}

		internal static void Clear ()
		{
			layers.Clear();
			layers["Default"] = 0;
			layers["UI"] = 5;
			nextLayer = 8;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public Bounds bounds { get { return WorldBounds(); } }
		internal virtual Bounds WorldBounds () { return new Bounds(transform.position, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void Added ()
		{
			Renderer r = GetComponent<Renderer>();
			if (r != null)
			{
				center = Vector3.zero;
				size = r.LocalSize();
			}
		}

		internal override Bounds WorldBounds ()
		{
			Vector3 s = transform.lossyScale;
			Vector3 half = Vector3.Scale(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)), size) * 0.5f;
			return Bounds.Oriented(transform.TransformPoint(center), transform.rotation, half);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds ()
		{
			Vector3 s = transform.lossyScale;
			// A sphere is treated as a cube with sides of twice the scaled radius, so casts and
			// overlaps can hit its corners, which Unity's sphere would not.
			float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
		}
	}

	public static class Physics
	{
		static List<Collider> Colliders (int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Component c in PlayerLoop.components)
				if (c is Collider col && !c.destroyed && col.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject.activeInHierarchy)
					found.Add(col);
			return found;
		}

		static bool Cast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude == 0f || maxDistance < 0f)
				return false;
			direction = direction.normalized;
			bool hit = false;
			foreach (Collider c in Colliders(layerMask))
			{
				// Each collider is tested as its world bounds grown by the cast radius, not by its
				// real shape as in Unity's physics.
				Bounds b = c.WorldBounds();
				b.extents = b.extents + Vector3.one * radius;
				if (!b.Contains(origin) && b.IntersectRay(origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance && (!hit || distance < hitInfo.hitDistance))
				{
					hit = true;
					hitInfo = new RaycastHit { hitPoint = origin + direction * distance - normal * radius, hitNormal = normal, hitDistance = distance, hitCollider = c };
				}
			}
			return hit;
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5)
		{
			return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -5)
		{
			return Cast(origin, 0f, direction, out RaycastHit hitInfo, maxDistance, layerMask);
		}

		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = -5)
		{
			return Cast(start, 0f, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static bool Linecast (Vector3 start, Vector3 end, int layerMask = -5)
		{
			return Cast(start, 0f, end - start, out RaycastHit hitInfo, (end - start).magnitude, layerMask);
		}

		public static bool SphereCast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5)
		{
			return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		public static Collider[] OverlapSphere (Vector3 position, float radius, int layerMask = -1)
		{
			List<Collider> found = Colliders(layerMask);
			found.RemoveAll(c => c.WorldBounds().SqrDistance(position) > radius * radius);
			return found.ToArray();
		}

		public static Collider[] OverlapBox (Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1)
		{
			Bounds box = Bounds.Oriented(center, orientation, halfExtents);
			List<Collider> found = Colliders(layerMask);
			found.RemoveAll(c => !c.WorldBounds().Intersects(box));
			return found.ToArray();
		}
	}
}
