// Stand-in for the Unity engine (no rendering): Transform, parenting and the pose maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		protected Transform() { }

		// --- local pose ---

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		/// <summary>
		/// This stub has only a setter, unlike Unity, where localRotation can also be read.
		/// </summary>
		public Quaternion localRotation { set { m_localRotation = Quaternion.Norm(value); } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		// --- world pose ---

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : Quaternion.Norm(m_parent.rotation * m_localRotation); }
			set { m_localRotation = Quaternion.Norm(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value); }
		}

		/// <summary>
		/// This is read-only here, unlike Unity, where setting eulerAngles rotates the transform.
		/// </summary>
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		// Unity's lossyScale is also an approximation when rotated parents are scaled unevenly.
		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// --- hierarchy ---

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent)
				if (t == this)
				{
					Debug.LogError("Can't make " + name + " a child of its own descendant " + p.name);
					return;
				}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			GameObject go = m_gameObject;
			bool wasActive = go.IsLive && go.activeInHierarchy;
			bool toPrefab = p != null ? p.m_gameObject.m_prefab : go.m_prefab;

			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);

			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}

			// A child of an asset is part of the asset (and leaves the scene).
			if (toPrefab != go.m_prefab) Engine.SetPrefab(go, toPrefab);
			bool nowActive = go.IsLive && go.activeInHierarchy;
			if (nowActive != wasActive) Engine.HierarchyActiveChanged(go, nowActive);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index) { return m_children[index]; }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
