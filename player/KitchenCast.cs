// The Kitchen scene built in code: Flop, Bing and the animated props, with their clip tables (which clip fires which event when).
using System.Collections.Generic;
using UnityEngine;

public static partial class Kitchen {
	// Flop's tray and rack, which carry the cookies from the oven to the table (DoughCutter's
	// flopsTrayTargets and flopsCoolingRackTargets belong under them).
	public static GameObject flopTray, flopRack;

	// The chickie timer's clip: the bake runs from ChickieTimerStart to ChickieTimerFinished, and
	// GameManager.bakingMaxDuration is that span, so howBurnt reaches 1 as the timer rings.
	const float timerStart = 1.5f, timerMinFinish = 9.5f, timerNearBurnt = 18.3f, timerFinished = 25.5f;

	// Clip lengths Flop and his tools share (ToolCrossFade plays the same state on both).
	const float jumpUpAndBowlTip = 4f, loadOvenSeq = 5f, ovenTakeOut = 4f, ovenShowLoop = 3f,
		ovenMoveToRack = 4f, jmpCoolTray = 3.5f, jmpCoolTrayIdle = 3f;

	// State names by hash, for printing which clip Flop and Bing are in.
	static Dictionary<int, string> castClipNames = new Dictionary<int, string>();

	static void BuildCast() {
		BuildFlop();
		BuildBing();
		BuildIntroProps();
		BuildBakeProps();
		BuildPresentationProps();

		Session.Watch("flop clip", delegate { return CastClipName(FlopAnimationManager.sInst, 0); });
		Session.Watch("bing clip", delegate { return BingAnimationManager.sInst ? CastClipName(BingAnimationManager.sInst.bing, 0) : "none"; });
		Session.Watch("oven smoke", OvenSmokeMeasure);
		Session.Watch("browning", BrowningMeasure);
		Session.Watch("bing cookie", BingCookieMeasure);
	}

	// ---- Flop ----

	static void BuildFlop() {
		// Flop stands at the table on the left; his body is the collider tapped to prod him
		// (first-touch layer, so FingerDragHandler.TouchTest sees it).
		GameObject flop = Obj("Flop", null, new Vector3(-3, 0, 2));
		flop.layer = LayerMask.NameToLayer("SceneMenuButton");
		flop.tag = "FlopBody";
		BoxCollider body = flop.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 1, 0.2f);
		body.size = new Vector3(1, 2, 1);

		Anim(flop, FlopClips());
		FlopAnimationController fac = flop.AddComponent<FlopAnimationController>();
		flop.AddComponent<FlopAnimationManager>();
		flop.AddComponent<VoiceDataHelper>();

		RuntimeAnimatorController tools = FlopToolClips();
		fac.rigRoot = Obj("rigRoot", flop);
		fac.gloves = new GameObject[] { Obj("gloveHandL", flop, new Vector3(-0.4f, 1, 0)), Obj("gloveHandR", flop, new Vector3(0.4f, 1, 0)) };
		fac.tool_gloveL = Obj("tool_gloveL", flop, new Vector3(-0.3f, 0.9f, -0.4f));
		fac.tool_gloveR = Obj("tool_gloveR", flop, new Vector3(0.3f, 0.9f, -0.4f));
		flopTray = Obj("tool_tray", flop, new Vector3(0, 0.5f, -1));
		flopRack = Obj("tool_rack", flop, new Vector3(0, 0.5f, -0.5f));
		fac.tool_tray = flopTray;
		fac.tool_rack = flopRack;
		fac.tool_bowl = Obj("tool_bowl", flop, new Vector3(0.4f, 0.8f, -0.6f));
		fac.stool_nearOven = Obj("stool_nearOven", flop, new Vector3(-3.5f, 0, 0.5f));
		fac.stool_nearSink = Obj("stool_nearSink", flop, new Vector3(-1, 0, 1.5f));
		foreach (GameObject tool in new GameObject[] { fac.tool_gloveL, fac.tool_gloveR, fac.tool_tray, fac.tool_rack, fac.tool_bowl })
			Anim(tool, tools);

		// The oven on the left wall: its door is one of Flop's tools, and it smokes.
		GameObject oven = Obj("Oven", null, new Vector3(-8, 1, 4));
		fac.tool_ovenDoor = Obj("tool_ovenDoor", oven, new Vector3(0, 0, -0.6f));
		Anim(fac.tool_ovenDoor, tools);
		gm.ovenSmokeDoorEdge = CastParticles("ovenSmokeDoorEdge", oven, new Vector3(0, 0.5f, -0.7f), 20);
		gm.ovenSmokeDoorOpen = CastParticles("ovenSmokeDoorOpen", oven, new Vector3(0, 0, -1), 60);
		gm.ovenSmokeInside = CastParticles("ovenSmokeInside", oven, Vector3.zero, 10);
		// Smoke (a rate factor on the emitters) starts once the cookies are 70 % of the way to burnt,
		// just after the timer's near-burnt warning.
		gm.cookieSmokeRate = AnimationCurve.Linear(0.7f, 0, 1, 1);

		// Tapped while the timer runs: Flop at the oven answers (tag NagFlop).
		gm.flopResponseButton = Box("flopResponseButton", null, new Vector3(-6.5f, 1.2f, 3), new Vector3(2, 2.4f, 1.2f), "SceneMenuButton", "NagFlop");
		gm.flopResponseButton.SetActive(false);
	}

	// Flop's states. Layer 0 is his body: FlopAnimationController moves on when a clip that does
	// not loop ends (the oven clips carry the bake along), and re-enters a looping one only when
	// its state changes. Layer 1 holds the extra body moves VoiceData adds to a line, layer 2 the
	// lip-sync, layer 3 the blinks. The code sets the triggers IntroGiveBingDough, LoadOven,
	// TakeCookiesOut, TakeCookiesFromTray, JumpTableWithRack, LeanBing and LeanCleanHands in the
	// frame it plays the clip they lead to, so no transition takes them (one from another state
	// would fire on the leftover trigger later and replay the clip); only the blinks use theirs.
	static RuntimeAnimatorController FlopClips() {
		RuntimeAnimatorController c = new RuntimeAnimatorController("Flop");

		CastClip(c, "Chair_IdleBasic", 3);
		CastClip(c, "Chair_IdleTalk", 3).Event(1.2f, "FlopBlinkDouble");
		CastClip(c, "Chair_JustJump", 2);
		CastClip(c, "Chair_PointDough", 2.5f);
		CastClip(c, "Chair-ReactOhDear", 2.5f);
		CastClip(c, "Chair_encourageRoll", 3);
		CastClip(c, "flopTableChair-HopToChair", 2.5f);
		CastClip(c, "fTableIdles-01", 4);
		CastClip(c, "fTableIdles-02", 4);
		CastClip(c, "fTableIdles-03", 4);
		CastClip(c, "fAtTableWave", 2.5f);
		CastClip(c, "flopExtraIdles-LeanInSimple", 3).Event(1.2f, "FlopLeanComment");
		CastClip(c, "flopExtras2-LeanBingClean", 3.5f).Event(1.5f, "FlopLeanComment");
		CastClip(c, "flopExtras2-LeanBing", 3.5f).Event(1.5f, "FlopLeanComment");
		CastClip(c, "Sink_GoUp", 2);
		CastClip(c, "Sink_WorkingLoop", 3);
		CastClip(c, "Sink_Drink", 3);

		// Intro: Flop hops up with the bowl and tips Bing's dough out for him.
		CastClip(c, "JumpUpAndBowlTip", jumpUpAndBowlTip).Event(2.4f, "DeliverBingsDough").Event(2.8f, "DeliverBingsDoughFinal")
			.Event(3.2f, "FlopDeliverComment");

		// Oven: loading ends in Event_LookAtOven, the take-out in the result, the move to the rack in
		// Event_CookiesDeliver, the jump back to the table in Event_GetACookie.
		CastClip(c, "LoadOvenSeq", loadOvenSeq).Event(1.5f, "FlopEffort");
		CastClip(c, "flopTimer2-Idle", 4, true);
		CastClip(c, "OhdearBurning", 2.5f);
		CastClip(c, "flopTimer2-ResponseV2", 2.5f);
		CastClip(c, "flopTimer2-Response", 2, true);
		CastClip(c, "flopTimer-ResponseReturn", 2);
		CastClip(c, "oven3-TakeOut", ovenTakeOut).Event(0.4f, "FlopTakingOutCookies").Event(1, "FlopOpensOvenDoorPostBake")
			.Event(2.5f, "FlopEarlyCommentPostBake");
		CastClip(c, "oven3-ShowLoop", ovenShowLoop, true);
		CastClip(c, "oven3-MoveToRack", ovenMoveToRack).Event(2.5f, "SetCookiesInFlopsCoolingRack");
		CastClip(c, "jmpCoolTray", jmpCoolTray).Event(1, "FlopEffort");
		CastClip(c, "jmpcooltray-Idle", jmpCoolTrayIdle, true);

		// Presentation and photo.
		CastClip(c, "flopCelebrate-FrameBing", 3);
		CastClip(c, "PhotoPose1", 4);
		CastClip(c, "PhotoPose2", 4);
		CastClip(c, "PhotoPose3", 4);
		CastClip(c, "PhotoPose4", 4);

		// Layer 1: the extra body moves (FlopAnimationController.ForceAnim), back to empty after.
		CastClip(c, "FlopEmptyExtra", 1, true, 1);
		foreach (string extra in new string[] { "OHbody1", "OHbody2", "OHbody3", "AH1Body", "AH2Body", "Chuckle3", "Chuckle4", "Chuckle6", "Oooh6Body" })
			CastClip(c, extra, 1.5f, false, 1).Then("FlopEmptyExtra");
		CastClip(c, "HummingAtCounter", 3, false, 1).Then("FlopEmptyExtra");
		CastClip(c, "TakePictureBody", 2, false, 1).Then("FlopEmptyExtra");

		// Layer 2: lip-sync. VoiceData plays "<line>-anim_001" for each line; only the smile is
		// listed (an unknown line only warns and leaves the face empty).
		CastClip(c, "LipSyncEmpty", 1, true, 2);
		CastClip(c, "fSmile-anim_001", 1.5f, false, 2).Then("LipSyncEmpty");

		// Layer 3: blinks, on the triggers UpdateBlinks sets every few seconds.
		CastClip(c, "BlinkOpen", 1, true, 3).OnTrigger("BlinkOnce", "BlinkOnce").OnTrigger("BlinkTwice", "BlinkTwice");
		CastClip(c, "BlinkOnce", 0.2f, false, 3).Then("BlinkOpen");
		CastClip(c, "BlinkTwice", 0.5f, false, 3).Then("BlinkOpen");
		return c;
	}

	// Flop's tools (gloves, tray, rack, bowl, oven door) follow his clips by name, without events.
	static RuntimeAnimatorController FlopToolClips() {
		RuntimeAnimatorController c = new RuntimeAnimatorController("FlopTools");
		c.State("ToolIdle", 1, true);
		c.State("JumpUpAndBowlTip", jumpUpAndBowlTip);
		c.State("LoadOvenSeq", loadOvenSeq);
		c.State("oven3-TakeOut", ovenTakeOut);
		c.State("oven3-ShowLoop", ovenShowLoop, true);
		c.State("oven3-MoveToRack", ovenMoveToRack);
		c.State("jmpCoolTray", jmpCoolTray);
		c.State("jmpcooltray-Idle", jmpCoolTrayIdle, true);
		return c;
	}

	// ---- Bing ----

	static void BuildBing() {
		// Bing sits at the table on the right, behind his dough; his body is tapped to prod him.
		GameObject bing = Obj("Bing", null, new Vector3(3, 0, 2));
		bing.layer = LayerMask.NameToLayer("SceneMenuButton");
		bing.tag = "BingBody";
		BoxCollider body = bing.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 0.8f, 0.2f);
		body.size = new Vector3(1, 1.6f, 1);

		Anim(bing, BingClips());
		DecoratingEvents deco = bing.AddComponent<DecoratingEvents>();
		deco.sprinkler = CastParticles("bingSprinkler", bing, new Vector3(0, 0.8f, -0.8f), 30);
		CookieEatHelperBing eat = bing.AddComponent<CookieEatHelperBing>();
		eat.bingCrumbs = CastParticles("bingCrumbs", bing, new Vector3(0, 0.9f, -0.4f), 20);
		bing.AddComponent<VoiceDataHelper>();

		BingAnimationManager bam = bing.AddComponent<BingAnimationManager>();
		bam.bing = bing;
		bam.cookieDecorationTarget = Obj("bingCookiePlate", null, new Vector3(3, 0.05f, 0.8f));

		// Bing's own cookie: three bite-sized parts (browned with the player's cookies, eaten one by
		// one) and the decoration layers he adds. Its tracker puts it on his plate or the
		// presentation spot. The manager sits apart from Bing, so his clip events reach it only
		// through DecoratingEvents.
		GameObject cookie = Obj("BingCookie", null, bam.cookieDecorationTarget.transform.position);
		cookie.AddComponent<ObjectTracker>();
		eat.bingCookieParts = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			eat.bingCookieParts[i] = CastShown("BingCookiePart_" + i, cookie, new Vector3(0.12f * (i - 1), 0, 0));
			Material m = eat.bingCookieParts[i].GetComponent<MeshRenderer>().material;
			m.SetTextureOffset("_SidewaysTexture", Vector2.zero);
			m.SetFloat("_Bakedness", 0);
		}
		gm.bingsCookies = eat.bingCookieParts;

		BingCookieManager bcm = Obj("BingCookieManager").AddComponent<BingCookieManager>();
		bcm.cookie = cookie;
		bcm.icing = CastShown("BingCookieIcing", cookie, new Vector3(0, 0.02f, 0));
		bcm.sprinkles = CastShown("BingCookieSprinkles", cookie, new Vector3(0, 0.03f, 0));
		bcm.decorations = CastShown("BingCookieDecorations", cookie, new Vector3(0, 0.04f, 0));
	}

	// Bing's states as BingAnimationManager plays them (layer 0), with the events DecoratingEvents
	// and CookieEatHelperBing receive; layer 1 is his lip-sync.
	static RuntimeAnimatorController BingClips() {
		RuntimeAnimatorController c = new RuntimeAnimatorController("Bing");
		CastClip(c, "Idle", 3, true);
		CastClip(c, "Hello", 2);
		CastClip(c, "WatchOven", 3, true);
		CastClip(c, "Cheer", 2);
		CastClip(c, "Kneading", 2.5f);
		CastClip(c, "KneadThump", 2);
		CastClip(c, "KneadDabbing", 2);
		CastClip(c, "Rolling", 3);
		CastClip(c, "Cutting", 2.5f);
		CastClip(c, "CookieCutter", 2.5f);
		CastClip(c, "Icing", 3).Event(2, "AddIcing");
		CastClip(c, "Sprinkles", 3).Event(1, "ShakeSprinkles").Event(1.5f, "AddSprinkles");
		CastClip(c, "Pieces", 3).Event(2, "AddDecorations");
		CastClip(c, "EndingIdle", 2);
		CastClip(c, "Wave", 2);
		CastClip(c, "LookUp", 1.5f);
		CastClip(c, "BreakDough", 7).Event(5, "TearDough");
		CastClip(c, "RollingAdvice", 5);
		CastClip(c, "CutCookieMoment", 4);
		CastClip(c, "Decorate", 9).Event(1, "AddIcing").Event(1.2f, "DecoSetResponse", 0)
			.Event(4, "ShakeSprinkles").Event(4.3f, "AddSprinkles").Event(4.5f, "DecoSetResponse", 1)
			.Event(7, "AddDecorations").Event(7.1f, "DecoSetVoice").Event(7.8f, "DecoSetResponse", 2);
		CastClip(c, "PhotoPose", 3, true);
		// Bing eats beside the player's first bite and the game goes back to the presentation (Idle)
		// when the player's eat clip ends, 2.8 s in for all but the very first: his clip ends before.
		CastClip(c, "Eat", 2.7f).Event(0.5f, "BingBite", 0).Event(0.6f, "FlopEatReaction", 0).Event(1.1f, "BingBite", 1)
			.Event(1.4f, "BingYum").Event(1.8f, "BingBite", 2).Event(2, "FlopEatReaction", 1).Event(2.5f, "BingFinishedEating");

		CastClip(c, "LipSyncEmpty", 1, true, 1);
		CastClip(c, "bSmile-anim_001", 1.5f, false, 1).Then("LipSyncEmpty");
		return c;
	}

	// ---- intro ----

	static void BuildIntroProps() {
		// The view from outside the house; its clip fades into the kitchen and then hides it.
		RuntimeAnimatorController intro = new RuntimeAnimatorController("IntroFrame");
		intro.State("Intro", 4).Event(2.5f, "IntroFadeStart").Event(3.9f, "IntroFinished");
		GameObject introFrame = Obj("introFrame", null, new Vector3(0, 20, -10));
		Anim(introFrame, intro);
		introFrame.AddComponent<IntroManager>();
		introFrame.SetActive(false);
		gm.introFrame = introFrame;

		// The flour puff over the logo: Bing pops up, the camera pulls back (once it has come down
		// to the logo, about 3.5 s in), a hello.
		RuntimeAnimatorController flour = new RuntimeAnimatorController("FlourFrame");
		flour.State("FlourIdle", 1, true);
		flour.State("FlourInit", 6.5f).Event(2, "IntroFlourDot").Event(4.5f, "Event_PullBackCamera").Event(5.5f, "IntroWelcomeVoice")
			.Then("FlourIdle");
		GameObject flourFrame = Obj("flourFrame", null, new Vector3(0, 2, 1));
		Anim(flourFrame, flour);
		flourFrame.AddComponent<FlourIntroManager>();
		gm.flourFrame = flourFrame;

		// The mixing bowl by Flop: tapped (tag MoreDough) for more dough, which its
		// "DeliverPlayerDough" trigger drops; the intro clip drops the first dough. Its DisableTrap
		// logs each time the game puts it away.
		RuntimeAnimatorController bowl = new RuntimeAnimatorController("MixingBowl");
		bowl.State("BowlIdle", 1, true).OnTrigger("DeliverPlayerDough", "BowlDeliverPlayerDough").OnBool("BowlHighlight", true, "BowlHighlight");
		bowl.State("BowlHighlight", 1, true).OnTrigger("DeliverPlayerDough", "BowlDeliverPlayerDough").OnBool("BowlHighlight", false, "BowlIdle");
		bowl.State("BowlDeliverPlayerDoughIntro", 3).Event(1.2f, "Event_DoughAdded").Event(2.4f, "Event_DoughReadyToPlay").Then("BowlIdle");
		bowl.State("BowlDeliverPlayerDough", 2.5f).Event(1, "Event_DoughAdded").Event(2, "Event_DoughReadyToPlay").Then("BowlIdle");
		GameObject mixingBowl = Box("mixingBowl", null, new Vector3(-2.6f, 0.4f, 0.3f), new Vector3(1, 0.8f, 1), "SceneMenuButton", "MoreDough");
		Anim(mixingBowl, bowl);
		mixingBowl.AddComponent<Trigger_Bowl>();
		mixingBowl.AddComponent<DisableTrap>();
		gm.mixingBowl = mixingBowl;
		gm.mixingBowlDough = CastShown("mixingBowlDough", mixingBowl, new Vector3(0, 0.3f, 0));
		Session.Watch("bing dough", BingDoughMeasure);
	}

	// Bing's dough, which Flop tips out in the intro: its summed height, the top of its mesh, and
	// whether it is on show.
	static string BingDoughMeasure() {
		DoughModifier m = gm.bingDough.doughDMod;
		if (m == null || m.h0 == null || m.mainMesh == null) return "none";
		float total = 0, top = 0;
		foreach (float h in m.h0) total += h;
		foreach (Vector3 v in m.mainMesh.vertices) top = Mathf.Max(top, v.y);
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		return "total " + total.ToString("0.00", inv) + " top " + top.ToString("0.000", inv) + (gm.bingDough.gameObject.activeInHierarchy ? " shown" : " hidden");
	}

	// ---- cutting, baking, cooling ----

	static void BuildBakeProps() {
		// The gloves that lift a cut cookie onto the tray, and later a baked one from the rack to
		// the table; GameManager moves them along trayTrackDuration (2 s), so the cookie is set
		// down (TakeCookieOnTray) just after they arrive.
		RuntimeAnimatorController ccs = new RuntimeAnimatorController("CookieControlSet");
		ccs.State("CookieControl_Off", 1, true);
		ccs.State("CookieControl_Take", 0.8f).Event(0.5f, "TakeCookie").Then("CookieControl_Off");
		ccs.State("CookieControl_LiftAndDeliver", 3.6f).Event(0.4f, "TakeCookieLookAtTray").Event(2.1f, "TakeCookieOnTray")
			.Event(2.9f, "TakeCookieLookAtTable").Event(3.4f, "TakeCookieFinished").Then("CookieControl_Off");
		ccs.State("CookieControl_LiftAndRemove", 2.5f).Event(2.1f, "TakeCookieRemoved").Then("CookieControl_Off");
		GameObject cookieControlSet = Obj("cookieControlSet");
		Anim(cookieControlSet, ccs);
		cookieControlSet.AddComponent<CookieCutterEvents>();
		cookieControlSet.SetActive(false);
		gm.cookieControlSet = cookieControlSet;
		gm.trayTrackRate = Linear01();
		gm.trayTrackDuration = 2;

		// The tray the cut cookies wait on; tapped (tag BakeCookies) to bake.
		RuntimeAnimatorController trayClips = new RuntimeAnimatorController("CookieTray");
		trayClips.State("TrayIdle", 1, true).OnBool("Highlight", true, "TrayHighlight");
		trayClips.State("TrayHighlight", 1, true).OnBool("Highlight", false, "TrayIdle");
		GameObject cookieTray = Box("cookieTray", null, new Vector3(4.6f, 0.05f, -0.4f), new Vector3(1.6f, 0.1f, 1), "SceneMenuButton", "BakeCookies");
		Anim(cookieTray, trayClips);
		gm.cookieTray = cookieTray;
		gm.bingsTableTrayCookie = CastShown("bingsTableTrayCookie", cookieTray, new Vector3(0.65f, 0.05f, 0));

		gm.coolingRack = CastShown("coolingRack", null, new Vector3(6, 0.1f, 4));
		gm.decoBowl = CastShown("decoBowl", null, new Vector3(-2.6f, 0.4f, 0.3f));

		// The chickie timer by the oven. Its clip is the bake: start, the earliest the cookies can
		// come out, the smoke warning, and the ring when they are burnt.
		RuntimeAnimatorController timer = new RuntimeAnimatorController("ChickieTimer");
		CastClip(timer, "ChickieTimerOffscreen", 1, true);
		CastClip(timer, "ChickieTimerFull", timerFinished + 0.5f).Event(timerStart, "ChickieTimerStart")
			.Event(timerMinFinish, "ChickieTimerMinFinishTime").Event(timerNearBurnt, "ChickieTimerNearBurnt")
			.Event(timerFinished, "ChickieTimerFinished");
		GameObject chickieTimer = Obj("chickieTimer", null, new Vector3(-7, 1.6f, 3.4f));
		Anim(chickieTimer, timer);
		chickieTimer.AddComponent<ChickieTimerEvents>();
		chickieTimer.SetActive(false);
		gm.chickieTimer = chickieTimer;
		gm.bakingMaxDuration = timerFinished - timerStart;
	}

	// ---- presentation, eating, photo ----

	static void BuildPresentationProps() {
		GameObject set = Obj("presentationSet", null, new Vector3(0, 0, 6));
		gm.presentationSet = set;
		gm.presentationTarget = Obj("presentationTarget", set, new Vector3(0, 0.1f, 0));
		gm.presentationTargets = new GameObject[] {
			Obj("presentationTarget_0", set, new Vector3(-0.8f, 0.1f, 0)),
			Obj("presentationTarget_1", set, new Vector3(0.8f, 0.1f, 0)) };
		gm.presentationTargetBing = Obj("presentationTargetBing", set, new Vector3(2.2f, 0.1f, 0));
		gm.presentationCamera = Obj("presentationCamera", null, new Vector3(0, 4, 2));
		gm.presentationPhotoOverlay = Obj("presentationPhotoOverlay", null, new Vector3(0, 5, 1));
		gm.offscreenNode = Obj("offscreenNode", null, new Vector3(0, -50, 0));

		RuntimeAnimatorController cel = new RuntimeAnimatorController("Celebration");
		cel.State("CelebrationIdle", 1, true);
		cel.State("CelebrationPresentation", 3).Then("CelebrationIdle");
		GameObject celebration = Obj("celebration", set, new Vector3(0, 1, 0));
		Anim(celebration, cel);
		celebration.SetActive(false);
		gm.celebration = celebration;

		// The player's hand bringing a presented cookie up to eat it (the cookie follows it). The
		// first eat ("Long Eat") takes longer, with an extra bite.
		RuntimeAnimatorController eat = new RuntimeAnimatorController("EatCookie");
		eat.State("EatIdle", 1, true);
		eat.State("TakeCookieToEat01", 3).Event(0.9f, "Bite").Event(1.3f, "BingEatComment").Event(1.8f, "Bite").Event(2.8f, "FinishEating")
			.OnBool("Long Eat", true, "TakeCookieToEatLong").Then("EatIdle");
		eat.State("TakeCookieToEatLong", 4.5f).Event(0.9f, "Bite").Event(1.3f, "BingEatComment").Event(2, "Bite").Event(3, "Bite")
			.Event(4.3f, "FinishEating").Then("EatIdle");
		eat.State("TakeCookieToEat02", 3).Event(0.9f, "Bite").Event(1.3f, "BingEatComment").Event(1.8f, "Bite").Event(2.8f, "FinishEating")
			.Then("EatIdle");
		GameObject eatRig = Obj("eatAnimator", null, new Vector3(0, 1.5f, 4));
		gm.eatAnimator = Anim(eatRig, eat);
		eatRig.AddComponent<CookieEatHelperPlayer>().crumbs = CastParticles("crumbs", eatRig, Vector3.zero, 20);

		// The photo frame shown with the picture just taken.
		GameObject photos = Obj("PhotoManager");
		PhotoManager pm = photos.AddComponent<PhotoManager>();
		RuntimeAnimatorController frameClips = new RuntimeAnimatorController("PhotoFrame");
		CastClip(frameClips, "PhotoHide", 0.5f);
		CastClip(frameClips, "PhotoShow", 0.5f);
		pm.photoFrame = Obj("photoFrame", photos, new Vector3(0, 4, 3));
		Anim(pm.photoFrame, frameClips);
		pm.photoFrameFrame = Obj("photoFrameFrame", pm.photoFrame);
		pm.photoFramePicture = CastShown("photoFramePicture", pm.photoFrameFrame, new Vector3(0, 0, -0.01f));
		pm.photoFrame.SetActive(false);

		// The frame's clip and the picture it shows.
		Session.Watch("photo frame", delegate {
			if (!pm.photoFrame.activeInHierarchy) return "hidden";
			Texture t = pm.photoFramePicture.GetComponent<MeshRenderer>().material.mainTexture;
			return CastClipName(pm.photoFrame, 0) + (t != null ? ", picture " + t.width + "x" + t.height : "");
		});
	}

	// ---- helpers ----

	// A state whose name is remembered for printing.
	static AnimatorStateData CastClip(RuntimeAnimatorController c, string name, float length, bool loop = false, int layer = 0) {
		castClipNames[Animator.StringToHash(name)] = name;
		return c.State(name, length, loop, layer);
	}

	// An object with a renderer and a plain material of its own.
	static GameObject CastShown(string name, GameObject parent, Vector3 localPos) {
		GameObject go = Obj(name, parent, localPos);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().material = Mat(name + "Mat");
		return go;
	}

	static ParticleSystem CastParticles(string name, GameObject parent, Vector3 localPos, float rate) {
		ParticleSystem ps = Obj(name, parent, localPos).AddComponent<ParticleSystem>();
		ps.emissionRate = rate;
		ps.playOnAwake = false;
		return ps;
	}

	static string CastClipName(Component who, int layer) {
		if (who == null) return "none";
		Animator a = who.GetComponent<Animator>();
		if (a == null || !a.gameObject.activeInHierarchy) return "none";
		string name;
		return castClipNames.TryGetValue(a.GetCurrentAnimatorStateInfo(layer).nameHash, out name) ? name : "?";
	}

	static string CastClipName(GameObject who, int layer) {
		return who ? CastClipName(who.transform, layer) : "none";
	}

	// The first cookie's and Bing's first part's material: `_SidewaysTexture` offset and `_Bakedness`
	// (the stand-in's Material keeps them in private tables), to one decimal.
	static string BrowningMeasure() {
		if (gm == null || gm.playerDough == null || gm.bingsCookies == null) return "none";
		GameObject c = gm.playerDough.GetComponent<DoughCutter>().cookies[0];
		if (c == null || c.GetComponent<DoughManager>().doughDMod == null) return "none";
		return "cookie " + Bakedness(c.GetComponent<DoughManager>().doughDMod.renderer.material) + ", bing " + Bakedness(gm.bingsCookies[0].GetComponent<MeshRenderer>().material);
	}

	static string Bakedness(Material m) {
		const System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		Dictionary<string, float> floats = (Dictionary<string, float>)typeof(Material).GetField("floats", bf).GetValue(m);
		Dictionary<string, Vector2> offsets = (Dictionary<string, Vector2>)typeof(Material).GetField("offsets", bf).GetValue(m);
		float baked, side = 0;
		Vector2 o;
		if (offsets.TryGetValue("_SidewaysTexture", out o)) side = o.x;
		if (!floats.TryGetValue("_Bakedness", out baked)) return "unset";
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		return "offset " + side.ToString("0.0", inv) + " bakedness " + baked.ToString("0.0", inv);
	}

	// Bing's own cookie: where it sits (or hidden), its layers, the bite parts left; his cookie on the
	// tray and whether he has cut one.
	static string BingCookieMeasure() {
		BingCookieManager bcm = BingCookieManager.sInst;
		if (gm == null || bcm == null) return "none";
		GameObject at = bcm.cookie.GetComponent<ObjectTracker>().trackedObject;
		string s = bcm.cookie.activeSelf ? "at " + (at ? at.name : "-") : "hidden";
		if (bcm.icing.activeSelf) s += " +icing";
		if (bcm.sprinkles.activeSelf) s += " +sprinkles";
		if (bcm.decorations.activeSelf) s += " +decorations";
		int parts = 0;
		foreach (GameObject p in gm.bingsCookies) if (p.activeSelf) parts++;
		s += ", parts " + parts;
		if (gm.bingsTableTrayCookie.activeInHierarchy) s += ", tray cookie shown";
		if (gm.bingHasCutCookie) s += ", has cut his own";
		return s;
	}

	static string OvenSmokeMeasure() {
		if (gm == null || gm.ovenSmokeDoorEdge == null) return "none";
		string s = "";
		if (gm.ovenSmokeDoorEdge.isPlaying) s += " door edge";
		if (gm.ovenSmokeInside.isPlaying) s += " inside";
		if (gm.ovenSmokeDoorOpen.isPlaying) s += " door open";
		return s.Length > 0 ? s.Substring(1) : "none";
	}
}
