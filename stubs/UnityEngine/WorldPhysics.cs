// Stand-in for the Unity engine (no rendering): colliders, rigidbodies and raycasts against boxes and meshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// Ray in world space (unit direction): distance along it to the entry, and the world normal there.
		internal virtual bool Hit(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		// The ray in the collider's local space; a parameter t along it is the world distance.
		protected void ToLocal(Ray ray, out Vector3 origin, out Vector3 dir)
		{
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			origin = w2l.MultiplyPoint3x4(ray.origin);
			dir = w2l.MultiplyVector(ray.direction);
		}

		// A local normal to world space (inverse transpose), unit length.
		protected Vector3 NormalToWorld(Vector3 n)
		{
			return transform.worldToLocalMatrix.transpose.MultiplyVector(n).normalized;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Fits the mesh it is added to, as Unity does.
		internal override void EngineAdded()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null)
			{
				center = mf.sharedMesh.bounds.center;
				size = mf.sharedMesh.bounds.size;
			}
		}

		// Slab test in local space; a ray starting inside the box does not hit it.
		internal override bool Hit(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o, d;
			ToLocal(ray, out o, out d);
			float tmin, tmax, sign;
			int axis;
			if (!Bounds.Slab(o, d, center - size * 0.5f, center + size * 0.5f, out tmin, out tmax, out axis, out sign)) return false;
			if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			distance = tmin;
			normal = NormalToWorld(n);
			return true;
		}
	}

	// Single-sided triangles (the side the winding faces, as Unity's raycasts).
	public class MeshCollider : Collider
	{
		Vector3[] m_vertices = new Vector3[0];   // the shape, baked when the mesh is assigned
		int[] m_triangles = new int[0];
		Bounds m_bounds;

		public Mesh sharedMesh
		{
			set
			{
				m_vertices = value == null ? new Vector3[0] : value.rawVertices;
				m_triangles = value == null ? new int[0] : value.rawTriangles;
				m_bounds = Mesh.BoundsOf(m_vertices);
			}
		}

		// Takes the mesh of the object it is added to, as Unity does.
		internal override void EngineAdded()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null) sharedMesh = mf.sharedMesh;
		}

		internal override bool Hit(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (m_triangles.Length < 3) return false;
			Vector3 o, d;
			ToLocal(ray, out o, out d);
			Bounds b = m_bounds;
			b.Expand(1e-4f);
			float enter;
			if (!b.IntersectRay(new Ray(o, d), out enter)) return false;

			// A mirroring transform turns the winding round.
			Matrix4x4 l2w = transform.localToWorldMatrix;
			float det = Vector3.Dot(Vector3.Cross(l2w.MultiplyVector(Vector3.right), l2w.MultiplyVector(Vector3.up)), l2w.MultiplyVector(Vector3.forward));
			float facing = det < 0f ? -1f : 1f;

			float best = maxDistance;
			Vector3 bestN = Vector3.zero;
			bool any = false;
			for (int t = 0; t + 2 < m_triangles.Length; t += 3)
			{
				Vector3 a = m_vertices[m_triangles[t]], e1 = m_vertices[m_triangles[t + 1]] - a, e2 = m_vertices[m_triangles[t + 2]] - a;
				Vector3 n = Vector3.Cross(e1, e2);
				if (Vector3.Dot(n, d) * facing >= 0f) continue;
				// Moller-Trumbore
				Vector3 p = Vector3.Cross(d, e2);
				float det3 = Vector3.Dot(e1, p);
				if (Mathf.Abs(det3) < 1e-12f) continue;
				float inv = 1f / det3;
				Vector3 s = o - a;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(d, q) * inv;
				if (v < 0f || u + v > 1f) continue;
				float dist = Vector3.Dot(e2, q) * inv;
				if (dist < 0f || dist > best) continue;
				best = dist;
				bestN = n;
				any = true;
			}
			if (!any) return false;
			distance = best;
			normal = NormalToWorld(bestN);
			return true;
		}
	}

	// Stores its settings only; nothing is simulated.
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	// Nothing collides here, so none is ever made; the type is for the game's handlers.
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		internal Vector3 m_point, m_normal;
		internal float m_distance;

		public Collider collider { get { return m_collider; } }
		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		// The hit rigidbody's transform, else the collider's (as Unity).
		public Transform transform
		{
			get
			{
				if (m_collider == null) return null;
				Rigidbody rb = m_collider.GetComponentInParent<Rigidbody>();
				return rb != null ? rb.transform : m_collider.transform;
			}
		}
	}

	// Raycasts against the enabled colliders of active scene objects, triggers included.
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }

		// The nearest hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Collider c in Engine.Components<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy) continue;
				float d;
				Vector3 n;
				if (!c.Hit(ray, maxDistance, out d, out n) || (any && d >= hitInfo.m_distance)) continue;
				hitInfo.m_collider = c;
				hitInfo.m_distance = d;
				hitInfo.m_point = ray.GetPoint(d);
				hitInfo.m_normal = n;
				any = true;
			}
			return any;
		}
	}
}
