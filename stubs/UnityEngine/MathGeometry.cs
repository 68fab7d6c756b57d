// Stand-in for the Unity engine (no rendering): Rect, Bounds, Ray, Plane and LayerMask.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		/// <summary>
		/// This is read-only here, unlike Unity, where yMin can also be set.
		/// </summary>
		public float yMin { get { return Mathf.Min(m_y, m_y + m_h); } }

		public override bool Equals(object o)
		{
			if (!(o is Rect)) return false;
			Rect b = (Rect)o;
			return m_x == b.m_x && m_y == b.m_y && m_w == b.m_w && m_h == b.m_h;
		}
		public override int GetHashCode() { return m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h); }
	}

	public struct Bounds
	{
		Vector3 m_center, m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		/// <summary>
		/// center and size are read-only in this stub, unlike Unity's Bounds, where both can be
		/// set.
		/// </summary>
		public Vector3 center { get { return m_center; } }
		public Vector3 size { get { return m_extents * 2f; } }
		public Vector3 min { get { return m_center - m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }

		public void SetMinMax(Vector3 mn, Vector3 mx)
		{
			m_extents = (mx - mn) * 0.5f;
			m_center = mn + m_extents;
		}

		public void Expand(float amount) { m_extents += new Vector3(amount, amount, amount) * 0.5f; }

		// Distance along the ray to the entry point (0 when the origin is inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin, tmax, sign;
			int axis;
			distance = 0f;
			if (!Slab(ray.origin, ray.direction, min, max, out tmin, out tmax, out axis, out sign) || tmax < 0f) return false;
			distance = tmin > 0f ? tmin : 0f;
			return true;
		}

		// Slab test of the line o + t d against the box [mn, mx]: the entry and exit t, the axis
		// entered through (-1: none) and the sign of that face's normal; false when it misses.
		internal static bool Slab(Vector3 o, Vector3 d, Vector3 mn, Vector3 mx, out float tmin, out float tmax, out int axis, out float sign)
		{
			tmin = float.NegativeInfinity;
			tmax = float.PositiveInfinity;
			axis = -1;
			sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < mn[i] || o[i] > mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2)
				{
					float t = t1; t1 = t2; t2 = t;
					s = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			return true;
		}
	}

	public struct Ray
	{
		Vector3 m_origin, m_direction;

		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

		public Vector3 origin { get { return m_origin; } }
		public Vector3 direction { get { return m_direction; } }
		public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
		public override string ToString() { return "Origin: " + m_origin + ", Dir: " + m_direction; }
	}

	public struct Plane
	{
		Vector3 m_normal;
		float m_distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_normal = inNormal.normalized;
			m_distance = -Vector3.Dot(m_normal, inPoint);
		}

		// True when the ray meets the plane in front of its origin; enter is the distance along it.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_normal);
			float ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
			if (Mathf.Abs(vdot) < 1e-6f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	/// <summary>
	/// This is a static class here, unlike Unity, where LayerMask is a struct holding a mask value
	/// and these are its static methods.
	/// </summary>
	public static class LayerMask
	{
		public static int NameToLayer(string name)
		{
			for (int i = 0; i < Engine.layerNames.Length; i++)
				if (Engine.layerNames[i] == name && !string.IsNullOrEmpty(name)) return i;
			return -1;
		}

		public static int GetMask(params string[] names)
		{
			int m = 0;
			foreach (string n in names)
			{
				int l = NameToLayer(n);
				if (l != -1) m |= 1 << l;
			}
			return m;
		}
	}
}
