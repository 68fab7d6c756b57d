// Stand-in for the Unity engine (nothing drawn): uGUI canvas parts, UnityEngine.UI graphics and the EventSystem (no UI raycasting).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition = Vector2.zero;
		public Vector2 sizeDelta = new Vector2(100f, 100f);
	}

	public class Canvas : Behaviour { }

	public class CanvasRenderer : Component { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	[RequireComponent(typeof(CanvasRenderer))]
	public class Image : Graphic { }

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
	}
}

namespace UnityEngine.EventSystems
{
	// EventSystem.current is the last one enabled.
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;

		void OnEnable() { current = this; }

		void OnDisable()
		{
			if (current == this) current = null;
		}

		// No UI is drawn, so nothing is ever under a pointer.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}

	public class PointerEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}
