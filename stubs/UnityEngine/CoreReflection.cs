// Stand-in for the Unity engine (no rendering): message lookup by reflection and field serialisation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// The messages of one MonoBehaviour type (private ones too, the most derived declaration wins).
	internal sealed class Lifecycle
	{
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal MethodInfo awake, start, update, fixedUpdate, lateUpdate, onGUI, onEnable, onDisable, onDestroy, onFocus;

		static Dictionary<Type, Lifecycle> s_types = new Dictionary<Type, Lifecycle>();
		static Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();

		internal static Lifecycle Of(Type t)
		{
			Lifecycle l;
			if (s_types.TryGetValue(t, out l)) return l;
			l = new Lifecycle();
			l.awake = Find(t, "Awake", Type.EmptyTypes);
			l.start = Find(t, "Start", Type.EmptyTypes);
			l.update = Find(t, "Update", Type.EmptyTypes);
			l.fixedUpdate = Find(t, "FixedUpdate", Type.EmptyTypes);
			l.lateUpdate = Find(t, "LateUpdate", Type.EmptyTypes);
			l.onGUI = Find(t, "OnGUI", Type.EmptyTypes);
			l.onEnable = Find(t, "OnEnable", Type.EmptyTypes);
			l.onDisable = Find(t, "OnDisable", Type.EmptyTypes);
			l.onDestroy = Find(t, "OnDestroy", Type.EmptyTypes);
			l.onFocus = Find(t, "OnApplicationFocus", new Type[] { typeof(bool) });
			s_types[t] = l;
			return l;
		}

		static MethodInfo Find(Type t, string name, Type[] args)
		{
			for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				MethodInfo m = k.GetMethod(name, Declared, null, args, null);
				if (m != null) return m;
			}
			return null;
		}

		// A method called `name` taking value (one parameter) or nothing; null if none.
		internal static MethodInfo FindMessage(Type t, string name, object value)
		{
			string key = t.FullName + "|" + name + "|" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if (s_messages.TryGetValue(key, out found)) return found;
			MethodInfo none = null;
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && found == null; k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) { found = m; break; }
					if (ps.Length == 0 && none == null) none = m;
				}
			if (found == null) found = none;
			s_messages[key] = found;
			return found;
		}

		// Exceptions are logged and swallowed, as Unity does.
		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		internal static void MakeDelegates(MonoBehaviour mb)
		{
			Lifecycle l = Of(mb.GetType());
			mb.d_update = Bind(mb, l.update);
			mb.d_fixedUpdate = Bind(mb, l.fixedUpdate);
			mb.d_lateUpdate = Bind(mb, l.lateUpdate);
			mb.d_onGUI = Bind(mb, l.onGUI);
			mb.d_made = true;
		}

		static Action Bind(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), mb);
			return () => Invoke(mb, m, null);
		}
	}

	// Unity's serialisation rules, for field defaults on AddComponent and for Instantiate.
	internal static class Serialization
	{
		const int MaxDepth = 7;
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsElementType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t == typeof(AnimationCurve)) return true;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static bool IsSerializedType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
			if (IsList(t)) return IsElementType(t.GetGenericArguments()[0]);
			return IsElementType(t);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && IsElementType(t);
		}

		// Public, not [NonSerialized], not readonly/const, of a serialisable type.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] res;
			if (s_fields.TryGetValue(type, out res)) return res;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					// Non-public fields are skipped here, even those Unity serialises because they
					// carry its SerializeField attribute, so only public fields get defaults or
					// are deep-copied on Instantiate.
					if (!f.IsPublic) continue;
					if (IsSerializedType(f.FieldType)) list.Add(f);
				}
			res = list.ToArray();
			s_fields[type] = res;
			return res;
		}

		static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Null serialised fields get Unity's values: empty array/list, "", new AnimationCurve,
		// a new instance of a [Serializable] class (whose own fields get the same, 7 levels deep).
		internal static void ApplyDefaults(object o, Type type, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
			{
				Type ft = f.FieldType;
				object v = f.GetValue(o);
				if (v == null)
				{
					v = DefaultFor(ft, depth);
					if (v != null) f.SetValue(o, v);
				}
				else Fill(v, depth);
			}
		}

		static object DefaultFor(Type ft, int depth)
		{
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (IsList(ft)) return Activator.CreateInstance(ft);
			if (ft == typeof(string)) return "";
			if (ft == typeof(AnimationCurve)) return new AnimationCurve();
			if (IsSerializableClass(ft) && depth < MaxDepth)
			{
				object n = Create(ft);
				ApplyDefaults(n, ft, depth + 1);
				return n;
			}
			return null;
		}

		// Defaults inside an existing value: null elements of arrays/lists, fields of serialisable objects.
		static void Fill(object v, int depth)
		{
			Type t = v.GetType();
			if (depth >= MaxDepth || t == typeof(AnimationCurve)) return;
			IList items = v as IList;
			if (items != null && (t.IsArray || IsList(t)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				if (!(et == typeof(string) || IsSerializableClass(et))) return;
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] == null) items[i] = DefaultFor(et, depth + 1);
					else Fill(items[i], depth + 1);
				}
				return;
			}
			if (IsSerializableClass(t)) ApplyDefaults(v, t, depth + 1);
		}

		// Instantiate: serialised fields copied deeply, references into the clone remapped.
		internal static void CopySerialized(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object)
			{
				Object m;
				return map.TryGetValue((Object)v, out m) ? m : v;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
				return r;
			}
			if (IsList(t))
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) r.Add(CloneValue(x, map, depth));
				return r;
			}
			AnimationCurve curve = v as AnimationCurve;
			if (curve != null) return new AnimationCurve(curve.keys);
			if (IsSerializableClass(t) && depth < MaxDepth)
			{
				object r = Create(t);
				CopySerialized(v, r, t, map, depth + 1);
				return r;
			}
			return v;
		}
	}
}
