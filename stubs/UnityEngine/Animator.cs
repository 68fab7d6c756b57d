// Stand-in for the Unity engine (no rendering): the Animator, with clip tables (states, events, transitions) given as data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		internal object argument;        // what the receiver gets (null: no argument)
	}

	// The controller asset: states by layer; the first state of each layer is its default.
	public class RuntimeAnimatorController : Object
	{
		internal List<List<AnimatorStateData>> layers = new List<List<AnimatorStateData>>();

		public RuntimeAnimatorController(string name) { this.name = name; }

		public AnimatorStateData State(string name, float length, bool loop = false, int layer = 0)
		{
			while (layers.Count <= layer) layers.Add(new List<AnimatorStateData>());
			AnimatorStateData s = new AnimatorStateData(name, length, loop, layer);
			layers[layer].Add(s);
			return s;
		}

		internal AnimatorStateData Find(string name, int layer)
		{
			for (int l = 0; l < layers.Count; l++)
			{
				if (layer >= 0 && l != layer) continue;
				foreach (AnimatorStateData s in layers[l])
					if (s.name == name) return s;
			}
			return null;
		}
	}

	// One state (clip): length, loop, events at times, transitions. Fluent: each call returns this.
	public class AnimatorStateData
	{
		internal string name;
		internal int hash;
		internal float length;
		internal bool loop;
		internal int layer;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		internal List<Transition> transitions = new List<Transition>();
		internal string then;

		internal class Transition
		{
			public string trigger, param, toState;
			public bool value;
		}

		internal AnimatorStateData(string name, float length, bool loop, int layer)
		{
			this.name = name;
			hash = Animator.StringToHash(name);
			this.length = length;
			this.loop = loop;
			this.layer = layer;
		}

		AnimatorStateData Add(float time, string function, object arg)
		{
			AnimationEvent e = new AnimationEvent();
			e.time = time;
			e.functionName = function;
			e.argument = arg;
			events.Add(e);
			events.Sort((a, b) => a.time.CompareTo(b.time));
			return this;
		}

		public AnimatorStateData Event(float time, string function) { return Add(time, function, null); }
		public AnimatorStateData Event(float time, string function, int arg) { return Add(time, function, arg); }

		public AnimatorStateData OnTrigger(string trigger, string toState)
		{
			Transition t = new Transition();
			t.trigger = trigger;
			t.toState = toState;
			transitions.Add(t);
			return this;
		}

		public AnimatorStateData OnBool(string param, bool value, string toState)
		{
			Transition t = new Transition();
			t.param = param;
			t.value = value;
			t.toState = toState;
			transitions.Add(t);
			return this;
		}

		public AnimatorStateData Then(string toState)
		{
			then = toState;
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		internal int m_hash;
		internal float m_normalizedTime, m_length;
		internal bool m_loop;

		public int nameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_normalizedTime; } }
		public float length { get { return m_length; } }
		public bool loop { get { return m_loop; } }
		public bool IsName(string name) { return m_name != null && m_name == name; }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController m_controller;
		Layer[] m_layers = new Layer[0];
		HashSet<string> m_triggers = new HashSet<string>();
		Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		HashSet<string> m_warned = new HashSet<string>();
		int m_changes;                 // counts state switches, so events stop when a receiver switches
		public float speed = 1f;

		class Layer
		{
			public AnimatorStateData state;
			public float time;           // seconds into the state (not wrapped)
			public bool fresh = true;    // events at the start time still to fire
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			set
			{
				m_controller = value;
				ResetToDefaults();
			}
		}

		// CRC-32 of the name, as Unity's hash.
		public static int StringToHash(string name)
		{
			uint crc = 0xffffffffu;
			foreach (char ch in name) crc = Crc32.Step(crc, (byte)ch);
			return (int)(crc ^ 0xffffffffu);
		}

		// Default states at time 0, parameters cleared (a deactivated Animator loses its state).
		void ResetToDefaults()
		{
			m_triggers.Clear();
			m_bools.Clear();
			m_changes++;
			m_layers = new Layer[0];
			Sync();
		}

		internal override void EngineActivated(bool active)
		{
			if (!active) ResetToDefaults();
		}

		internal override void EngineTick()
		{
			if (enabled) Update(Time.deltaTime);
		}

		internal override void CopyFrom(Component src)
		{
			Animator a = (Animator)src;
			speed = a.speed;
			m_controller = a.m_controller;
			ResetToDefaults();
		}

		// A state by name in the layer (-1: any layer); an unknown name warns once.
		AnimatorStateData Lookup(string stateName, int layer)
		{
			Sync();
			AnimatorStateData s = m_controller == null ? null : m_controller.Find(stateName, layer);
			if (s == null && m_warned.Add(stateName + "|" + layer))
				Debug.LogWarning("Animator.GotoState: State could not be found (" + stateName + ") on " + name);
			return s;
		}

		// A transition's target: in the same layer, else in any.
		AnimatorStateData Target(string stateName, int layer)
		{
			AnimatorStateData s = m_controller.Find(stateName, layer);
			return s ?? Lookup(stateName, -1);
		}

		// Layers or states added to the controller after it was assigned.
		void Sync()
		{
			int n = m_controller == null ? 0 : m_controller.layers.Count;
			if (m_layers.Length < n)
			{
				Layer[] grown = new Layer[n];
				Array.Copy(m_layers, grown, m_layers.Length);
				for (int i = m_layers.Length; i < n; i++) grown[i] = new Layer();
				m_layers = grown;
			}
			for (int i = 0; i < n; i++)
				if (m_layers[i].state == null && m_controller.layers[i].Count > 0) m_layers[i].state = m_controller.layers[i][0];
		}

		void Switch(AnimatorStateData s, float time)
		{
			Layer l = m_layers[s.layer];
			l.state = s;
			l.time = time;
			l.fresh = true;
			m_changes++;
		}

		public void Play(string stateName) { Play(stateName, -1); }

		// Playing the state that is already playing does not restart it.
		public void Play(string stateName, int layer)
		{
			AnimatorStateData s = Lookup(stateName, layer);
			if (s == null || m_layers[s.layer].state == s) return;
			Switch(s, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			AnimatorStateData s = Lookup(stateName, layer);
			if (s == null) return;
			Switch(s, normalizedTime * s.length);
		}

		// Switches at once (no blending here).
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1); }

		public void SetTrigger(string name) { m_triggers.Add(name); }
		public void SetBool(string name, bool value) { m_bools[name] = value; }

		bool Bool(string name) { bool b; return m_bools.TryGetValue(name, out b) && b; }

		public void StopPlayback() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			Sync();
			if (layer < 0 || layer >= m_layers.Length || m_layers[layer].state == null) return info;
			Layer l = m_layers[layer];
			info.m_name = l.state.name;
			info.m_hash = l.state.hash;
			info.m_length = l.state.length;
			info.m_loop = l.state.loop;
			info.m_normalizedTime = l.time / Mathf.Max(l.state.length, 1e-4f);
			return info;
		}

		// Cross-fades switch at once, so there is never a next state (nameHash 0).
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo(); }

		// Transitions of the current states, then time (firing the events passed), then clip ends.
		public void Update(float deltaTime)
		{
			float dt = deltaTime * speed;
			Sync();
			Layer[] layers = m_layers;
			for (int i = 0; i < layers.Length; i++)
			{
				if (m_layers != layers) return;
				Layer l = layers[i];
				if (l.state == null) continue;
				foreach (AnimatorStateData.Transition t in l.state.transitions)
				{
					bool go = t.trigger != null ? m_triggers.Contains(t.trigger) : Bool(t.param) == t.value;
					if (!go || t.toState == l.state.name) continue;
					AnimatorStateData to = Target(t.toState, i);
					if (to == null) continue;
					if (t.trigger != null) m_triggers.Remove(t.trigger);
					Switch(to, 0f);
					break;
				}
				if (!Advance(l, dt)) continue;
				if (!l.state.loop && l.state.then != null && l.time >= l.state.length)
				{
					AnimatorStateData to = Target(l.state.then, i);
					if (to != null) Switch(to, 0f);
				}
			}
		}

		// Fires the events in [t0, t1] the first time, (t0, t1] after; false if a receiver switched a state.
		bool Advance(Layer l, float dt)
		{
			AnimatorStateData s = l.state;
			float t0 = l.time, t1 = t0 + dt;
			bool fresh = l.fresh;
			if (dt <= 0f && !fresh) return true;
			l.time = t1;
			l.fresh = false;
			int changes = m_changes;
			float len = s.length;
			int k0 = 0, k1 = 0;
			if (s.loop && len > 0f)
			{
				k0 = (int)Mathf.Floor(t0 / len) - 1;
				k1 = (int)Mathf.Floor(t1 / len);
			}
			for (int k = Math.Max(k0, 0); k <= k1; k++)
				foreach (AnimationEvent e in s.events.ToArray())
				{
					float at = e.time + k * len;
					if (at > t1 || at < t0 || (at == t0 && !fresh)) continue;
					if (!gameObject.Dispatch(e.functionName, e.argument))
						Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + s.name + "' has no receiver! Are you missing a component?");
					if (changes != m_changes || m_destroyed) return false;
				}
			return true;
		}
	}
}
