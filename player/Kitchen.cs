// The Kitchen scene built in code: skeleton, shared helpers and the core objects (game manager, main camera, fader, audio).
using UnityEngine;

public static partial class Kitchen {
	/// <summary>
	/// Shared by every builder and watch: BuildCore assigns it first, and the other builders and
	/// Wire fill in or read its fields.
	/// </summary>
	public static GameManager gm;

	public static void Build() {
		// BuildCore must run first, because it creates gm, which the later builders write into;
		// Wire runs last because it links objects that different builders made.
		BuildCore(); BuildCast(); BuildDough(); BuildHud();
		Wire();
	}

	public static GameObject Obj(string name, GameObject parent = null) {
		return Obj(name, parent, Vector3.zero);
	}

	/// <summary>
	/// The parent is set before localPosition, so localPos is measured from the parent; with no
	/// parent it is a world position.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent, Vector3 localPos) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = localPos;
		return go;
	}

	/// <summary>
	/// The collider keeps its default centre, so a size of (2, 2.4, 1.2) spans one unit either way
	/// in x around localPos.
	/// </summary>
	public static GameObject Box(string name, GameObject parent, Vector3 localPos, Vector3 size, string layer = "Default", string tag = "Untagged") {
		GameObject go = Obj(name, parent, localPos);
		go.layer = LayerMask.NameToLayer(layer);
		go.tag = tag;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	public static Material Mat(string name) {
		Material m = new Material(Shader.Find("Diffuse"));
		m.name = name;
		return m;
	}

	public static AnimationCurve Linear01() {
		return AnimationCurve.Linear(0f, 0f, 1f, 1f);
	}

	public static Animator Anim(GameObject go, RuntimeAnimatorController ctl) {
		Animator a = go.AddComponent<Animator>();
		a.runtimeAnimatorController = ctl;
		return a;
	}

	public static GameObject Prefab(string name) {
		GameObject go = new GameObject(name);
		Engine.MakePrefab(go);
		return go;
	}

	// Camera marks in eCameraTarget order: camera position, then the point it looks at. Marks the
	// game pans between slowly (intro, cut moment, oven zoom) lie close together.
	static readonly Vector3[,] marks = {
		{ new Vector3(0, 8, -8), Vector3.zero },						// ECT_TABLE
		{ new Vector3(0, 9, -9.5f), new Vector3(0, 0, 1) },				// ECT_FULL
		{ new Vector3(-5, 3, -2), new Vector3(-8, 1, 4) },				// ECT_OVEN
		{ new Vector3(0, 7, -7), Vector3.zero },						// ECT_COOKIE
		{ new Vector3(2.5f, 7, -6.5f), new Vector3(4.6f, 0, -0.4f) },	// ECT_TRAY
		{ new Vector3(-6.5f, 2, 0), new Vector3(-8, 1, 4) },			// ECT_OVEN_CLOSE
		{ new Vector3(0, 3, 2.5f), new Vector3(0, 0.3f, 6) },			// ECT_PRESENTATION_CLOSE
		{ new Vector3(0, 6, -3), new Vector3(0, 0.5f, 5) },				// ECT_PRESENTATION_FULL
		{ new Vector3(0, 12, -11), new Vector3(0, 3, 1) },				// ECT_INTRO_HIGH_START
		{ new Vector3(0, 10.5f, -10.5f), new Vector3(0, 1.5f, 1) },		// ECT_INTRO_LOGO
		{ new Vector3(-5.8f, 2.4f, -0.9f), new Vector3(-8, 1, 4) },		// ECT_OVEN_FAR
		{ new Vector3(0, 8.3f, -8.7f), new Vector3(0, 0, 0.8f) },		// ECT_FULL_CLOSE
		{ new Vector3(-2, 4, -3), new Vector3(-3, 0.5f, 1) },			// ECT_TRAY_RESULT
		{ new Vector3(0, 8.7f, -9.2f), new Vector3(0, 0, 1) },			// ECT_CUT_MOMENT
	};

	static void BuildCore() {
		GameObject gmObj = Obj("GameManager");
		gm = gmObj.AddComponent<GameManager>();
		gmObj.AddComponent<CreatePlaneObject>();
		gmObj.AddComponent<DebugMenu>();
		gmObj.AddComponent<HUDFPS>();
		gmObj.AddComponent<TouchDebug>();
		gm.icingColours = new Color32[] {
			new Color32(255, 255, 255, 255), new Color32(255, 120, 170, 255), new Color32(120, 180, 255, 255),
			new Color32(255, 230, 90, 255), new Color32(140, 220, 110, 255), new Color32(180, 120, 230, 255) };
		gm.timeToChangeBingAction = 30;
		gm.timeToChangeAction = 60;
		gm.framerateSizeScale = 1;

		// The camera starts on row 1 of marks (ECT_FULL), positioned and then turned to that row's
		// look-at point.
		GameObject camObj = Obj("Main Camera", null, marks[1, 0]);
		camObj.tag = "MainCamera";
		Camera cam = camObj.AddComponent<Camera>();
		// Everything is drawn except the HUD3D and LoaderOverlay layers.
		cam.cullingMask = ~((1 << LayerMask.NameToLayer("HUD3D")) | (1 << LayerMask.NameToLayer("LoaderOverlay")));
		camObj.transform.LookAt(marks[1, 1]);
		CameraSystem cs = camObj.AddComponent<CameraSystem>();
		cs.mainCam = cam;
		cs.cameraTime = 0.5f;
		cs.cameraMaxSpeed = 1;
		GameObject markRoot = Obj("CameraMarks");
		// The loop reads marks[i, 0] and marks[i, 1] for each enum value below ECT_NUM, so marks
		// needs one row per eCameraTarget value, in enum order.
		int n = (int)CameraSystem.eCameraTarget.ECT_NUM;
		cs.cameraMarks = new CameraSystem.CameraMark[n];
		for (int i = 0; i < n; i++) {
			string t = ((CameraSystem.eCameraTarget)i).ToString();
			cs.cameraMarks[i].target = (CameraSystem.eCameraTarget)i;
			cs.cameraMarks[i].cameraPos = Obj(t + "_Pos", markRoot, marks[i, 0]);
			cs.cameraMarks[i].cameraTarget = Obj(t + "_Target", markRoot, marks[i, 1]);
		}
		// The last mark the camera stood on, its target's or one it was set on at once (which
		// another target can replace in the same frame, before any arrival).
		string onMark = "none";
		Vector3 lastPos = cam.transform.position;
		Session.Watch("camera on mark", delegate {
			// A move of more than 1 unit between two watch calls (squared distance over 1) counts
			// as a jump, such as the camera being set on a mark at once.
			bool jumped = (cam.transform.position - lastPos).sqrMagnitude > 1;
			lastPos = cam.transform.position;
			// After a jump, any mark within about 0.03 units (squared 0.001) is reported;
			// otherwise only the mark of the current camTarget can replace onMark, so a camera
			// still panning keeps the last name.
			foreach (CameraSystem.CameraMark m in cs.cameraMarks)
				if ((jumped || m.target == cs.camTarget) && (m.cameraPos.transform.position - cam.transform.position).sqrMagnitude < 0.001f)
					onMark = m.target.ToString();
			return onMark;
		});

		GameObject canvas = Obj("Canvas");
		canvas.layer = LayerMask.NameToLayer("UI");
		canvas.AddComponent<Canvas>();
		gm.canvas = canvas;
		GameObject faderObj = Obj("Fader", canvas);
		faderObj.layer = canvas.layer;
		faderObj.AddComponent<CanvasRenderer>();
		faderObj.AddComponent<UnityEngine.UI.Image>();
		UIFader fader = faderObj.AddComponent<UIFader>();
		fader.fadeTime = 0.5f;
		// Two curves and two colours are given, one per fade entry.
		fader.fadeStyle = new AnimationCurve[] { Linear01(), Linear01() };
		fader.colours = new Color[] { Color.black, Color.white };

		Obj("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

		GameObject audio = Obj("Audio");
		audio.AddComponent<VoiceData>();
		ConversationManager conv = audio.AddComponent<ConversationManager>();
		conv.minIdleTime = 4;
		conv.maxIdleTime = 8;
		SoundManager sm = audio.AddComponent<SoundManager>();
		sm.sfx = new SoundManager.SoundSfx[] {
			Sfx(audio, SoundManager.eSfx.SFX_ROLLING_HAPPY, "SFX/RollDough_00"),
			Sfx(audio, SoundManager.eSfx.SFX_ROLLING_SAD, "SFX/RollDough_01") };
		SoundManager.SoundMusic music = new SoundManager.SoundMusic();
		music.track = SoundManager.eMusic.MUSIC_MAIN;
		music.sound = Source(audio, "Music/BB_061_EP158_IceCream_MC6");
		// Only the music loops; every source made by Source has playOnAwake off, so nothing sounds
		// until SoundManager plays it.
		music.sound.loop = true;
		sm.music = new SoundManager.SoundMusic[] { music };
	}

	static SoundManager.SoundSfx Sfx(GameObject parent, SoundManager.eSfx id, string clip) {
		SoundManager.SoundSfx s = new SoundManager.SoundSfx();
		s.sfx = id;
		s.sound = Source(parent, clip);
		return s;
	}

	static AudioSource Source(GameObject parent, string clip) {
		// The object is named from the text after the first '/': "SFX/RollDough_00" gives
		// "Source_RollDough_00"; with no '/', IndexOf returns -1 and the whole path is used.
		AudioSource src = Obj("Source_" + clip.Substring(clip.IndexOf('/') + 1), parent).AddComponent<AudioSource>();
		// The clip is loaded by its path under a Resources folder.
		src.clip = Resources.Load<AudioClip>(clip);
		src.playOnAwake = false;
		return src;
	}

	// Links between objects of different builders, made once all four have run.
	static void Wire() {
		// This reads gm.playerDough, which is filled in by a builder that runs after BuildCore, so
		// the link has to wait until Wire.
		gm.GetComponent<TouchDebug>().dough = gm.playerDough.gameObject;
		// CastClipName reports "none" while the timer object is inactive, which is how
		// BuildBakeProps leaves it.
		Session.Watch("chickie timer", delegate { return CastClipName(gm.chickieTimer, 0); });
		Session.Watch("cookies follow", delegate {
			string s = "";
			foreach (GameObject c in gm.playerDough.GetComponent<DoughCutter>().cookies)
				s += " " + (c && c.GetComponent<ObjectTracker>().trackedObject ? c.GetComponent<ObjectTracker>().trackedObject.name : "-");
			return s.Trim();
		});
	}
}
