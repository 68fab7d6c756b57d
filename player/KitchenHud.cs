// The Kitchen scene built in code: the 3D HUD (ToolHUDManager, its panels and named buttons) and the parents' text pages.
using System.Collections.Generic;
using UnityEngine;

public static partial class Kitchen {
	// Materials shared by every ButtonSelectorController (a Wub): index 0 unselected, 1 selected.
	static Material[] hudBorderStates, hudMainStates, hudGlowStates;
	static List<GameObject> hudSelectors;

	// The HUD sits far behind the kitchen, looking along +z. ToolHUDManager moves the panels in
	// world space: the side panels to x = -/+ the left screen edge, the middle panel to y = 0 at
	// rest (20 below when hidden), so the camera is centred on x = 0, y = 0. It is orthographic
	// so the left-edge raycast in ToolHUDManager.Start gives the same x at any depth.
	static void BuildHud() {
		hudBorderStates = new Material[] { Mat("hudBorder"), Mat("hudBorderSelected") };
		hudMainStates = new Material[] { Mat("hudMain"), Mat("hudMainSelected") };
		hudGlowStates = new Material[] { Mat("hudGlow"), Mat("hudGlowSelected") };
		hudSelectors = new List<GameObject>();

		GameObject hud = Obj("HUDCamera", null, new Vector3(0f, 0f, -100f));
		hud.layer = LayerMask.NameToLayer("HUD3D");
		Camera cam = hud.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 5f;
		cam.cullingMask = LayerMask.GetMask("HUD3D", "LoaderOverlay");

		ToolHUDManager thm = hud.AddComponent<ToolHUDManager>();
		thm.HUDCamera = cam;
		thm.slideIn = Linear01();
		thm.slideOut = Linear01();
		thm.slideInAux = Linear01();
		thm.slideOutAux = Linear01();
		thm.transitionSpeed = 1f;

		// Panels start hidden (slide offset 0); ToolHUDManager.Reset places them again.
		GameObject left = HudPanel("sideLeft", hud, new Vector3(-10f, 0f, 10f));
		GameObject right = HudPanel("sideRight", hud, new Vector3(10f, 0f, 10f));
		GameObject middle = HudPanel("sideMiddle", hud, new Vector3(0f, -20f, 10f));
		thm.sideLeft = left;
		thm.sideRight = right;
		thm.sideMiddle = middle;

		// Left column (x 1 in from the screen edge), right column (x 1 in), six rows.
		const float L = 1f, R = -1f;
		float[] row = { 3.5f, 2.1f, 0.7f, -0.7f, -2.1f, -3.5f };

		// Main menu: Play in the middle, the parents' button (hold 3 s) bottom right.
		HudBackdrop("screen_MainMenu", middle);
		HudButton("feature_MainMenuPlay", middle, new Vector3(0f, -1f, 0f), new Vector3(2f, 2f, 0.2f));
		GameObject parents = HudButton("feature_MainMenuParents", right, new Vector3(-1.5f, -3.8f, 0f), new Vector3(2.4f, 0.8f, 0.2f));
		GameObject parentsText = Obj("mainMenuParentsText", parents, new Vector3(0f, 0f, -0.15f));
		parentsText.layer = hud.layer;
		TextMesh tm = parentsText.AddComponent<TextMesh>();
		tm.text = "Parents";
		tm.color = Color.white;

		// Parents' area: three page buttons in the middle, Back top left.
		HudBackdrop("screen_Parents", middle);
		HudButton("feature_ParentsPrivacyPolicy", middle, new Vector3(0f, 1.4f, 0f), new Vector3(3f, 1f, 0.2f));
		HudButton("feature_ParentsCredits", middle, new Vector3(0f, 0f, 0f), new Vector3(3f, 1f, 0.2f));
		HudButton("feature_ParentsEULA", middle, new Vector3(0f, -1.4f, 0f), new Vector3(3f, 1f, 0.2f));
		HudButton("feature_ParentsBack", left, new Vector3(L, row[0], 0f));

		// Bing button (down menu) top right.
		GameObject bingButton = HudButton("feature_BingButton", right, new Vector3(R, row[0], 0f));
		HudPulse(bingButton);

		// Tool menu before baking: tools on the left, more dough and bake on the right.
		// ToolHUDManager never shows or hides tool_Cutter (it is in no set), so it rides on the
		// rolling pin button and shows with the dough tools.
		HudSelector(HudButton("tool_Hands", left, new Vector3(L, row[1], 0f)));
		GameObject rollingPin = HudSelector(HudButton("tool_RollingPin", left, new Vector3(L, row[2], 0f)));
		HudSelector(HudButton("tool_Cutter", rollingPin, new Vector3(0f, row[3] - row[2], 0f)));
		GameObject cookieCutter = HudSelector(HudButton("tool_CookieCutter", left, new Vector3(L, row[4], 0f)));
		HudPulse(cookieCutter);
		HudButton("feature_MoreDough", right, new Vector3(R, row[2], 0f));
		HudButton("feature_Bake", right, new Vector3(R, row[3], 0f));

		// Tool menu after baking: decorations on the left, next cookie / presentation on the right.
		HudSelector(HudButton("deco_Icing", left, new Vector3(L, row[1], 0f)));
		HudSelector(HudButton("deco_Shakers", left, new Vector3(L, row[2], 0f)));
		HudSelector(HudButton("deco_Healthy", left, new Vector3(L, row[3], 0f)));
		HudSelector(HudButton("deco_Sweets", left, new Vector3(L, row[4], 0f)));
		HudButton("feature_Presentation", right, new Vector3(R, row[5], 0f));

		// Presentation: photo, eat, view swap (and the unused swap cookie) on the right, restart
		// and the unused back on the left.
		HudButton("feature_Photo", right, new Vector3(R, row[1], 0f));
		GameObject eat = HudButton("feature_Eat", right, new Vector3(R, row[2], 0f));
		HudPulse(eat);
		HudButton("feature_ViewSwap", right, new Vector3(R, row[3], 0f));
		HudButton("feature_SwapCookie", right, new Vector3(R, row[4], 0f));
		HudButton("feature_Restart", left, new Vector3(L, row[5], 0f));
		HudButton("feature_Back", left, new Vector3(L, row[0], 0f));
		HudButton("feature_PhotoFinish", right, new Vector3(R, row[5], 0f));

		// Restart question in the middle.
		HudBackdrop("screen_Restart", middle);
		HudButton("feature_RestartYes", middle, new Vector3(-1.5f, 0f, 0f), new Vector3(2f, 2f, 0.2f));
		HudButton("feature_RestartNo", middle, new Vector3(1.5f, 0f, 0f), new Vector3(2f, 2f, 0.2f));

		// Down-menu choices, in the left column in the order of ToolHUDManager's sets.
		string[] cutters = { "tool_Cutter_Circle", "tool_Cutter_BunnyHead", "tool_Cutter_Star", "tool_Cutter_BunnyFull", "tool_Cutter_Heart", "tool_Cutter_Flower" };
		for (int i = 0; i < cutters.Length; i++) HudSelector(HudButton(cutters[i], left, new Vector3(L, row[i], 0f)));
		for (int i = 0; i < 6; i++) HudSelector(HudButton("deco_icingCol0" + (i + 1) + "Frame", left, new Vector3(L, row[i], 0f)));
		string[] healthy = { "deco_Strawberries", "deco_Raisins", "deco_Blueberries", "deco_Carrot" };
		for (int i = 0; i < healthy.Length; i++) HudSelector(HudButton(healthy[i], left, new Vector3(L, row[i + 1], 0f)));
		for (int i = 0; i < 4; i++) HudSelector(HudButton("deco_Sweet_0" + (i + 1), left, new Vector3(L, row[i + 1], 0f)));
		string[] sprinkles = { "deco_shakerFrame100s", "deco_shakerFrame100sChoc", "deco_shakerFrameSilverBalls", "deco_shakerFrameMultiBalls" };
		for (int i = 0; i < sprinkles.Length; i++) HudSelector(HudButton(sprinkles[i], left, new Vector3(L, row[i + 1], 0f)));

		// Rolling pin alert (faded by ObjectFader, which hides it in its Awake): top middle, not a button.
		GameObject alert = Obj("RollingPinAlert", middle, new Vector3(0f, 3.5f, 0f));
		alert.layer = hud.layer;
		alert.AddComponent<MeshRenderer>().material = Mat("rollingPinAlert");
		alert.AddComponent<ObjectFader>();

		BuildTextPages();

		Session.Watch("hud picked", HudPicked);
		Session.Watch("parents page", ParentsPage);
		Session.Watch("cutter alert", delegate { return cookieCutter.GetComponent<PeriodicFX>().enabled ? "on" : "off"; });
		Session.Watch("tool picked", delegate {
			return ToolManager.sInst == null ? "none" : gm.fingerAction + " index " + gm.fingerActionIndex[(int)gm.fingerAction] + ", ToolManager " + ToolManager.sInst.currentTool;
		});
	}

	// The selector buttons that show their selected look (Wub doubles the shadow's offset).
	static string HudPicked() {
		string s = "";
		foreach (GameObject b in hudSelectors)
			if (b.FindChild("shadowOverlay").transform.localPosition.x > 0.06f) s += (s.Length > 0 ? " " : "") + b.name;
		return s.Length > 0 ? s : "none";
	}

	// The text page on show, and whether the loader behind the parents' area is blurred.
	static string ParentsPage() {
		string s = "none";
		TextPageController tpc = TextPageController.sInst;
		if (tpc != null && tpc.PageActive())
			foreach (GameObject p in tpc.pages)
				if (p.activeSelf) s = p.name;
		if (Loader.sInst != null) s += ", loader blur " + (Loader.sInst.blurOverlay.color.a > 0f ? "on" : "off");
		return s;
	}

	static GameObject HudPanel(string name, GameObject hud, Vector3 localPos) {
		GameObject go = Obj(name, hud, localPos);
		go.layer = hud.layer;
		return go;
	}

	static GameObject HudBackdrop(string name, GameObject panel) {
		GameObject go = Obj(name, panel, new Vector3(0f, 0f, 1f));
		go.layer = panel.layer;
		go.AddComponent<MeshRenderer>().material = Mat(name);
		return go;
	}

	static GameObject HudButton(string name, GameObject parent, Vector3 localPos) {
		return HudButton(name, parent, localPos, new Vector3(1.2f, 1.2f, 0.2f));
	}

	// The collider sits on the named object itself: PressedButton compares the hit object.
	static GameObject HudButton(string name, GameObject parent, Vector3 localPos, Vector3 size) {
		return Box(name, parent, localPos, size, "HUD3D");
	}

	// ButtonSelectorController is a Wub: it needs children "mainSelection" (three material slots:
	// border, main, glow) and "shadowOverlay", and two-entry state material arrays.
	static GameObject HudSelector(GameObject button) {
		GameObject main = Obj("mainSelection", button);
		main.layer = button.layer;
		main.AddComponent<MeshRenderer>().materials = new Material[] { hudBorderStates[0], hudMainStates[0], hudGlowStates[0] };
		GameObject shadow = Obj("shadowOverlay", button);
		shadow.layer = button.layer;
		shadow.AddComponent<MeshRenderer>().material = Mat("hudShadow");

		ButtonSelectorController bsc = button.AddComponent<ButtonSelectorController>();
		bsc.borderSelectionStates = hudBorderStates;
		bsc.mainSelectionStates = hudMainStates;
		bsc.mainSelectionGlowStates = hudGlowStates;
		hudSelectors.Add(button);
		return button;
	}

	// A gentle pulse, off until the game enables it.
	static void HudPulse(GameObject button) {
		PeriodicFX fx = button.AddComponent<PeriodicFX>();
		fx.scaleAnim = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1.5f), new Keyframe(1f, 1f));
		fx.scale = 0.2f;
		fx.duration = 0.6f;
		fx.timeIntervalBefore = 1.5f;
		fx.enabled = false;
	}

	// The parents' text pages: a scroll view faded by a CanvasGroup, drawn by its own camera.
	// Active at load (TextPageController.Start hides it).
	static void BuildTextPages() {
		GameObject camObj = Obj("PageCamera", null, new Vector3(0f, 0f, -200f));
		Camera pageCam = camObj.AddComponent<Camera>();
		pageCam.cullingMask = 1 << LayerMask.NameToLayer("UI");

		GameObject go = Obj("TextPages");
		go.layer = LayerMask.NameToLayer("UI");
		go.AddComponent<CanvasGroup>();
		go.AddComponent<UnityEngine.UI.ScrollRect>();
		TextPageController tpc = go.AddComponent<TextPageController>();
		tpc.pageCamera = pageCam;
		tpc.fadeSpeed = 4f;
		string[] names = { "page_PrivacyPolicy", "page_Credits", "page_EULA" };
		tpc.pages = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++) {
			GameObject page = Obj(names[i], go);
			page.layer = go.layer;
			page.AddComponent<RectTransform>();
			tpc.pages[i] = page;
		}
	}
}
