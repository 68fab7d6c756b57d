// Stand-in for the Unity engine (no rendering): Unity 4's shortcut properties (renderer, collider, camera...).
using System;

namespace UnityEngine
{
	public partial class GameObject
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
	}

	public partial class Component
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
