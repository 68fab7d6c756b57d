// The start program's command interpreter: runs frames, feeds the mouse, prints what happens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Drives the game from text commands: Run parses one line, echoes it, hands it to frame stepping,
/// simulated mouse presses, GUI clicks, reflective method calls, seeding or a state dump, then
/// prints a one-line status. Every frame advance goes through Step, which runs Engine.Frame and
/// then Poll. Poll compares the loader, game, HUD, camera, sounds, data files, analytics and
/// watched values with what it last saw, and prints an event line only on change. What was already
/// reported lives in static fields; Reset fills the file table so files present before the run are
/// not reported as new. Failures are counted in errors rather than thrown.
/// </summary>
public static class Session {
	public static TextWriter output = Console.Out;
	/// <summary>
	/// Counts failed commands, frame exceptions and GUI clicks that found no button; nothing here
	/// sets it back to zero.
	/// </summary>
	public static int errors;

	/// <summary>
	/// last starts null, so the first poll prints any non-null value.
	/// </summary>
	class Watched { public string label; public Func<string> value; public string last; }
	static List<Watched> watches = new List<Watched>();
	/// <summary>
	/// The clip each source was last seen playing; a source is printed again only when it plays a
	/// different clip or starts again after stopping.
	/// </summary>
	static Dictionary<AudioSource, AudioClip> playing = new Dictionary<AudioSource, AudioClip>();
	/// <summary>
	/// Last write time per full path; a path with a new or changed time is printed by PollFiles.
	/// </summary>
	static Dictionary<string, DateTime> files = new Dictionary<string, DateTime>();
	static Loader loader;
	/// <summary>
	/// Latches so each loader event prints once; loaderClosed also keeps a later Loader.sInst from
	/// being picked up.
	/// </summary>
	static bool loadRequested, loaderStopped, loaderClosed;
	static int dotPrints;
	/// <summary>
	/// gameState is shared by Log and Poll, so a state already printed from the log is not printed
	/// again by Poll while it stays the same.
	/// </summary>
	static string gameState, hudState, camArrived;
	static int analyticsSeen;
	// A seed given before the Kitchen starts: given again when GameManager has seeded from the clock.
	static int? earlySeed;

	static readonly CultureInfo inv = CultureInfo.InvariantCulture;
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	// Files already under the data path count as old.
	public static void Reset() {
		foreach (string f in Directory.GetFiles(Engine.dataPath, "*", SearchOption.AllDirectories))
			files[f] = File.GetLastWriteTimeUtc(f);
	}

	// Other scene builders add values to watch: printed as "label: value" whenever it changes.
	public static void Watch(string label, Func<string> value) {
		watches.Add(new Watched { label = label, value = value });
	}

	public static void Event(string text) {
		output.WriteLine("  [f=" + Time.frameCount + "] " + text);
	}

	// Every Debug.Log line (the engine prints them): a game state change also becomes a "game:"
	// line, so states passed within one frame show too.
	public static void Log(string line) {
		const string tag = "GameManager New State: ";
		// Lines without the tag are ignored; the trimmed text after it becomes the state.
		int i = line.IndexOf(tag);
		if (i < 0) return;
		gameState = line.Substring(i + tag.Length).Trim();
		Event("game: " + gameState);
		// earlySeed is never cleared here, so it is applied at every pre-startup state.
		if (gameState == "EGS_PRE_STARTUP" && earlySeed != null) UnityEngine.Random.seed = earlySeed.Value;
	}

	// ---- commands ----

	public static void Run(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		output.WriteLine("> " + line);
		// After the trim the line is non-empty, so a[0] always exists.
		string[] a = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		// rest keeps the text after the command word with its spaces, so a gui label may contain
		// spaces.
		string rest = line.Substring(a[0].Length).Trim();
		try {
			switch (a[0]) {
			// A missing argument shows up as an IndexOutOfRangeException from a[n] and is caught
			// below.
			case "wait": Wait(F(a[1])); break;
			case "frames": for (int n = int.Parse(a[1]); n > 0; n--) Step(); break;
			case "tap": Press(a[1], Vector3.zero, Vector3.zero, 0, false); break;
			case "hold": Press(a[1], Vector3.zero, Vector3.zero, F(a[2]), false); break;
			case "drag": Press(a[1], new Vector3(F(a[2]), 0, F(a[3])), new Vector3(F(a[4]), 0, F(a[5])), F(a[6]), true); break;
			case "gui": Gui(rest); break;
			// All remaining text after the method name is passed as one argument: "call X.Say
			// hello there" passes "hello there".
			case "call": Call(a[1], a.Length > 2 ? line.Substring(line.IndexOf(a[1]) + a[1].Length).Trim() : null); break;
			case "print": Dump(); break;
			case "seed":
				UnityEngine.Random.seed = int.Parse(a[1]);
				// Before GameManager exists the seed is also kept, so Log can set it again after
				// the game seeds from the clock.
				if (GameManager.sInst == null) earlySeed = UnityEngine.Random.seed;
				break;
			case "focus": Engine.SendApplicationFocus(bool.Parse(a[1])); Step(); break;
			default: Error("unknown command " + a[0]); break;
			}
		} catch (IndexOutOfRangeException) {
			Error("missing argument: " + line);
		} catch (FormatException) {
			Error("bad number: " + line);
		}
		// The status line is printed after every command, including failed ones.
		output.WriteLine(Status());
	}

	static float F(string s) { return float.Parse(s, inv); }

	static void Error(string text) {
		errors++;
		output.WriteLine("  error: " + text);
	}

	static void Wait(float seconds) {
		float passed = 0;
		// The small tolerance keeps float rounding from adding a frame: with deltaTime 0.02, wait
		// 0.1 steps five frames, not six; unscaled time is counted while timeScale is 0, so a wait
		// still ends when the game is paused.
		while (passed < seconds - 0.0001f) {
			Step();
			passed += Time.timeScale > 0 ? Time.deltaTime : Time.unscaledDeltaTime;
		}
	}

	// tap (seconds 0), hold, drag: press at the object (or its local point a), move to b, release.
	static void Press(string name, Vector3 a, Vector3 b, float seconds, bool drag) {
		GameObject go = Find(name);
		if (go == null) { Error("no active object " + name); return; }
		Camera cam = CameraFor(go);
		if (cam == null) { Error("no camera sees " + name); return; }
		// For tap and hold both points are the press centre; for drag a and b are local points of
		// the object, with y set to 0 by Run.
		Vector3 p0 = drag ? go.transform.TransformPoint(a) : Centre(go);
		Vector3 p1 = drag ? go.transform.TransformPoint(b) : p0;
		Vector2 s0 = cam.WorldToScreenPoint(p0), s1 = cam.WorldToScreenPoint(p1);
		RaycastHit hit;
		// A culling mask of zero would hit nothing, so all layers are tested instead.
		int mask = cam.cullingMask != 0 ? cam.cullingMask : ~0;
		// The raycast only names what is under the pointer for the printed line; the press is sent
		// through Engine.SetMouse whatever it hits.
		string hitName = Physics.Raycast(cam.ScreenPointToRay(s0), out hit, Mathf.Infinity, mask) ? hit.collider.gameObject.name : "nothing";
		Event("press " + name + " at " + Px(s0) + (drag ? " to " + Px(s1) : "") + " (" + cam.name + ", hits " + hitName + ")");
		// One frame pressed, then frames moving the pointer; for a hold of 0.5 s at 0.1 s per
		// frame that is five frames reaching s1. With seconds 0 the loop never runs, so a tap is
		// one pressed frame and a release.
		Engine.SetMouse(s0, true);
		Step();
		float t = 0;
		while (t < seconds - 0.0001f) {
			t += Time.timeScale > 0 ? Time.deltaTime : Time.unscaledDeltaTime;
			Engine.SetMouse(Vector2.Lerp(s0, s1, Mathf.Clamp01(t / seconds)), true);
			Step();
		}
		Engine.SetMouse(s1, false);
		// Four frames after release give handlers time to react before the status is read.
		for (int i = 0; i < 4; i++) Step();
	}

	static string Px(Vector2 p) { return "(" + p.x.ToString("0", inv) + "," + p.y.ToString("0", inv) + ")"; }

	static void Gui(string label) {
		// Success is read from the engine having cleared guiClick during the frame.
		Engine.guiClick = label;
		Step();
		bool clicked = Engine.guiClick == null;
		Engine.guiClick = null;
		Event("gui " + label + (clicked ? ": clicked" : ": no such button"));
		// A missed button is counted but printed as an event, not as an "error:" line.
		if (!clicked) errors++;
	}

	static void Call(string what, string arg) {
		int dot = what.LastIndexOf('.');
		if (dot < 0) { Error("call Type.Method"); return; }
		string typeName = what.Substring(0, dot), method = what.Substring(dot + 1);
		// The type is looked up by its full name in GameManager's assembly only.
		Type type = typeof(GameManager).Assembly.GetType(typeName);
		if (type == null) { Error("no type " + typeName); return; }
		object target = null;
		// The first live MonoBehaviour of the type is preferred; otherwise a public static sInst
		// field supplies the target.
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (type.IsInstanceOfType(mb)) { target = mb; break; }
		if (target == null) {
			FieldInfo si = type.GetField("sInst", BindingFlags.Public | BindingFlags.Static);
			if (si != null) target = si.GetValue(null);
		}
		// Only public methods whose name and parameter count (0 or 1) match are tried; overloads
		// whose parameter cannot take the text are skipped, and only the first one that fits is
		// called.
		foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)) {
			ParameterInfo[] ps = m.GetParameters();
			if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
			object[] args = new object[ps.Length];
			if (arg != null && !Convert(arg, ps[0].ParameterType, out args[0])) continue;
			if (!m.IsStatic && target == null) { Error("no " + typeName + " in the scene"); return; }
			object r = m.Invoke(m.IsStatic ? null : target, args);
			// A returned IEnumerator is run as a coroutine on the found object; any other non-null
			// result is printed. One frame is stepped either way.
			if (r is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
			else if (r != null) Event("call " + what + " returned " + r);
			Step();
			return;
		}
		Error("no public method " + what + (arg == null ? "()" : "(" + arg + ")"));
	}

	/// <summary>
	/// Handles string, a one-element string[], int and float in invariant format, bool, and enums
	/// by name or number; any other parameter type fails, and failure is told by v staying null.
	/// </summary>
	static bool Convert(string s, Type t, out object v) {
		v = null;
		if (t == typeof(string)) v = s;
		else if (t == typeof(string[])) v = new string[] { s };
		else if (t == typeof(int)) { int i; if (int.TryParse(s, NumberStyles.Integer, inv, out i)) v = i; }
		else if (t == typeof(float)) { float f; if (float.TryParse(s, NumberStyles.Float, inv, out f)) v = f; }
		else if (t == typeof(bool)) { bool b; if (bool.TryParse(s, out b)) v = b; }
		else if (t.IsEnum) { try { v = Enum.Parse(t, s); } catch (ArgumentException) { } }
		return v != null;
	}

	// ---- finding objects ----

	// An active object by name, or by the end of its path ("Parent/Child").
	public static GameObject Find(string path) {
		// Matches from the leaf upward: "Table/Bing" matches a transform named Bing whose parent
		// is Table, whatever lies above Table. With duplicate names the first transform returned
		// wins.
		string[] parts = path.Split('/');
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
			Transform p = t;
			int i = parts.Length - 1;
			while (i >= 0 && p != null && p.name == parts[i]) { p = p.parent; i--; }
			if (i < 0) return t.gameObject;
		}
		return null;
	}

	// The point to press: the centre of the object's collider, else its position.
	static Vector3 Centre(GameObject go) {
		Collider c = go.GetComponent<Collider>();
		// A collider on a child stands in when the object has none of its own.
		if (c == null) c = go.GetComponentInChildren<Collider>();
		// Only a box collider gives its true centre; other colliders fall back to their
		// transform's position.
		if (c is BoxCollider) return c.transform.TransformPoint(((BoxCollider)c).center);
		return c != null ? c.transform.position : go.transform.position;
	}

	// The camera that renders the object's layer: the main camera first, else any other one.
	public static Camera CameraFor(GameObject go) {
		int bit = 1 << go.layer;
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & bit) != 0) return main;
		foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
			if (c.enabled && (c.cullingMask & bit) != 0) return c;
		// The main camera is returned even when it does not see the layer, so Press reports no
		// camera only when there is no main camera and no other camera matches.
		return main;
	}

	// ---- frames and what changed ----

	public static void Step() {
		try {
			Engine.Frame();
		} catch (Exception e) {
			Error("frame " + Time.frameCount + ": " + e);
		}
		Poll();
	}

	static void Poll() {
		PollLoader();
		GameManager gm = GameManager.sInst;
		if (gm != null && gm.state.ToString() != gameState) {
			gameState = gm.state.ToString();
			Event("game: " + gameState);
		}
		if (ToolHUDManager.sInst != null) {
			string s = Field(ToolHUDManager.sInst, "state").ToString();
			// The HUD is reported only once settled, when state equals targetState, so transitions
			// are not printed halfway; open menus list their buttons.
			if (s == Field(ToolHUDManager.sInst, "targetState").ToString() && s != hudState) {
				hudState = s;
				Event("hud: " + s + (s == "ES_MENU_OFF" ? "" : " [" + HudButtons() + "]"));
			}
		}
		if (CameraSystem.sInst != null) {
			bool arrived = (bool)Field(CameraSystem.sInst, "arrivalTriggered");
			string at = arrived ? CameraSystem.sInst.camTarget.ToString() : null;
			if (at != camArrived && at != null) Event("camera: at " + at);
			// Set back to null while not arrived, so arriving again at the same target prints
			// again.
			camArrived = at;
		}
		PollSounds();
		PollFiles();
		PollAnalytics();
		foreach (Watched w in watches) {
			string v;
			try { v = w.value(); } catch (Exception e) { v = "(" + e.GetType().Name + ")"; }
			if (v != w.last) { w.last = v; Event(w.label + ": " + v); }
		}
	}

	static void PollLoader() {
		if (loader == null && Loader.sInst != null && !loaderClosed) loader = Loader.sInst;
		// A destroyed loader compares equal to null in Unity, so its closing is seen here and
		// printed once, only after it had stopped.
		if (loader == null) {
			if (loaderStopped && !loaderClosed) { loaderClosed = true; Event("loader: closed"); }
			return;
		}
		// A non-null async field is taken as the Kitchen load having been requested.
		if (!loadRequested && Field(loader, "async") != null) { loadRequested = true; Event("kitchen: load requested"); }
		// The loader counts as stopped once its first step object is inactive; until then dot
		// alphas are sampled on frames 1, 6, 11 and 16 of those passing, four at most.
		if (loader.loaderSteps.Length > 0 && !loader.loaderSteps[0].gameObject.activeSelf) {
			if (!loaderStopped) { loaderStopped = true; Event("loader: stopped"); }
		} else if (dotPrints < 4 && Time.frameCount % 5 == 1) {
			dotPrints++;
			string s = "";
			foreach (SpriteRenderer r in loader.loaderSteps) s += " " + r.color.a.ToString("0.00", inv);
			Event("loader dots:" + s);
		}
	}

	static void PollSounds() {
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
			AudioClip was;
			bool known = playing.TryGetValue(a, out was);
			if (a.isPlaying && a.clip != null && (!known || was != a.clip)) Event("sound: " + a.clip.name);
			if (a.isPlaying) playing[a] = a.clip;
			else if (known) playing.Remove(a);
		}
	}

	static void PollFiles() {
		string dir = Engine.dataPath;
		if (dir == null || !Directory.Exists(dir)) return;
		foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) {
			DateTime t = File.GetLastWriteTimeUtc(f);
			DateTime old;
			if (files.TryGetValue(f, out old) && old == t) continue;
			files[f] = t;
			Event("file: " + Path.GetRelativePath(dir, f) + " (" + new FileInfo(f).Length + " bytes)");
		}
	}

	// The analytics stand-in keeps the events it was sent in a public static list.
	static void PollAnalytics() {
		List<string> sent = UnityEngine.Cloud.Analytics.UnityAnalytics.sent;
		// analyticsSeen is the index of the next unprinted event; the list is read as growing at
		// its end.
		for (; analyticsSeen < sent.Count; analyticsSeen++) Event("analytics: " + sent[analyticsSeen]);
	}

	static string HudButtons() {
		int hud = LayerMask.NameToLayer("HUD3D");
		List<string> names = new List<string>();
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
			if (c.enabled && c.gameObject.layer == hud) names.Add(c.gameObject.name);
		// Ordinal sorting keeps the button list in the same order from run to run.
		names.Sort(StringComparer.Ordinal);
		return string.Join(" ", names);
	}

	static object Field(object o, string name) {
		// Walks up the base types so private members of base classes are found; at each level a
		// field wins over a property, and null comes back when neither exists.
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(name, All);
			if (f != null) return f.GetValue(o);
			PropertyInfo p = t.GetProperty(name, All);
			if (p != null) return p.GetValue(o);
		}
		return null;
	}

	// ---- printing ----

	public static string Status() {
		string s = "[t=" + Time.time.ToString("0.00", inv) + " f=" + Time.frameCount + "]";
		if (Time.timeScale != 1) s += " timeScale=" + Time.timeScale.ToString("0.##", inv);
		GameManager gm = GameManager.sInst;
		// Without a GameManager the status tells only whether the loader is up.
		if (gm == null) return s + (Loader.sInst != null ? " loading" : " no scene");
		s += " game=" + gm.state + " view=" + gm.viewState;
		if (ToolHUDManager.sInst != null) s += " hud=" + Field(ToolHUDManager.sInst, "state");
		if (FlopAnimationManager.sInst != null) s += " flop=" + FlopAnimationManager.sInst.state;
		if (BingAnimationManager.sInst != null) s += " bing=" + BingAnimationManager.sInst.state;
		s += " tool=" + gm.fingerAction;
		DoughCutter dc = gm.playerDough != null ? gm.playerDough.GetComponent<DoughCutter>() : null;
		// The cookie count appears only when the player's dough carries a DoughCutter.
		if (dc != null) s += " cookies=" + dc.playerCookieCount;
		s += " burn=" + gm.howBurnt.ToString("0.00", inv);
		if (CameraSystem.sInst != null) s += " cam=" + CameraSystem.sInst.camTarget;
		return s;
	}

	static void Dump() {
		// A multi-line snapshot; watched values show what the last poll saw, not a fresh read.
		output.WriteLine("  time: " + Time.time.ToString("0.000", inv) + " unscaled " + Time.unscaledTime.ToString("0.000", inv) + " frame " + Time.frameCount + " timeScale " + Time.timeScale.ToString("0.##", inv));
		GameManager gm = GameManager.sInst;
		if (gm != null) {
			output.WriteLine("  game: " + gm.state + " for " + gm.stateTime.ToString("0.00", inv) + "s, view " + gm.viewState + ", tool " + gm.fingerAction + ", bing tool " + gm.bingFingerAction
				+ ", postBaking " + gm.postBaking + ", burnt " + gm.cookiesBurnt + ", eaten " + gm.eatCookieCount + ", photos " + gm.photosTaken + ", plays " + gm.playCount);
			DoughCutter dc = gm.playerDough != null ? gm.playerDough.GetComponent<DoughCutter>() : null;
			if (dc != null) output.WriteLine("  cookies: " + dc.playerCookieCount + " cut, howBurnt " + gm.howBurnt.ToString("0.00", inv));
		}
		if (ToolHUDManager.sInst != null)
			output.WriteLine("  hud: " + Field(ToolHUDManager.sInst, "state") + " -> " + Field(ToolHUDManager.sInst, "targetState") + " [" + HudButtons() + "]");
		if (CameraSystem.sInst != null) {
			Camera c = CameraSystem.sInst.mainCam;
			output.WriteLine("  camera: " + CameraSystem.sInst.camTarget + (CameraSystem.sInst.IsCameraMoving() ? " moving" : " still") + " at " + c.transform.position);
		}
		if (UIFader.sInst != null)
			output.WriteLine("  fader: " + (UIFader.IsFinished() ? "finished" : "fading") + ", alpha " + UIFader.sInst.GetComponent<UnityEngine.UI.Image>().color.a.ToString("0.00", inv));
		List<string> sounds = new List<string>();
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
			if (a.isPlaying && a.clip != null) sounds.Add(a.clip.name);
		output.WriteLine("  playing: " + (sounds.Count > 0 ? string.Join(", ", sounds) : "nothing"));
		output.WriteLine("  gui: debug menu " + (DebugMenu.activeMenu < 0 ? "closed" : "page " + DebugMenu.activeMenu) + "; drawn: " + (Engine.guiDrawn.Count > 0 ? string.Join(" ", Engine.guiDrawn) : "nothing"));
		foreach (Watched w in watches) output.WriteLine("  " + w.label + ": " + w.last);
		// Lists every known file, including those recorded by Reset, relative to the data path.
		output.WriteLine("  files: " + (files.Count > 0 ? string.Join(", ", new List<string>(files.Keys).ConvertAll(f => Path.GetRelativePath(Engine.dataPath, f))) : "none"));
	}
}
