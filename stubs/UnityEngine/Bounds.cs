// Stand-in for Unity's Bounds (UnityEngine): an axis-aligned box with containment, overlap and ray tests.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds (Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		public bool Contains (Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects (Bounds bounds)
		{
			Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		internal static Bounds Oriented (Vector3 center, Quaternion rotation, Vector3 halfExtents)
		{
			Vector3 ax = rotation * new Vector3(halfExtents.x, 0f, 0f), ay = rotation * new Vector3(0f, halfExtents.y, 0f), az = rotation * new Vector3(0f, 0f, halfExtents.z);
			Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(center, e * 2f);
		}

		internal float SqrDistance (Vector3 point)
		{
			Vector3 lo = min, hi = max;
			float dx = Math.Max(0f, Math.Max(lo.x - point.x, point.x - hi.x));
			float dy = Math.Max(0f, Math.Max(lo.y - point.y, point.y - hi.y));
			float dz = Math.Max(0f, Math.Max(lo.z - point.z, point.z - hi.z));
			return dx * dx + dy * dy + dz * dz;
		}

		internal bool IntersectRay (Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			Vector3 lo = min, hi = max;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				double o = origin[i], d = direction[i];
				if (Math.Abs(d) < 1e-12)
				{
					if (o < lo[i] || o > hi[i])
						return false;
					continue;
				}
				double t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				if (t1 > t2)
				{
					double t = t1;
					t1 = t2;
					t2 = t;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = d > 0 ? -1f : 1f;
				}
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax || tmax < 0)
					return false;
			}
			if (axis < 0 || tmin < 0)
				return false;
			distance = (float)tmin;
			normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}
	}
}
