// The Kitchen scene built in code: the table, the player's and Bing's dough, the finger input, the tools, cutters, icing tubes, shakers and the sprinkle pools.
using UnityEngine;

public static partial class Kitchen {
	// The player's dough: a 128 x 128 grid, 3 x 3 units, flat on the table at the origin.
	// Grid (gx, gy) lies at world (gx * 3/128 - 1.5, height, gy * 3/128 - 1.5): grid x runs along
	// world x (right on screen), grid y along world z (away from the main camera, up on screen).
	public const int doughGrid = 128;
	public const float doughSize = 3f;

	static readonly string[] cutterNames = { "Circle", "BunnyHead", "Star", "BunnyFull", "Heart", "Flower" };

	static void BuildDough() {
		int doughLayer = LayerMask.NameToLayer("Dough");

		// The table top is the plane y = 0; the dough's own collider lies on it, so the table's top
		// sits a millimetre lower and a ray on the dough hits the dough first.
		GameObject table = Box("Table", null, new Vector3(0, -0.006f, 0), new Vector3(40, 0.01f, 40), "Table", "Table");

		GameObject fdObj = Obj("FingerDrag");
		FingerDrag fd = fdObj.AddComponent<FingerDrag>();
		// A frame's push moves |velocity| of height one cell on (DoughModifierFn), and a finger's
		// velocity is its travel in cells times the strength times 60 dt: at the code's 0.005 the
		// dough (~0.07 high) under a finger's centre moved at a seventh of its speed, at 0.02 at four
		// sevenths. A one-cell cutter wheel cut only where the stroke passed a vertex (its push fades
		// out a quarter of its radius from the line); two cells cut a groove.
		fd.fingerSize = 6;
		fd.cutFingerSize = 2;
		fd.cutFingerStrength = 10;
		fd.fingerExtendedSize = 5;
		fd.maxFingersTilExtended = 4;
		fd.fingerStrength = 0.02f;
		fd.emptyFingerScale = 2;
		fd.maxFingers = 16;
		// Indexed by eFingerTool; a negative start turns the velocity limit off for that tool.
		fd.limiter = new FingerDrag.VelLimiter[(int)GameManager.eFingerTool.EFA_NUM];
		for (int i = 0; i < fd.limiter.Length; i++)
			fd.limiter[i] = Limiter(-1, 1, 1);
		fd.limiter[(int)GameManager.eFingerTool.EFA_FINGERS] = Limiter(100, 200, 0.3f);
		fd.limiter[(int)GameManager.eFingerTool.EFA_ICING] = Limiter(100, 300, 0.3f);

		GameObject pd = Obj("PlayerDough");
		pd.tag = "Dough";
		pd.layer = doughLayer;
		DoughManager pdm = TableDough(pd, "", doughSize);
		pdm.fingerDrag = fd;

		DoughCutter dc = pd.AddComponent<DoughCutter>();
		// A cookie is 32 of the dough's 128 cells across (its own grid 31), so the icing brush
		// (DoughModifier.icingThicknessFrac of the cookie grid) reaches 0.8 cells from the finger.
		dc.baseCutterScale = 32;
		dc.cutters = new Texture2D[cutterNames.Length];
		for (int i = 0; i < cutterNames.Length; i++)
			dc.cutters[i] = CutterMask("CutterMask_" + cutterNames[i]);
		dc.cookieMaterial = Mat("CookieMat");
		dc.cookieMaterial.SetTextureOffset("_SidewaysTexture", Vector2.zero);
		dc.cookieMaterial.SetFloat("_Bakedness", 0);
		dc.cookieColour = Linear01();
		dc.cookieBurnt = Linear01();
		// Cut cookies wait on the tray (left of Bing's cookie on it), go into the oven and out on
		// Flop's tray, onto Flop's rack, then wait on the cooling rack to be decorated.
		dc.cookieTrayTargets = Targets("CookieTrayTarget", gm.cookieTray, -0.55f, 0.05f);
		dc.coolingRackTargets = Targets("CoolingRackTarget", gm.coolingRack, -0.5f, 0.5f);
		dc.flopsTrayTargets = Targets("FlopsTrayTarget", flopTray, -0.5f, 0.5f);
		dc.flopsCoolingRackTargets = Targets("FlopsCoolingRackTarget", flopRack, -0.5f, 0.5f);

		// Bing's dough in front of Bing; it takes no touches, so it stays off the Dough and Table layers.
		GameObject bd = Obj("BingDough", null, new Vector3(3, 0, 0.8f));
		DoughManager bdm = TableDough(bd, "Bing", 1.5f);
		bdm.bingDough = true;

		gm.playerDough = pdm;
		gm.bingDough = bdm;
		gm.fingerDrag = fd;

		// The tools are placed in the dough's local space, so their parent sits where the dough
		// is; it is not the dough itself, which is hidden after baking while the tools go on.
		GameObject tools = Obj("Tools");
		ToolManager tm = Obj("ToolManager").AddComponent<ToolManager>();
		int n = (int)GameManager.eFingerTool.EFA_NUM;
		tm.tools = new GameObject[n];
		tm.toolPositionLerp = new float[n];
		tm.toolRotationLerp = new float[n];
		for (int i = 0; i < n; i++) {
			tm.toolPositionLerp[i] = 0.3f;
			tm.toolRotationLerp[i] = 0.2f;
		}
		tm.cookieCutHoldTime = 0.6f;
		tm.cookieCutDriftLimit = 2;
		tm.holdMoveScale = 0.2f;
		tm.holdCutScale = 0.5f;
		tm.rollThreshold = 2;

		tm.tools[(int)GameManager.eFingerTool.EFA_CUT] = Tool("CutWheel", tools);
		tm.tools[(int)GameManager.eFingerTool.EFA_ROLLING_PIN] = Tool("RollingPin", tools);

		// One cookie is 32 of the 128 cells: 3 * 32 / 128 units across.
		float cookieWidth = doughSize * dc.baseCutterScale / doughGrid;
		tm.cutters = new GameObject[cutterNames.Length];
		for (int i = 0; i < cutterNames.Length; i++)
			tm.cutters[i] = Cutter("Cutter_" + cutterNames[i], tools, cookieWidth);
		tm.tools[(int)GameManager.eFingerTool.EFA_COOKIE_CUTTER] = tm.cutters[3];

		tm.icingTubes = new GameObject[6];
		for (int i = 0; i < tm.icingTubes.Length; i++)
			tm.icingTubes[i] = Tool("IcingTube_" + i, tools);
		tm.tools[(int)GameManager.eFingerTool.EFA_ICING] = tm.icingTubes[0];

		// The shaker: its mesh is swapped for the picked one, its "Shake" clip starts and stops the
		// shaking, and the sprinkles leave from the holes above it.
		GameObject shakerTool = Tool("ShakerTool", tools);
		shakerTool.AddComponent<MeshFilter>().mesh = new Mesh();
		shakerTool.AddComponent<ShakerTrigger>();
		RuntimeAnimatorController shakeCtl = new RuntimeAnimatorController("ShakerController");
		shakeCtl.State("Idle", 1f, true);
		shakeCtl.State("Shake", 0.6f).Event(0.05f, "StartShaking").Event(0.55f, "StopShake").Then("Idle");
		tm.shakerAnim = Anim(shakerTool, shakeCtl);
		tm.shakerRootObject = shakerTool;
		tm.tools[(int)GameManager.eFingerTool.EFA_SPRINKLES] = shakerTool;

		GameObject shakerMeshes = Obj("ShakerMeshes");
		string[] shakerNames = { "100s", "100sChoc", "SilverBalls", "MultiBalls" };
		tm.shakers = new GameObject[shakerNames.Length];
		for (int i = 0; i < shakerNames.Length; i++) {
			tm.shakers[i] = Obj("ShakerMesh_" + shakerNames[i], shakerMeshes);
			Mesh m = new Mesh();
			m.name = "Shaker_" + shakerNames[i];
			tm.shakers[i].AddComponent<MeshFilter>().mesh = m;
		}

		GameObject shakerObj = Obj("Shaker");
		Shaker sh = shakerObj.AddComponent<Shaker>();
		sh.table = table;
		// Table decorations this near the dough's centre fade when a cookie is set down there
		// (Shaker.FadeNearbyTableDecorations): the cookie's half-width and a margin.
		gm.cookieRadius = 0.7f * cookieWidth;
		sh.shakerPool = Obj("ShakerPool", shakerObj);
		sh.maxTotalSprinkles = 100;
		sh.sprinklePoints = new GameObject[] {
			Obj("SprinklePoint_0", shakerTool, new Vector3(-0.04f, 0.6f, 0)),
			Obj("SprinklePoint_1", shakerTool, new Vector3(0.04f, 0.6f, 0)),
			Obj("SprinklePoint_2", shakerTool, new Vector3(0, 0.6f, 0.04f)) };
		sh.hundredsFX = Obj("HundredsFX", shakerTool, new Vector3(0, 0.6f, 0)).AddComponent<ParticleSystem>();
		sh.hundredsFXChoc = Obj("HundredsFXChoc", shakerTool, new Vector3(0, 0.6f, 0)).AddComponent<ParticleSystem>();
		sh.sprinkleRate = new float[(int)Shaker.eSprinkles.ES_NUM];
		for (int i = 0; i < sh.sprinkleRate.Length; i++)
			sh.sprinkleRate[i] = i <= (int)Shaker.eSprinkles.ES_SPRINKLES04 ? 30 : 10;

		sh.hundredsPrefabs = new GameObject[] { Sprinkle("Sprinkle_100s") };
		sh.hundredsPrefabsChoc = new GameObject[] { Sprinkle("Sprinkle_100sChoc") };
		sh.ballsSilverPrefabs = new GameObject[] { Sprinkle("Sprinkle_SilverBall") };
		sh.ballsMultiPrefabsChoc = new GameObject[] { Sprinkle("Sprinkle_MultiBall") };
		sh.strawberryPrefabs = new GameObject[] { Piece("Piece_Strawberry") };
		sh.raisinsPrefabs = new GameObject[] { Piece("Piece_Raisin") };
		sh.blueberriesPrefabs = new GameObject[] { Piece("Piece_Blueberry") };
		sh.carrotChunksPrefabs = new GameObject[] { Piece("Piece_Carrot") };
		sh.chocChipPrefabs = new GameObject[] { Piece("Piece_ChocChip") };
		sh.whiteChocChipPrefabs = new GameObject[] { Piece("Piece_WhiteChocChip") };
		sh.chocButtonPrefabs = new GameObject[] { Piece("Piece_ChocButton") };
		sh.whiteButtonPrefabs = new GameObject[] { Piece("Piece_WhiteButton") };
		sh.cherryPrefabs = new GameObject[] { Piece("Piece_Cherry") };

		Session.Watch("dough", DoughMeasure);
		Session.Watch("cut cookies", CutCookies);
		Session.Watch("decorations", DecorationMeasure);
		Session.Watch("cookies decorated", CookiesDecorated);
	}

	// A dough on the table, size units square, that makes its mesh at startup.
	static DoughManager TableDough(GameObject go, string matPrefix, float size) {
		DoughManager dm = go.AddComponent<DoughManager>();
		dm.isCookie = false;
		dm.createDoughOnStartup = true;
		dm.doughMat = Mat(matPrefix + "DoughMat");
		dm.icingMat = Mat(matPrefix + "IcingMat");
		dm.baseWidth = doughGrid;
		dm.baseHeight = doughGrid;
		dm.sizeX = size;
		dm.sizeY = size;
		return dm;
	}

	// The player's dough: summed and peak height of its grid, the cells it covers, the empty cells
	// between dough in the same row (a cut groove, a cookie's hole), its centre of mass in grid
	// cells, how far it was rolled and pushed, and its velocities that are not a number.
	static string DoughMeasure() {
		DoughModifier m = gm.playerDough.doughDMod;
		if (m == null || m.meshWidthV == 0) return "none";
		float total = 0, peak = 0, cx = 0, cy = 0;
		int area = 0, gaps = 0, w = m.meshWidthV;
		for (int y = 0; y < m.h0.Length / w; y++) {
			int first = -1, last = -1;
			for (int x = 0; x < w; x++) {
				float h = m.h0[y * w + x];
				if (h > 0) {
					total += h;
					cx += h * x;
					cy += h * y;
					if (h > peak) peak = h;
				}
				if (h > 0.001f) {
					area++;
					if (first < 0) first = x;
					last = x;
				}
			}
			if (first >= 0) gaps += last - first + 1;
		}
		gaps -= area;
		int nan = 0;
		foreach (float[] vel in new[] { m.vel0, m.vel1 })
			foreach (float v in vel)
				if (float.IsNaN(v)) nan++;
		if (total > 0) {
			cx /= total;
			cy /= total;
		}
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		return "total " + total.ToString("0.00", inv) + " peak " + peak.ToString("0.000", inv) + " area " + area + " gaps " + gaps
			+ " centre (" + cx.ToString("0.0", inv) + "," + cy.ToString("0.0", inv) + ")"
			+ " rolled " + m.doughRollingAmount.ToString("0.0", inv) + " pushed " + m.doughPushingAmount.ToString("0.0", inv) + " nan " + nan;
	}

	// The player's two cookies: hidden, or shown and on the place it follows, with the dough it holds.
	static string CutCookies() {
		string s = "";
		foreach (GameObject c in gm.playerDough.GetComponent<DoughCutter>().cookies) {
			if (c == null) return "none";
			GameObject on = c.GetComponent<ObjectTracker>().trackedObject;
			DoughModifier m = c.GetComponent<DoughManager>().doughDMod;
			float total = 0;
			if (m != null && m.h0 != null)
				foreach (float h in m.h0) total += h;
			s += (s.Length > 0 ? ", " : "") + c.name + (!c.activeSelf ? " hidden"
				: " shown" + (on != null && (c.transform.position - on.transform.position).sqrMagnitude < 1e-6f ? " on " + on.name : " off its place"))
				+ " dough " + total.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}
		return s;
	}

	// The cookie being decorated: its icing (vertices coloured away from white, the colour furthest
	// from white, and the icing's summed height), what was shaken or placed on it, and what lies on
	// the table (and how much of that lies within cookieRadius of where the cookies are set down).
	static string DecorationMeasure() {
		DoughManager d = gm.activeDough;
		if (d == null || d == gm.playerDough || d.icingDMod == null || d.icingDMod.meshWidthV == 0) return "none";
		int coloured = 0, deepest = 0;
		Color32 deep = new Color32(255, 255, 255, 255);
		foreach (Color32 c in d.icingDMod.cols) {
			if (c.r != 255 || c.g != 255 || c.b != 255) coloured++;
			if (765 - c.r - c.g - c.b > deepest) {
				deepest = 765 - c.r - c.g - c.b;
				deep = c;
			}
		}
		float icing = 0;
		foreach (Vector3 v in d.icingDMod.verts)
			if (v.y > 0) icing += v.y;
		int near = 0;
		for (PoolObject p = Shaker.sInst.tableChunkPool.poolRoot; p != null; p = p.next)
			if ((p.transform.position - gm.playerDough.transform.position).sqrMagnitude <= gm.cookieRadius * gm.cookieRadius) near++;
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		return d.name + " icing " + coloured + " coloured (deepest " + deep.r.ToString("x2") + deep.g.ToString("x2") + deep.b.ToString("x2") + "), height " + icing.ToString("0.000", inv)
			+ ", decorations " + d.totalNumShook + " (" + d.totalNumSprinklesShook + " shaken), table " + Shaker.sInst.tableChunkPool.__poolCount
			+ " (" + near + " near the cookie's place)";
	}

	// Each cut cookie: where it is, its coloured icing vertices, the decorations it holds and how
	// many of them lie on it (within the cookie's half-width of its centre).
	static string CookiesDecorated() {
		DoughCutter dc = gm.playerDough.GetComponent<DoughCutter>();
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		float half = 0.5f * doughSize * dc.baseCutterScale / doughGrid;
		string s = "";
		for (int i = 0; i < dc.playerCookieCount; i++) {
			DoughManager d = dc.cookies[i].GetComponent<DoughManager>();
			if (d.icingDMod == null || d.icingDMod.cols == null) continue;
			int coloured = 0, held = 0, on = 0;
			foreach (Color32 c in d.icingDMod.cols)
				if (c.r != 255 || c.g != 255 || c.b != 255) coloured++;
			Vector3 at = d.transform.position;
			foreach (PoolManager pool in d.sprinkles)
				for (PoolObject p = pool.poolRoot; p != null; p = p.next) {
					held++;
					Vector3 off = p.transform.position - at;
					if (off.x * off.x + off.z * off.z <= half * half) on++;
				}
			s += (s.Length > 0 ? "; " : "") + d.name + " at (" + at.x.ToString("0.0", inv) + "," + at.z.ToString("0.0", inv) + ") icing " + coloured
				+ ", " + held + " held, " + on + " on it";
		}
		return s.Length > 0 ? s : "none";
	}

	static FingerDrag.VelLimiter Limiter(float start, float extendLimit, float minLevel) {
		FingerDrag.VelLimiter l = new FingerDrag.VelLimiter();
		l.start = start;
		l.extendLimit = extendLimit;
		l.minLevel = minLevel;
		return l;
	}

	// A blank, fully opaque square mask: the whole square, less its one-cell rim, is cut.
	static Texture2D CutterMask(string name) {
		Texture2D t = new Texture2D(64, 64, TextureFormat.RGBA32, false);
		t.name = name;
		return t;
	}

	// The two cookies' places on a prop, side by side, just above it.
	static GameObject[] Targets(string name, GameObject parent, float x0, float x1) {
		return new GameObject[] {
			Obj(name + "_0", parent, new Vector3(x0, 0.05f, 0)),
			Obj(name + "_1", parent, new Vector3(x1, 0.05f, 0)) };
	}

	// A visible tool that fades in and out (ObjectFader hides it in its Awake).
	static GameObject Tool(string name, GameObject parent) {
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>().material = Mat(name + "Mat");
		go.AddComponent<ObjectFader>();
		return go;
	}

	// A cookie cutter: pressed on its own collider (tag and layer CookieCutter), a coloured button
	// (body and edge are materials 1 and 2), a shadow and an icon.
	static GameObject Cutter(string name, GameObject parent, float width) {
		GameObject go = Tool(name, parent);
		go.layer = LayerMask.NameToLayer("CookieCutter");
		go.tag = "CookieCutter";
		go.AddComponent<BoxCollider>().size = new Vector3(width, width, width);
		CookieCutter cc = go.AddComponent<CookieCutter>();
		cc.buttonCol = Tool(name + "_Button", go);
		cc.buttonCol.GetComponent<MeshRenderer>().materials = new Material[] {
			Mat(name + "_ButtonBase"), Mat(name + "_ButtonBody"), Mat(name + "_ButtonEdge") };
		cc.shadow = Tool(name + "_Shadow", go);
		cc.buttonIcon = Tool(name + "_Icon", go);
		cc.buttonIconAux = Tool(name + "_IconAux", go);
		return go;
	}

	// A pool's spare pieces are live copies of the prefab where it stands (PoolManager makes four
	// at a time, active): under the table, out of reach of the finger's rays.
	static GameObject PoolPrefab(string name) {
		GameObject go = Prefab(name);
		go.transform.position = new Vector3(0, -50, 0);
		return go;
	}

	// A shaken sprinkle: falls from the shaker's hole onto whatever lies under it.
	static GameObject Sprinkle(string name) {
		GameObject go = PoolPrefab(name);
		go.AddComponent<PoolObject>();
		go.AddComponent<MeshRenderer>().material = Mat(name + "Mat");
		go.AddComponent<ObjectFader>();
		go.AddComponent<SprinkleMover>();
		return go;
	}

	// A placed piece: put down and moved by the finger; its child 0 is the bigger trigger the
	// finger picks it up by.
	static GameObject Piece(string name) {
		GameObject go = PoolPrefab(name);
		go.layer = LayerMask.NameToLayer("Chunks");
		go.tag = "Chunk";
		go.AddComponent<PoolObject>();
		go.AddComponent<MeshRenderer>().material = Mat(name + "Mat");
		go.AddComponent<ObjectFader>();
		go.AddComponent<ChunkManager>();
		go.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.03f, 0.05f);
		Box(name + "_Trigger", go, Vector3.zero, new Vector3(0.1f, 0.06f, 0.1f), "ChunkTrigger", "ChunkTrigger");
		return go;
	}
}
