// Stand-in for the Unity engine (no rendering): GameObject (components, activation, tags, layers, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_prefab;         // an asset (Engine.MakePrefab): never awakes, never found
		internal bool m_deferred;       // made during a scene build: activation waits for the build's end
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, typeof(Transform)) { }

		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			m_transform = (Transform)Activator.CreateInstance(transformType, true);
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.Register(this);
		}

		public Transform transform { get { return m_transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		// In the scene, awoken-able: not an asset, not waiting for a scene build, not destroyed.
		internal bool IsLive { get { return !m_prefab && !m_deferred && !m_destroyed; } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.HierarchyActiveChanged(this, now);
		}

		public string tag
		{
			get { return m_tag; }
			// Null or empty becomes Untagged and any other string is stored as given; Unity raises
			// an error for a tag that is not defined in its tag list.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		/// <summary>
		/// An undefined tag simply compares false here; Unity also logs an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		public int layer
		{
			get { return m_layer; }
			// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for
			// other values.
			set { m_layer = value; }
		}

		// --- components ---

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
				return Engine.ReplaceTransform(this, componentType);
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
				return null;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			if (c is MonoBehaviour) Serialization.ApplyDefaults(c, c.GetType(), 0);
			m_components.Add(c);
			c.EngineAdded();
			if (IsLive && activeInHierarchy) Engine.ActivateComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (c is T && !c.m_destroyed) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> res = new List<T>();
			foreach (Component c in m_components)
				if (c is T && !c.m_destroyed) res.Add((T)(object)c);
			return res.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T c = GetComponent<T>();
			if (c != null) return c;
			foreach (Transform child in m_transform.m_children)
			{
				c = child.m_gameObject.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> res = new List<T>();
			CollectInChildren(this, includeInactive, res);
			return res.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> res)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			res.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.m_transform.m_children)
				CollectInChildren(child.m_gameObject, includeInactive, res);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				T c = t.m_gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// --- messages ---

		// Calls methodName (any visibility, most derived first) on every MonoBehaviour here, with
		// value when it takes one parameter. Exceptions are logged, as Unity does.
		internal bool Dispatch(string methodName, object value)
		{
			bool any = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				MethodInfo m = Lifecycle.FindMessage(mb.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
					args = new object[] { value != null || !ps[0].ParameterType.IsValueType ? value : Activator.CreateInstance(ps[0].ParameterType) };
				Lifecycle.Invoke(mb, m, args);
			}
			return any;
		}
	}
}
