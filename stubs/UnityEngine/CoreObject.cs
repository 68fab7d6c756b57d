// Stand-in for the Unity engine (no rendering): Object (fake null, Destroy, Instantiate, FindObjectsOfType) and the attributes.
//
// NOTE FOR ENGINE-WORLD (hooks the core gives engine components; all internal, same assembly):
//   Component.EngineAdded()             after AddComponent attached it to its GameObject (also on prefabs;
//                                       not for Instantiate clones, those get CopyFrom)
//   Component.EngineActivated(bool)     true when its GameObject becomes active in the scene (first time
//                                       at the point a MonoBehaviour would Awake), false when it is
//                                       deactivated or destroyed. Never called for prefab (asset) objects.
//   Component.EngineTick()              once per frame, for every non-MonoBehaviour component whose
//                                       GameObject is active in the scene, after coroutines, before
//                                       LateUpdate (check your own `enabled`)
//   Component.CopyFrom(Component src)   Instantiate: copy state from the original. The default copies
//                                       every instance field declared below Component/Behaviour/Transform
//                                       shallowly (nothing is remapped into the cloned hierarchy: no engine
//                                       component refers to a GameObject or Component). Behaviour.enabled
//                                       is copied by the core.
//   Object.CloneObject()                Instantiate of a plain Object (Material, Mesh...): MemberwiseClone
//                                       by default; the core then gives it a new id and name + "(Clone)".
//   Engine.Components<T>()              every component of type T on scene objects (not prefabs, not
//                                       destroyed), inactive ones too: filter activeInHierarchy yourself.
//   GameObject.Dispatch(method, arg)    calls `method` (private too) on every MonoBehaviour of the object,
//                                       with arg if it takes one parameter; returns whether any had it.
//   Behaviour.enabled                   plain flag for engine behaviours (no callbacks).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;

		internal int m_id;
		internal bool m_destroyed;
		string m_name = "";

		public Object()
		{
			m_id = ++s_nextId;
		}

		internal static void ResetIds() { s_nextId = 0; }
		internal static int NextId() { return ++s_nextId; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value; }

		public int GetInstanceID() { return m_id; }

		// Instantiate of something that is neither a GameObject nor a Component.
		internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }

		// A live clone (CloneObject) with a new id and the given name.
		internal Object Copy(string name)
		{
			Object o = CloneObject();
			o.m_id = NextId();
			o.m_destroyed = false;
			o.name = name;
			return o;
		}

		public override string ToString()
		{
			if (m_destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return Compare(this, o);
		}

		public override int GetHashCode() { return m_id; }

		static bool Compare(Object a, Object b)
		{
			bool an = (object)a == null, bn = (object)b == null;
			if (an && bn) return true;
			if (bn) return a.m_destroyed;
			if (an) return b.m_destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Compare(a, b); }
		public static bool operator !=(Object a, Object b) { return !Compare(a, b); }
		public static implicit operator bool(Object o) { return !Compare(o, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null) return;
			Engine.QueueDestroy(obj, t);
		}

		// Scenes are only ever loaded additively here, so nothing is unloaded.
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Instantiate(original);
		}

		// Components on active scene objects (Unity does not return inactive ones).
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.s_objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] res = new T[all.Length];
			for (int i = 0; i < all.Length; i++) res[i] = (T)all[i];
			return res;
		}

	}

	public enum RuntimePlatform
	{
		Android = 11, LinuxPlayer = 13
	}

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }
}
