// Stand-in for the Unity engine (no rendering): cameras, their projection and screen rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Projection uses the transform's position and rotation (not its scale), the camera looking
	// along its local +z; screen pixels run from the bottom left of its pixelRect.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;           // vertical, degrees
		public bool orthographic;
		public float orthographicSize = 5f;       // half the view height
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);   // viewport, normalised to the screen

		// The camera tagged "MainCamera" that is enabled and active.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Components<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		// Half extents of the view at distance 1 (perspective) or of the view box (orthographic).
		Vector2 HalfView()
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		// Screen pixels -> -1..1 across the pixelRect.
		Vector2 ScreenToNdc(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector2((p.x - r.x) / r.width * 2f - 1f, (p.y - r.y) / r.height * 2f - 1f);
		}

		Vector3 NdcToScreen(float nx, float ny, float z)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, z);
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 n = ScreenToNdc(position);
			Vector2 h = HalfView();
			Quaternion rot = transform.rotation;
			Vector3 pos = transform.position;
			if (orthographic)
				return new Ray(pos + rot * new Vector3(n.x * h.x, n.y * h.y, nearClipPlane), rot * Vector3.forward);
			Vector3 dir = new Vector3(n.x * h.x, n.y * h.y, 1f);
			return new Ray(pos + rot * (dir * nearClipPlane), rot * dir);
		}

		// x, y in screen pixels; z the distance in front of the camera, in world units.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = HalfView();
			if (orthographic) return NdcToScreen(local.x / h.x, local.y / h.y, local.z);
			return NdcToScreen(local.x / (local.z * h.x), local.y / (local.z * h.y), local.z);
		}

		// position.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 n = ScreenToNdc(position);
			Vector2 h = HalfView();
			float z = position.z;
			Vector3 local = orthographic ? new Vector3(n.x * h.x, n.y * h.y, z) : new Vector3(n.x * h.x * z, n.y * h.y * z, z);
			return transform.position + transform.rotation * local;
		}

	}
}
