// Stand-in for the Unity engine (no rendering): Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_engineActive;      // EngineActivated(true) was the last call

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.m_transform; } }

		internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
		internal override void SetName(string value)
		{
			if (m_gameObject != null) m_gameObject.name = value;
			else base.SetName(value);
		}

		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		// --- hooks for engine (non-MonoBehaviour) components, see CoreObject.cs ---

		internal virtual void EngineAdded() { }
		internal virtual void EngineActivated(bool active) { }
		internal virtual void EngineTick() { }

		internal virtual void CopyFrom(Component src)
		{
			for (Type t = GetType(); t != null && !Serialization.IsCoreType(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(this, f.GetValue(src));
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject != null && !m_destroyed && m_gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		internal Action d_update, d_fixedUpdate, d_lateUpdate, d_onGUI;
		internal bool d_made;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested, at once).
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;          // what it yielded last
		internal int m_frame;            // Time.frameCount when it last ran
		internal float m_resumeAt;       // WaitForSeconds: game time to resume at
		internal bool m_done;

		internal Coroutine() { }
	}

	// Application.LoadLevelAdditiveAsync: the scene is built during the next Engine.Frame.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal string m_scene;

		public bool isDone { get { return m_done; } }
	}
}
