// Stand-in for the Unity engine (no rendering): the Engine driver (scenes, frame loop, lifecycle, destroy, clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameStep = 1f / 30f;      // game seconds per frame at timeScale 1
		public static string guiClick;                 // IMGUI button label to press in the next OnGUI pass
		public static List<string> guiDrawn = new List<string>();  // what the last OnGUI pass drew (GUI stand-in)
		public static string[] layerNames = DefaultLayers();
		public static string dataPath = Path.Combine(Path.GetTempPath(), "persistentData");
		public static float clipLength = 2f;
		public static event Action<string> log;

		internal static List<GameObject> s_objects = new List<GameObject>();        // the scene, creation order
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<AsyncOperation> s_loads = new List<AsyncOperation>();
		static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static int s_building;

		static string[] DefaultLayers()
		{
			string[] l = new string[32];
			for (int i = 0; i < 32; i++) l[i] = "";
			l[0] = "Default"; l[1] = "TransparentFX"; l[2] = "Ignore Raycast"; l[4] = "Water"; l[5] = "UI";
			return l;
		}

		// --- scenes ---

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		// Builds the scene now. Objects made during the build Awake (active ones, creation order;
		// each component's OnEnable right after its Awake) only when the build returns.
		public static void LoadScene(string name)
		{
			if (!Known(name)) return;
			s_building++;
			try { s_scenes[name](); }
			finally { s_building--; }
			if (s_building == 0) FinishBuild();
		}

		internal static AsyncOperation QueueLoad(string name)
		{
			if (!Known(name)) return null;
			AsyncOperation op = new AsyncOperation();
			op.m_scene = name;
			s_loads.Add(op);
			return op;
		}

		static bool Known(string name)
		{
			if (s_scenes.ContainsKey(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		static void FinishBuild()
		{
			List<GameObject> made = new List<GameObject>();
			foreach (GameObject go in s_objects)
				if (go.m_deferred)
				{
					go.m_deferred = false;
					made.Add(go);
				}
			foreach (GameObject go in made)
				if (go.IsLive && go.activeInHierarchy) ActivateComponents(go);
		}

		// An asset: out of the scene, never awoken, found or updated; Instantiate clones it in.
		public static void MakePrefab(GameObject go) { SetPrefab(go, true); }

		internal static void SetPrefab(GameObject go, bool prefab)
		{
			go.m_prefab = prefab;
			if (prefab)
			{
				go.m_deferred = false;
				s_objects.Remove(go);
			}
			else if (!s_objects.Contains(go)) Register(go);
			foreach (Transform c in go.m_transform.m_children) SetPrefab(c.m_gameObject, prefab);
		}

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
			go.m_deferred = s_building > 0;
		}

		// Every component of type T on scene objects (inactive too; not assets, not destroyed).
		internal static IEnumerable<T> Components<T>() where T : class
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || go.m_prefab) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					T t = c as T;
					if (t != null && !c.m_destroyed) yield return t;
				}
			}
		}

		// --- input, application messages ---

		public static void SetMouse(Vector2 screenPos, bool down) { Input.Set(screenPos, down); }

		public static void SendApplicationFocus(bool focus)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed || !mb.m_awoken) continue;
					Lifecycle l = Lifecycle.Of(mb.GetType());
					if (l.onFocus != null) Lifecycle.Invoke(mb, l.onFocus, new object[] { focus });
				}
			}
		}

		// --- the frame ---

		// One frame in Unity's order: time, input, requested scene loads, Starts, FixedUpdate,
		// Update, coroutines, engine components (Animator...), LateUpdate, OnGUI, end-of-frame
		// coroutines, then the Destroys that are due.
		public static void Frame()
		{
			// Each frame here advances time by the fixed frameStep, unlike Unity, which measures
			// the real time that has passed.
			Time.Advance(frameStep);
			Input.NextFrame();

			if (s_loads.Count > 0)
			{
				AsyncOperation[] loads = s_loads.ToArray();
				s_loads.Clear();
				foreach (AsyncOperation op in loads)
				{
					LoadScene(op.m_scene);
					op.m_done = true;
				}
			}

			RunStarts();
			// Unity runs FixedUpdate zero or more times a frame to keep pace with
			// Time.fixedDeltaTime; here it runs exactly once in each frame whose deltaTime is
			// above zero.
			if (Time.s_deltaTime > 0f)
			{
				EachBehaviour(0);
				RunStarts();
			}
			EachBehaviour(1);
			RunCoroutines(false);
			EngineTicks();
			EachBehaviour(2);
			guiDrawn.Clear();
			// OnGUI runs once per frame here, unlike Unity, which calls it once per GUI event,
			// usually a layout pass and a repaint pass each frame.
			EachBehaviour(3);
			RunCoroutines(true);
			ProcessDestroys();
		}

		// 0 FixedUpdate, 1 Update, 2 LateUpdate, 3 OnGUI: started, active and enabled behaviours.
		static void EachBehaviour(int which)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.IsLive || go.m_components.Count == 1 || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || !mb.m_started || mb.m_destroyed || !mb.m_enabled || !go.activeInHierarchy) continue;
					if (!mb.d_made) Lifecycle.MakeDelegates(mb);
					Action a = which == 0 ? mb.d_fixedUpdate : which == 1 ? mb.d_update : which == 2 ? mb.d_lateUpdate : mb.d_onGUI;
					if (a == null) continue;
					try { a(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}

		static void EngineTicks()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is MonoBehaviour || !c.m_engineActive || c.m_destroyed) continue;
					try { c.EngineTick(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}

		static void RunStarts()
		{
			for (int i = 0; i < s_pendingStart.Count; )
			{
				MonoBehaviour mb = s_pendingStart[i];
				if (mb.m_destroyed) { s_pendingStart.RemoveAt(i); continue; }
				if (!mb.isActiveAndEnabled || !mb.m_gameObject.IsLive) { i++; continue; }
				s_pendingStart.RemoveAt(i);
				mb.m_started = true;
				Lifecycle l = Lifecycle.Of(mb.GetType());
				if (l.start == null) continue;
				IEnumerator r = Lifecycle.Invoke(mb, l.start, null) as IEnumerator;
				if (r != null) StartCoroutine(mb, r);
			}
		}

		// --- activation ---

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if (active) ActivateTree(go);
			else DeactivateTree(go);
		}

		static void ActivateTree(GameObject go)
		{
			if (go.m_prefab || go.m_destroyed) return;
			if (!go.m_deferred) ActivateComponents(go);
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (child.m_gameObject.m_activeSelf) ActivateTree(child.m_gameObject);
			}
		}

		static void ActivateComponents(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (!c.m_destroyed) ActivateComponent(c);
			}
		}

		// Awake (once), then OnEnable if enabled; engine components get EngineActivated(true).
		internal static void ActivateComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				if (c.m_engineActive) return;
				c.m_engineActive = true;
				try { c.EngineActivated(true); }
				catch (Exception e) { Debug.LogException(e); }
				return;
			}
			Lifecycle l = Lifecycle.Of(mb.GetType());
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				s_pendingStart.Add(mb);
				if (l.awake != null) Lifecycle.Invoke(mb, l.awake, null);
			}
			if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) CallOnEnable(mb);
		}

		static void CallOnEnable(MonoBehaviour mb)
		{
			mb.m_onEnabled = true;
			Lifecycle l = Lifecycle.Of(mb.GetType());
			if (l.onEnable != null) Lifecycle.Invoke(mb, l.onEnable, null);
		}

		static void CallOnDisable(MonoBehaviour mb)
		{
			if (!mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			Lifecycle l = Lifecycle.Of(mb.GetType());
			if (l.onDisable != null) Lifecycle.Invoke(mb, l.onDisable, null);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) DeactivateComponent(c);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf) DeactivateTree(child.m_gameObject);
		}

		// OnDisable and the end of its coroutines; engine components get EngineActivated(false).
		static void DeactivateComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				if (!c.m_engineActive) return;
				c.m_engineActive = false;
				try { c.EngineActivated(false); }
				catch (Exception e) { Debug.LogException(e); }
				return;
			}
			StopCoroutines(mb);
			CallOnDisable(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_awoken || mb.m_destroyed || !mb.m_gameObject.IsLive) return;
			if (!mb.m_enabled) CallOnDisable(mb);
			else if (!mb.m_onEnabled && mb.m_gameObject.activeInHierarchy) CallOnEnable(mb);
		}

		// AddComponent of a Transform kind (RectTransform): it takes the old transform's place.
		internal static Transform ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_transform;
			if (old.GetType() == type) return old;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = go;
			t.m_localPosition = old.m_localPosition;
			t.m_localRotation = old.m_localRotation;
			t.m_localScale = old.m_localScale;
			t.m_parent = old.m_parent;
			t.m_children = old.m_children;
			foreach (Transform c in t.m_children) c.m_parent = t;
			if (t.m_parent != null) t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
			go.m_components[0] = t;
			go.m_transform = t;
			old.m_destroyed = true;
			t.EngineAdded();
			if (go.IsLive && go.activeInHierarchy) ActivateComponent(t);
			return t;
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null || mb.m_destroyed) return null;
			if (!mb.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = mb;
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine to its next yield (yielded IEnumerators run nested, at once).
		static void Step(Coroutine co)
		{
			co.m_frame = Time.s_frameCount;
			co.m_wait = null;
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_done = true;
					return;
				}
				if (co.m_done) return;
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count > 0) continue;
					co.m_done = true;
					// who yielded this coroutine goes on at once
					foreach (Coroutine waiter in s_coroutines.ToArray())
						if (!waiter.m_done && waiter.m_wait == co) Step(waiter);
					return;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)y);
					continue;
				}
				co.m_wait = y;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) co.m_resumeAt = Time.s_time + w.m_seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (w is AsyncOperation) return ((AsyncOperation)w).m_done;
			if (w is WaitForSeconds) return co.m_frame < Time.s_frameCount && Time.s_time >= co.m_resumeAt;
			return co.m_frame < Time.s_frameCount;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			if (s_coroutines.Count == 0) return;
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && Ready(co, endOfFrame)) Step(co);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == (object)mb) co.m_done = true;
		}

		// --- destroy ---

		internal static void QueueDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.s_time + t));
		}

		static void ProcessDestroys()
		{
			if (s_destroyQueue.Count == 0) return;
			List<Object> due = new List<Object>();
			s_destroyQueue.RemoveAll(e =>
			{
				if (e.Value > Time.s_time) return false;
				due.Add(e.Key);
				return true;
			});
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.IsLive && go.activeInHierarchy) DeactivateTree(go);
				DestroyTree(go);
				Transform p = go.m_transform.m_parent;
				if (p != null) p.m_children.Remove(go.m_transform);
				s_objects.RemoveAll(g => g.m_destroyed);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DeactivateComponent(c);
				CallOnDestroy(c);
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) StopCoroutines(mb);
				CallOnDestroy(c);
				c.m_destroyed = true;
			}
			go.m_destroyed = true;
			foreach (Transform child in go.m_transform.m_children.ToArray()) DestroyTree(child.m_gameObject);
		}

		static void CallOnDestroy(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !mb.m_awoken) return;
			Lifecycle l = Lifecycle.Of(mb.GetType());
			if (l.onDestroy != null) Lifecycle.Invoke(mb, l.onDestroy, null);
		}

		// --- instantiate ---

		internal static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).m_gameObject;
			if (src == null) return original.Copy(original.name + "(Clone)");

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = CloneTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			for (int i = 0; i < pairs.Count; i += 2) CopyComponent(pairs[i], pairs[i + 1], map);

			Transform rt = root.m_transform, st = src.m_transform;
			rt.m_localPosition = st.position;
			rt.m_localRotation = st.rotation;

			if (root.IsLive && root.activeInHierarchy) ActivateTree(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(src.name, src.m_transform.GetType());
			g.m_activeSelf = src.m_activeSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			map[src.m_transform] = g.m_transform;
			pairs.Add(src.m_transform);
			pairs.Add(g.m_transform);
			if (parent != null)
			{
				g.m_transform.m_parent = parent.m_transform;
				parent.m_transform.m_children.Add(g.m_transform);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = g;
				g.m_components.Add(n);
				map[c] = n;
				pairs.Add(c);
				pairs.Add(n);
			}
			foreach (Transform child in src.m_transform.m_children)
				CloneTree(child.m_gameObject, g, map, pairs);
			return g;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Transform st = src as Transform;
			if (st != null)
			{
				Transform dt = (Transform)dst;
				dt.m_localPosition = st.m_localPosition;
				dt.m_localRotation = st.m_localRotation;
				dt.m_localScale = st.m_localScale;
			}
			if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
			if (src is MonoBehaviour)
			{
				Serialization.CopySerialized(src, dst, src.GetType(), map, 0);
				return;
			}
			dst.CopyFrom(src);
		}

		// --- logging ---

		internal static void Write(LogType type, object message)
		{
			// Messages go to standard output with a WARNING: or ERROR: prefix and to the log
			// event, in place of Unity's Console window and player log.
			string s = message == null ? "Null" : message.ToString();
			if (type == LogType.Warning) s = "WARNING: " + s;
			else if (type == LogType.Error || type == LogType.Exception) s = "ERROR: " + s;
			Console.Out.WriteLine(s);
			Action<string> l = log;
			if (l != null) l(s);
		}

		// --- reset ---

		// Clears the world (objects become destroyed), coroutines, pending work, time and input.
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				foreach (Component c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			s_objects.Clear();
			s_coroutines.Clear();
			s_pendingStart.Clear();
			s_destroyQueue.Clear();
			s_loads.Clear();
			s_building = 0;
			guiClick = null;
			guiDrawn.Clear();
			Time.Reset();
			Input.Reset();
			// Random is reseeded to 0 here, unlike Unity, whose starting seed differs from one
			// session to the next.
			Random.seed = 0;
			Object.ResetIds();
		}
	}
}
