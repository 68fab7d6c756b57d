/*
 * Drives the on-screen tool menus of a cookie-making game: which buttons are visible, how the side
 * panels slide in and out, and what each tapped button does. A small state machine in Update moves
 * state toward targetState and always passes through ES_MENU_OFF. The visible menu slides out,
 * SetMenu rebuilds the button sets for the new target while hidden, then the panels slide back in.
 * Callers pick a menu through the Show* and HideMenu methods and route touches through TouchTest,
 * which raycasts the HUD camera and hands hits to PressedButton or HeldButton. Palette choices are
 * stored in GameManager.sInst.fingerActionIndex as each button's position in its screen set, so
 * those arrays' order matters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ToolHUDManager : MonoBehaviour {

	const float TOOL_MOVE_LERP			= 0.25f;
	const float ACTIVE_TOOL_MOVE_LERP	= 0.1f;

	/// <summary>
	/// Seconds the down menu must stay settled before the bing button's PeriodicFX pulse is
	/// switched on in UpdateProceed.
	/// </summary>
	const float bingProceedAlertTime        = 30.0f;
	/// <summary>
	/// Minimum seconds between repeated rolling-pin voice prompts while the alert is requested,
	/// checked in UpdateAlert.
	/// </summary>
	const float rollingPinAlertInterval     = 20.0f;

	/// <summary>
	/// Single instance assigned in Awake; Awake asserts that no other instance exists.
	/// </summary>
	public static ToolHUDManager    sInst;

	/// <summary>
	/// SetSlide samples these curves with a progress value in 0..1. A curve result of 1 puts a
	/// panel at its resting spot, and 0 moves it slideDistance further out. The Aux in-curve moves
	/// only the right panel, and only when the main panel slides in from hidden.
	/// </summary>
	public AnimationCurve	slideIn;
	public AnimationCurve	slideInAux;
	public AnimationCurve	slideOut;
	public AnimationCurve	slideOutAux;

	/// <summary>
	/// Panels moved by SetSlide; sideRight is placed at sideLeft's x negated, mirroring it across x
	/// = 0.
	/// </summary>
	public GameObject sideLeft;
	public GameObject sideRight;
	public GameObject sideMiddle;

	[Serializable]
	public class ToolSet {
		public GameObject[]		objs;
	}

	/// <summary>
	/// ES_MENU_OFF is both the hidden state and the stop between any two visible menus.
	/// ES_MENU_MAIN shows dough, decoration or presentation buttons depending on the game phase.
	/// ES_MENU_DOWN shows the bing button plus the palette for the active finger tool.
	/// </summary>
	enum eState {
		ES_MENU_OFF,
		ES_MENU_MAIN_MENU,
		ES_MENU_PARENTS,

		ES_MENU_MAIN,
		ES_MENU_RESTART,
		ES_MENU_PHOTO,
		ES_MENU_DOWN,
	}
	/// <summary>
	/// state is what is on screen now and targetState is where Update is heading. transitionTime
	/// counts down in seconds from transitionSpeed during each slide and is 0 when idle.
	/// </summary>
	eState			state;
	eState			targetState;
	float			transitionTime;

	/// <summary>
	/// World x of the screen's left edge at the left panel's depth, measured in Start; the -5
	/// default stays if that raycast misses.
	/// </summary>
	float			leftOffset = -5.0f;
	float			slideDistance = 5.0f;
	float			slideDistanceY = 20.0f;
	/// <summary>
	/// Length in seconds of one slide. Changing from one visible menu to another takes two slides,
	/// one out and one in.
	/// </summary>
	public float	transitionSpeed = 1.0f;

	/// <summary>
	/// Middle panel position captured in Start; SetSlide keeps its x and z and replaces only y.
	/// </summary>
	Vector3			baseMiddlePos;

	/// <summary>
	/// Time.time when the down menu was last shown, compared against bingProceedAlertTime.
	/// </summary>
	float			bingButtonShownTime;

	/// <summary>
	/// Groups switched on and off together by ShowSet. For the palette groups, the array index is
	/// the value stored in GameManager's fingerActionIndex and reported to analytics.
	/// </summary>
	GameObject[]	screenSet_Dough;
	GameObject[]	screenSet_CookieCutters;
	GameObject[]	screenSet_Decorations;
	GameObject[]	screenSet_Icing;
	GameObject[]	screenSet_Sprinkles;
	GameObject[]	screenSet_Healthy;
	GameObject[]	screenSet_Sweet;
	GameObject[]	screenSet_Presentation;
	GameObject[]	screenSet_Restart;
	GameObject[]	screenSet_Photo;
	GameObject[]	screenSet_MainMenu;
	GameObject[]	screenSet_Parents;

	public GameObject[]	subMenuSegments;

	public GameObject mainToolPos;
	/// <summary>
	/// Camera that TouchTest and HUDTouchTestOnly raycast through to find HUD buttons.
	/// </summary>
	public Camera HUDCamera;
	public Camera HUDPresentationCamera;

	GameObject	tool_Hands;
	GameObject	tool_RollingPin;
	GameObject	tool_Cutter;
	GameObject	tool_CookieCutter;
	GameObject	feature_MoreDough;
	GameObject	feature_Bake;

	GameObject	screen_MainMenu;
	GameObject	feature_MainMenuPlay;
	GameObject	feature_MainMenuParents;
	GameObject	feature_MainMenuParentsText;
	Color		feature_MainMenuParentsTextCol;

	GameObject	screen_Parents;
	GameObject	feature_ParentsCredits;
	GameObject	feature_ParentsPrivacyPolicy;
	GameObject	feature_ParentsEULA;
	GameObject	feature_ParentsBack;

	GameObject	feature_BingButton;

	GameObject	feature_Presentation;
	GameObject	feature_Photo;
	GameObject	feature_Restart;
	GameObject	feature_Back;
	GameObject	feature_SwapCookie;
	GameObject	feature_ViewSwap;
	GameObject	feature_Eat;

	GameObject	screen_Restart;
	GameObject	feature_RestartNo;
	GameObject	feature_RestartYes;

	GameObject	feature_PhotoFinish;

	GameObject	tool_Cutter_BunnyFull;
	GameObject	tool_Cutter_BunnyHead;
	GameObject	tool_Cutter_Star;
	GameObject	tool_Cutter_Circle;
	GameObject	tool_Cutter_Heart;
	GameObject	tool_Cutter_Flower;

	GameObject	deco_icingCol01Frame;
	GameObject	deco_icingCol02Frame;
	GameObject	deco_icingCol03Frame;
	GameObject	deco_icingCol04Frame;
	GameObject	deco_icingCol05Frame;
	GameObject	deco_icingCol06Frame;

	GameObject	deco_shakerFrameSilverBalls;
	GameObject	deco_shakerFrameMultiBalls;

	GameObject	deco_Strawberries;
	GameObject	deco_Raisins;

	GameObject	deco_Sweet_01;
	GameObject	deco_Sweet_02;
	GameObject	deco_Sweet_03;
	GameObject	deco_Sweet_04;

	GameObject	deco_shakerFrame100sChoc;
	GameObject	deco_shakerFrame100s;

	GameObject	deco_Blueberries;
	GameObject	deco_Carrot;

	GameObject	deco_Icing;
	GameObject	deco_Healthy;
	GameObject	deco_Shakers;
	GameObject	deco_Sweets;

	GameObject	alert_RollingPin;

	/// <summary>
	/// Tool last passed to SetTool; RefreshToolSelection reapplies it after SetMenu has re-enabled
	/// the buttons.
	/// </summary>
	GameManager.eFingerTool	currTool;

	/// <summary>
	/// Object hit by the most recent first touch, so HeldButton keeps a hold alive only if that
	/// touch began on the same button.
	/// </summary>
	GameObject			lastPressedButton;

	public ToolSet[]	toolSets;

	/// <summary>
	/// rollingPinAlertTime is when the current alert was first raised, and rollingPinAlertVoiceTime
	/// is when a voice prompt last played. requestAlert stays true from ShowAlert_RollingPin(true)
	/// until CancelAlert.
	/// </summary>
	float			rollingPinAlertTime;
	float			rollingPinAlertVoiceTime;
	bool			requestAlert;

	/// <summary>
	/// Asserts a single instance, caches the child buttons returned by FindChild, then builds the
	/// screen sets. Start and Reset use these references, so Awake must run first.
	/// </summary>
	void Awake() {
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		tool_Hands				= gameObject.FindChild("tool_Hands");
		tool_RollingPin			= gameObject.FindChild("tool_RollingPin");
		tool_Cutter				= gameObject.FindChild("tool_Cutter");
		feature_MoreDough		= gameObject.FindChild("feature_MoreDough");
		feature_Bake			= gameObject.FindChild("feature_Bake");

		screen_MainMenu			= gameObject.FindChild("screen_MainMenu");
		feature_MainMenuPlay	= gameObject.FindChild("feature_MainMenuPlay");
		feature_MainMenuParents	= gameObject.FindChild("feature_MainMenuParents");
		feature_MainMenuParentsText	= gameObject.FindChild("mainMenuParentsText");
		// Original parents-label colour; ResetParentsButton restores it after ShowParentsStart
		// recolours the label.
		feature_MainMenuParentsTextCol = feature_MainMenuParentsText.GetComponent<TextMesh>().color;

		screen_Parents				= gameObject.FindChild("screen_Parents");
		feature_ParentsCredits		= gameObject.FindChild("feature_ParentsCredits");
		feature_ParentsPrivacyPolicy= gameObject.FindChild("feature_ParentsPrivacyPolicy");
		feature_ParentsEULA			= gameObject.FindChild("feature_ParentsEULA");
		feature_ParentsBack			= gameObject.FindChild("feature_ParentsBack");

		feature_BingButton		= gameObject.FindChild("feature_BingButton");

		feature_Presentation	= gameObject.FindChild("feature_Presentation");
		feature_Photo			= gameObject.FindChild("feature_Photo");
		feature_Restart			= gameObject.FindChild("feature_Restart");
		feature_Back			= gameObject.FindChild("feature_Back");
		feature_SwapCookie		= gameObject.FindChild("feature_SwapCookie");
		feature_ViewSwap		= gameObject.FindChild("feature_ViewSwap");
		feature_Eat				= gameObject.FindChild("feature_Eat");

		feature_PhotoFinish				= gameObject.FindChild("feature_PhotoFinish");

		screen_Restart			= gameObject.FindChild("screen_Restart");
		feature_RestartNo		= gameObject.FindChild("feature_RestartNo");
		feature_RestartYes		= gameObject.FindChild("feature_RestartYes");

		tool_CookieCutter		= gameObject.FindChild("tool_CookieCutter");
		tool_Cutter_BunnyFull	= gameObject.FindChild("tool_Cutter_BunnyFull");
		tool_Cutter_BunnyHead	= gameObject.FindChild("tool_Cutter_BunnyHead");
		tool_Cutter_Circle		= gameObject.FindChild("tool_Cutter_Circle");
		tool_Cutter_Flower		= gameObject.FindChild("tool_Cutter_Flower");
		tool_Cutter_Heart		= gameObject.FindChild("tool_Cutter_Heart");
		tool_Cutter_Star		= gameObject.FindChild("tool_Cutter_Star");

		deco_Icing				= gameObject.FindChild("deco_Icing");
		deco_icingCol01Frame	= gameObject.FindChild("deco_icingCol01Frame");
		deco_icingCol02Frame	= gameObject.FindChild("deco_icingCol02Frame");
		deco_icingCol03Frame	= gameObject.FindChild("deco_icingCol03Frame");
		deco_icingCol04Frame	= gameObject.FindChild("deco_icingCol04Frame");
		deco_icingCol05Frame	= gameObject.FindChild("deco_icingCol05Frame");
		deco_icingCol06Frame	= gameObject.FindChild("deco_icingCol06Frame");

		deco_Shakers				= gameObject.FindChild("deco_Shakers");
		deco_shakerFrameSilverBalls	= gameObject.FindChild("deco_shakerFrameSilverBalls");
		deco_shakerFrameMultiBalls	= gameObject.FindChild("deco_shakerFrameMultiBalls");
		deco_shakerFrame100sChoc	= gameObject.FindChild("deco_shakerFrame100sChoc");
		deco_shakerFrame100s		= gameObject.FindChild("deco_shakerFrame100s");

		deco_Healthy			= gameObject.FindChild("deco_Healthy");
		deco_Strawberries		= gameObject.FindChild("deco_Strawberries");
		deco_Raisins			= gameObject.FindChild("deco_Raisins");
		deco_Blueberries		= gameObject.FindChild("deco_Blueberries");
		deco_Carrot				= gameObject.FindChild("deco_Carrot");

		deco_Sweets				= gameObject.FindChild("deco_Sweets");
		deco_Sweet_01			= gameObject.FindChild("deco_Sweet_01");
		deco_Sweet_02			= gameObject.FindChild("deco_Sweet_02");
		deco_Sweet_03			= gameObject.FindChild("deco_Sweet_03");
		deco_Sweet_04			= gameObject.FindChild("deco_Sweet_04");

		alert_RollingPin		= gameObject.FindChild("RollingPinAlert");

		// Order here defines indices. For cutters, 0 is circle, 1 bunny head, 2 star, 3 bunny
		// full, 4 heart and 5 flower, matching the analytics switch in PressedButton. Reordering
		// any palette array changes what a stored fingerActionIndex means.
		screenSet_Dough			= new GameObject[] { tool_Hands, tool_RollingPin, tool_CookieCutter };
		screenSet_CookieCutters	= new GameObject[] { tool_Cutter_Circle, tool_Cutter_BunnyHead, tool_Cutter_Star, tool_Cutter_BunnyFull, tool_Cutter_Heart, tool_Cutter_Flower };
		screenSet_Decorations	= new GameObject[] { deco_Sweets, deco_Healthy, deco_Shakers, deco_Icing, feature_Presentation };
		screenSet_Healthy		= new GameObject[] { deco_Strawberries, deco_Raisins, deco_Blueberries, deco_Carrot };
		screenSet_Sweet			= new GameObject[] { deco_Sweet_01, deco_Sweet_02, deco_Sweet_03, deco_Sweet_04 };
		screenSet_Sprinkles		= new GameObject[] { deco_shakerFrame100s, deco_shakerFrame100sChoc, deco_shakerFrameSilverBalls, deco_shakerFrameMultiBalls };
		screenSet_Icing			= new GameObject[] { deco_icingCol01Frame, deco_icingCol02Frame, deco_icingCol03Frame, deco_icingCol04Frame, deco_icingCol05Frame, deco_icingCol06Frame };
		screenSet_Presentation	= new GameObject[] {  feature_Photo, feature_Restart, feature_Eat, feature_ViewSwap };
		screenSet_Restart		= new GameObject[] { feature_RestartNo, feature_RestartYes, screen_Restart };
		screenSet_Photo			= new GameObject[] { feature_PhotoFinish };
		screenSet_MainMenu		= new GameObject[] { feature_MainMenuPlay, feature_MainMenuParents, screen_MainMenu };
		screenSet_Parents		= new GameObject[] { feature_ParentsBack, feature_ParentsCredits, feature_ParentsPrivacyPolicy, feature_ParentsEULA, screen_Parents };
	}

	/// <summary>
	/// Finds where the screen's left edge falls in world space so the side panels dock to it
	/// whatever the screen size. It then records the middle panel's rest position and selects the
	/// hand tool.
	/// </summary>
	void Start () {
		// Ray through this object's camera at the left edge (x = 0) and at half the screen height.
		Ray			screenRay = GetComponent<Camera>().ScreenPointToRay(new Vector3(0.0f, Screen.height * 0.5f, 0.0f));
		// Plane facing the camera at a depth taken from the left panel's z minus this object's z;
		// the hit point's x becomes leftOffset.
		Plane		p = new Plane(GetComponent<Camera>().transform.forward, new Vector3(0.0f, 0.0f, sideLeft.transform.position.z - transform.position.z));
		float		rayPos;

		baseMiddlePos = sideMiddle.transform.position;

		if (p.Raycast(screenRay, out rayPos)) {
			leftOffset = screenRay.GetPoint(rayPos).x;
		}

		SetTool(GameManager.eFingerTool.EFA_FINGERS);
	}

	/// <summary>
	/// Fades the rolling-pin alert object and starts or stops the repeated voice prompt. Calling it
	/// with true while an alert is already requested keeps the first time stamp.
	/// </summary>
	public void         ShowAlert_RollingPin(bool show) {
		Global.DebugLog("Show Rolling Alert: " + show);
		alert_RollingPin.GetComponent<ObjectFader>().Fade(show);
		if (show) {
			if (!requestAlert) {
				rollingPinAlertTime = Time.time;
				requestAlert = true;
			}
		}
		else {
			CancelAlert();
		}
	}

	public void         CancelAlert() {
		requestAlert = false;
	}

	/// <summary>
	/// Runs every frame from Update. While an alert is requested, it passes two voice names to
	/// PlayFlopVoices and then waits rollingPinAlertInterval before playing again. Because
	/// rollingPinAlertVoiceTime starts at 0, no prompt plays before Time.time passes 20 s. The
	/// alert must also have been raised after the first second.
	/// </summary>
	public void         UpdateAlert() {
		if (requestAlert && rollingPinAlertTime > 1.0f && Time.time > rollingPinAlertVoiceTime + rollingPinAlertInterval) {
			VoiceData.sInst.PlayFlopVoices(new string[] { "fLSThick2", "fLSTooThick1" } );
			rollingPinAlertVoiceTime = Time.time;
		}
	}

	/// <summary>
	/// Switches on the bing button's pulse once the down menu has been settled for
	/// bingProceedAlertTime seconds. Pressing the button turns the pulse off, and ShowDownMenu or
	/// SetMenu restart the clock.
	/// </summary>
	void					UpdateProceed() {
		// Example: if the menu was shown at Time.time 100, the pulse starts on the first frame
		// after 130, provided state and targetState both stay ES_MENU_DOWN.
		if (state == eState.ES_MENU_DOWN && targetState == eState.ES_MENU_DOWN && bingButtonShownTime + bingProceedAlertTime < Time.time) {
			feature_BingButton.GetComponent<PeriodicFX>().enabled	= true;
		}
	}

	/// <summary>
	/// Snaps the HUD to hidden with no transition and restores the default palette highlights.
	/// SetMenu hides every button set and re-shows none, because targetState is OFF. The large
	/// press time keeps ShowParents closed until ShowParentsStart records a real press.
	/// </summary>
	public void Reset() {
		state			= ToolHUDManager.eState.ES_MENU_OFF;
		targetState		= ToolHUDManager.eState.ES_MENU_OFF;
		transitionTime	= 0.0f;
		showParentsPressDownTime = 1000000000.0f;

		// Applies the panel positions for progress 0, the starting point of a slide-in.
		SetSlide(0.0f);
		SetMenu();

		alert_RollingPin.SetActive(false);

		SetCookieCutter(tool_Cutter_BunnyFull);
		SetIcing(deco_icingCol01Frame);
		SetSweet(deco_Sweet_01);
		SetHealthy(deco_Strawberries);
		SetSprinkles(deco_shakerFrame100sChoc);
		// Stops any cutter pulse left on by EnableCookieCutterAlert.
		tool_CookieCutter.GetComponent<PeriodicFX>().DisableFX();
	}

	/// <summary>
	/// Runs the alert timers, then advances any menu change. While state differs from targetState,
	/// transitionTime counts down. A hidden menu slides in with progress 1 - t/speed, and a visible
	/// menu slides out with progress t/speed.
	/// </summary>
	void Update () {
		UpdateAlert();
		UpdateProceed();

		if (state != targetState) {
			transitionTime -= Time.deltaTime;

			if (transitionTime < 0.0f) {
				transitionTime = 0.0f;
			}

			// Example with transitionSpeed 1, going from OFF to MAIN: after 0.25 s, t is 0.75 and
			// progress is 0.25. After 1 s, progress reaches 1 and state becomes MAIN.
			switch (state) {
				case eState.ES_MENU_OFF:
					SetSlide(1.0f - transitionTime / transitionSpeed);
					break;

				default:
					SetSlide(transitionTime / transitionSpeed);
					break;
			}

			// A finished slide-in means arrival. A finished slide-out always lands on OFF first.
			// If another menu is wanted, SetMenu swaps the buttons while the panels are hidden and
			// the timer restarts for the slide-in.
			if (transitionTime <= 0.0f) {
				switch (state) {
					case eState.ES_MENU_OFF:
						state = targetState;
						break;

					default:
						state = eState.ES_MENU_OFF;

						if (state != targetState) {
							SetMenu();
							transitionTime = transitionSpeed;
						}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Hides every set and standalone feature, then shows only what targetState needs and reapplies
	/// the tool highlight. Every call in this class happens while state is OFF, so the content
	/// changes while the panels are off screen.
	/// </summary>
	void	SetMenu() {
		ShowSet(screenSet_Dough,				false);
		ShowSet(screenSet_Healthy,				false);
		ShowSet(screenSet_Icing,				false);
		ShowSet(screenSet_Sprinkles,			false);
		ShowSet(screenSet_Sweet,				false);

		ShowSet(screenSet_Decorations,			false);
		ShowSet(screenSet_CookieCutters,		false);
		ShowSet(screenSet_Restart,				false);
		ShowSet(screenSet_Photo,				false);
		ShowSet(screenSet_MainMenu,				false);
		ShowSet(screenSet_Parents,				false);

		feature_MoreDough.SetActive(false);
		feature_BingButton.SetActive(false);
		feature_SwapCookie.SetActive(false);
		feature_Bake.SetActive(false);
		feature_Presentation.SetActive(false);
		feature_Back.SetActive(false);
		feature_Restart.SetActive(false);
		feature_Photo.SetActive(false);
		feature_ViewSwap.SetActive(false);
		feature_Eat.SetActive(false);

		switch (targetState) {
			case eState.ES_MENU_MAIN:
				// After baking, the presentation set appears once the presentation is active, and
				// the decoration categories appear before that. Before baking, the dough tools
				// appear.
				if (GameManager.sInst.postBaking) {
					if (GameManager.sInst.IsPresentationActive()) {
						ShowSet(screenSet_Presentation, true);
						// Eat pulses while some cut cookies are uneaten and the batch is not
						// burnt; for example, 4 cut and 2 eaten gives true.
						feature_Eat.GetComponent<PeriodicFX>().Enable(GameManager.sInst.eatCookieCount < GameManager.sInst.GetCookiesCut() && !GameManager.sInst.cookiesBurnt);
						// On the first play, Restart stays hidden until a cookie has been eaten or
						// the batch has burnt.
						if (GameManager.sInst.eatCookieCountOverall == 0 && !GameManager.sInst.cookiesBurnt && GameManager.sInst.playCount <= 1) {
							feature_Restart.SetActive(false);
						}
					}
					else {
						ShowSet(screenSet_Decorations, true);
					}
				}
				else {
					ShowSet(screenSet_Dough, true);
					// More Dough appears only while dough remains, and Bake needs at least one
					// cookie cut.
					if (GameManager.sInst.IsDoughLeft()) {
						feature_MoreDough.SetActive(true);
					}

					if (GameManager.sInst.GetCookiesCut() > 0) {
						feature_Bake.SetActive(true);
					}
				}
				break;

			case eState.ES_MENU_DOWN:
				feature_BingButton.SetActive(true);
				// Restarts the bing-pulse countdown each time the down menu is rebuilt.
				bingButtonShownTime = Time.time;

				// Finger, cut and rolling pin have no palette. The other tools show their palette
				// and highlight the index stored in GameManager.
				switch (GameManager.sInst.fingerAction) {
					case GameManager.eFingerTool.EFA_FINGERS:
						break;

					case GameManager.eFingerTool.EFA_CUT:
						break;

					case GameManager.eFingerTool.EFA_ROLLING_PIN:
						break;

					case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
						ShowSet(screenSet_CookieCutters, true);
						break;

					case GameManager.eFingerTool.EFA_ICING:
						ShowSet(screenSet_Icing, true);
						SetIcing(GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_ICING]);
						break;

					case GameManager.eFingerTool.EFA_SPRINKLES:
						ShowSet(screenSet_Sprinkles, true);
						SetSprinkles(GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_SPRINKLES]);
						break;

					case GameManager.eFingerTool.EFA_HEALTHY:
						ShowSet(screenSet_Healthy, true);
						SetHealthy(GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_HEALTHY]);
						break;

					case GameManager.eFingerTool.EFA_SWEETS:
						ShowSet(screenSet_Sweet, true);
						SetSweet(GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_SWEETS]);
						break;
				}
				break;

			case eState.ES_MENU_RESTART:
				ShowSet(screenSet_Restart, true);
				break;

			case eState.ES_MENU_MAIN_MENU:
				ShowSet(screenSet_MainMenu, true);
				break;

			case eState.ES_MENU_PARENTS:
				ShowSet(screenSet_Parents, true);
				break;

			case eState.ES_MENU_PHOTO:
				ShowSet(screenSet_Photo, true);
				break;
		}

		// Reapplies the current tool's highlight to the buttons that were just shown.
		RefreshToolSelection();
	}

	/// <summary>
	/// Checks the target, so it returns true as soon as the main panel is requested, before its
	/// slide finishes.
	/// </summary>
	public bool		IsMainMenuActive() {
		return (targetState == eState.ES_MENU_MAIN);
	}

	/// <summary>
	/// Places the panels for a progress value in 0..1. The left panel's x is leftOffset + (curve -
	/// 1) * slideDistance, using slideOut while a visible menu leaves and slideIn otherwise.
	/// Example: a curve value of 0.5 with leftOffset -4 and distance 5 gives a left x of -6.5 and a
	/// right x of 6.5.
	/// </summary>
	void		SetSlide(float offset) {
		Vector3		pos;

		bool		trans_out = ((state != targetState) && (state != eState.ES_MENU_OFF));

		pos = sideLeft.transform.position;
		if (trans_out) {
			pos.x = leftOffset + (slideOut.Evaluate(offset) - 1.0f) * slideDistance;
		}
		else {
			pos.x = leftOffset + (slideIn.Evaluate(offset) - 1.0f) * slideDistance;
		}
		sideLeft.transform.position	= pos;

		// The Aux curves replace the right panel's x only while the main panel slides in from
		// hidden.
		if (targetState == eState.ES_MENU_MAIN && state == eState.ES_MENU_OFF) {
			if (trans_out) {
				pos.x = leftOffset + (slideOutAux.Evaluate(offset) - 1.0f) * slideDistance;
			}
			else {
				pos.x = leftOffset + (slideInAux.Evaluate(offset) - 1.0f) * slideDistance;
			}
		}
		pos.x = -pos.x;
		sideRight.transform.position	= pos;

		// The middle panel always follows slideIn and moves only vertically; with a curve value of
		// 0 its y becomes -20.
		pos = baseMiddlePos;
		pos.y = (slideIn.Evaluate(offset) - 1.0f) * slideDistanceY;
		sideMiddle.transform.position	= pos;
	}

	public void         ShowToolHUD(bool show) {
    }

	/// <summary>
	/// true requests the in-game main panel (ES_MENU_MAIN), and false slides everything away.
	/// </summary>
	public void ToolHUDActive(bool active) {
		if (!active) {
			HideMenu();
		}
		else {
			ShowMainMenu(true);
		}
	}

	public void RefreshToolSelection() {
		SetTool(currTool);
	}

	/// <summary>
	/// Records the tool and tells each of the eight tool and decoration-category buttons whether it
	/// is the selected one. A tool matching none of them leaves all eight unselected.
	/// </summary>
	public void SetTool(GameManager.eFingerTool newTool) {
		currTool		= newTool;

		tool_Hands.GetComponent<ButtonSelectorController>().Set(			newTool == GameManager.eFingerTool.EFA_FINGERS);
		tool_RollingPin.GetComponent<ButtonSelectorController>().Set(		newTool == GameManager.eFingerTool.EFA_ROLLING_PIN);
		tool_Cutter.GetComponent<ButtonSelectorController>().Set(			newTool == GameManager.eFingerTool.EFA_CUT);
		tool_CookieCutter.GetComponent<ButtonSelectorController>().Set(		newTool == GameManager.eFingerTool.EFA_COOKIE_CUTTER);
		deco_Icing.GetComponent<ButtonSelectorController>().Set(			newTool == GameManager.eFingerTool.EFA_ICING);
		deco_Shakers.GetComponent<ButtonSelectorController>().Set(			newTool == GameManager.eFingerTool.EFA_SPRINKLES);
		deco_Healthy.GetComponent<ButtonSelectorController>().Set(			newTool == GameManager.eFingerTool.EFA_HEALTHY);
		deco_Sweets.GetComponent<ButtonSelectorController>().Set(			newTool == GameManager.eFingerTool.EFA_SWEETS);
	}

	/// <summary>
	/// Passes the chosen cutter object to the selector of all six cutter buttons; this is the
	/// object overload of Set, not the bool overload used by SetTool.
	/// </summary>
	public void SetCookieCutter(GameObject obj) {
		tool_Cutter_BunnyFull.GetComponent<ButtonSelectorController>().Set(obj);
		tool_Cutter_BunnyHead.GetComponent<ButtonSelectorController>().Set(obj);
		tool_Cutter_Circle.GetComponent<ButtonSelectorController>().Set(obj);
		tool_Cutter_Flower.GetComponent<ButtonSelectorController>().Set(obj);
		tool_Cutter_Heart.GetComponent<ButtonSelectorController>().Set(obj);
		tool_Cutter_Star.GetComponent<ButtonSelectorController>().Set(obj);
	}

	/// <summary>
	/// The index follows screenSet_Icing order; a value outside 0..5 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void SetIcing(int index) {
		SetIcing(screenSet_Icing[index]);
	}

	public void SetIcing(GameObject obj) {
		deco_icingCol01Frame.GetComponent<ButtonSelectorController>().Set(obj);
		deco_icingCol02Frame.GetComponent<ButtonSelectorController>().Set(obj);
		deco_icingCol03Frame.GetComponent<ButtonSelectorController>().Set(obj);
		deco_icingCol04Frame.GetComponent<ButtonSelectorController>().Set(obj);
		deco_icingCol05Frame.GetComponent<ButtonSelectorController>().Set(obj);
		deco_icingCol06Frame.GetComponent<ButtonSelectorController>().Set(obj);
	}

	/// <summary>
	/// The index follows screenSet_Healthy order; a value outside 0..3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void SetHealthy(int index) {
		SetHealthy(screenSet_Healthy[index]);
	}

	public void SetHealthy(GameObject obj) {
		deco_Raisins.GetComponent<ButtonSelectorController>().Set(obj);
		deco_Strawberries.GetComponent<ButtonSelectorController>().Set(obj);
		deco_Blueberries.GetComponent<ButtonSelectorController>().Set(obj);
		deco_Carrot.GetComponent<ButtonSelectorController>().Set(obj);
	}

	/// <summary>
	/// The index follows screenSet_Sweet order; a value outside 0..3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void SetSweet(int index) {
		SetSweet(screenSet_Sweet[index]);
	}

	public void SetSweet(GameObject obj) {
		deco_Sweet_01.GetComponent<ButtonSelectorController>().Set(obj);
		deco_Sweet_02.GetComponent<ButtonSelectorController>().Set(obj);
		deco_Sweet_03.GetComponent<ButtonSelectorController>().Set(obj);
		deco_Sweet_04.GetComponent<ButtonSelectorController>().Set(obj);
	}

	/// <summary>
	/// The index follows screenSet_Sprinkles order, so Reset's 100sChoc default is index 1; a value
	/// outside 0..3 throws IndexOutOfRangeException.
	/// </summary>
	public void SetSprinkles(int index) {
		SetSprinkles(screenSet_Sprinkles[index]);
	}

	public void SetSprinkles(GameObject obj) {
		deco_shakerFrame100s.GetComponent<ButtonSelectorController>().Set(obj);
		deco_shakerFrame100sChoc.GetComponent<ButtonSelectorController>().Set(obj);
		deco_shakerFrameMultiBalls.GetComponent<ButtonSelectorController>().Set(obj);
		deco_shakerFrameSilverBalls.GetComponent<ButtonSelectorController>().Set(obj);
	}

	/// <summary>
	/// A null or empty set does nothing.
	/// </summary>
	void		ShowSet(GameObject[] set, bool show) {
		if (set != null && set.Length > 0) {
			foreach (GameObject toolObj in set) {
				toolObj.SetActive(show);
			}
		}
	}

	/// <summary>
	/// Linear search by reference that returns the item's position, or -1 when the item is absent
	/// or the set is null or empty. That position is what the palettes store as their index.
	/// </summary>
	int			InSet(GameObject[] set, GameObject item) {
		if (set != null && set.Length > 0) {
			for (int i = 0; i < set.Length; ++i) {
				if (set[i] == item) {
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Handles the first touch on a HUD object by checking buttons in a fixed order; it returns
	/// true once one acts and false if none matched. dragableTouch tells the caller whether the
	/// touch may go on as a drag. Most buttons clear it, while the parents button and the icing,
	/// healthy and sweet swatches set it.
	/// </summary>
	bool		PressedButton(GameObject gameObject, Vector2 doughPos, ref bool dragableTouch) {
		// Stored before any branch so HeldButton can tell where the touch began.
		lastPressedButton = gameObject;

		if (gameObject == feature_BingButton) {
			GameManager.sInst.Action_BingButton();
			feature_BingButton.GetComponent<PeriodicFX>().enabled	= false;
			dragableTouch = false;
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
			{
				{ "button", "bing_button" },
			});
			ButtonPress();
			return	true;
		}

		if (gameObject == feature_MainMenuPlay) {
			GameManager.sInst.Action_MainMenuFadePlay();
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
				{
					{ "button", "start" },
				});
			return true;
		}

		// Only starts the hold timer. ShowParents opens the parents screen once the recorded press
		// is more than 3 s old.
		if (gameObject == feature_MainMenuParents) {
			dragableTouch = true;

			ShowParentsStart();
			return true;
		}

		// Back closes an open text page first, and a second press returns to the title menu.
		if (gameObject == feature_ParentsBack) {
			dragableTouch = false;

			if (TextPageController.sInst.PageActive()) {
				TextPageController.sInst.SetFadeIn(false);
			}
			else {
				ShowMainMenu();
			}
			return true;
		}

		// The page buttons react only while no page is open, opening pages 0, 1 or 2 of
		// TextPageController.
		if (!TextPageController.sInst.PageActive()) {
			dragableTouch = false;

			if (gameObject == feature_ParentsPrivacyPolicy) {
				TextPageController.sInst.ShowPage(0);
				return true;
			}

			if (gameObject == feature_ParentsCredits) {
				TextPageController.sInst.ShowPage(1);
				return true;
			}

			if (gameObject == feature_ParentsEULA) {
				TextPageController.sInst.ShowPage(2);
				return true;
			}
		}

		// Tool buttons switch the finger action in GameManager, then ReturnToGame moves the HUD to
		// the down menu.
		if (gameObject == tool_Hands) {
			GameManager.sInst.SetFAFinger();
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("tool_select", new Dictionary<string, object>
				{
					{ "type", "hand" },
				});
			ButtonPressTool();
			return true;
		}

		if (gameObject == tool_RollingPin) {
			GameManager.sInst.SetFARollingPin();
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("tool_select", new Dictionary<string, object>
				{
					{ "type", "rollingpin" },
				});
			ButtonPressTool();
			return true;
		}

		if (gameObject == tool_Cutter) {
			GameManager.sInst.SetFACut();
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("tool_select", new Dictionary<string, object>
				{
					{ "type", "wheelcutter" },
				});
			ButtonPressTool();
			return true;
		}

		if (gameObject == tool_CookieCutter) {
			GameManager.sInst.SetFACutter();
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("tool_select", new Dictionary<string, object>
				{
					{ "type", "cookiecutter" },
				});
			ButtonPressTool();
			return true;
		}

		if (gameObject == feature_Bake) {
			GameManager.sInst.Action_BakeCookie();
			dragableTouch = false;
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
				{
					{ "button", "bake" },
				});
			ButtonPress();
			return true;
		}

		if (gameObject == feature_MoreDough) {
			GameManager.sInst.Action_RequestMoreDough();
			dragableTouch = false;
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
				{
					{ "button", "more_dough" },
				});
			ButtonPress();
			return true;
		}

		if (gameObject == feature_Back) {
			GameManager.sInst.Action_BackFromPresentation();
			dragableTouch = false;
			ButtonPress(true);
			return true;
		}

		if (gameObject == feature_Photo) {
			GameManager.sInst.Action_Photo();
			dragableTouch = false;
			ButtonPress();
			return true;
		}

		// Steps through the cut cookies and moves to the presentation on the last one. With 3 cut,
		// index 0 or 1 goes to the next cookie, and index 2 starts the presentation.
		if (gameObject == feature_Presentation) {
			if (GameManager.sInst.cookieDecoratingIndex >= GameManager.sInst.GetCookiesCut() - 1) {
				GameManager.sInst.Action_Presentation();
				dragableTouch = false;
				ButtonPress();
			}
			else {
				GameManager.sInst.Action_NextCookie();
				dragableTouch = false;
				ButtonPress();
			}
			return true;
		}

		if (gameObject == feature_SwapCookie) {
			GameManager.sInst.Action_NextCookie();
			dragableTouch = false;
			ButtonPress();
			return true;
		}

		if (gameObject == feature_Restart) {
			ShowRestartMenu();
			dragableTouch = false;
			ButtonPress();
			return true;
		}

		if (gameObject == feature_RestartYes) {
			GameManager.sInst.Action_Restart();
			dragableTouch = false;
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
				{
					{ "button", "restart_yes" },
				});
			ButtonPress();
			return true;
		}

		if (gameObject == feature_RestartNo) {
			ShowPresentationMenu(false);
			dragableTouch = false;
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
				{
					{ "button", "restart_no" },
				});
			ButtonPress(true);
			return true;
		}

		// View swap acts only in the presentation game state; otherwise the press carries on to
		// the later checks.
		if (gameObject == feature_ViewSwap && GameManager.sInst.state == GameManager.eGameState.EGS_PRESENTATION) {
			CameraSystem.sInst.TogglePresentationCamera();
			dragableTouch = false;
			ButtonPress();
			return true;
		}

		// When the batch is burnt, one of three voice sequences is picked with Random.Range(0, 3),
		// whose results are 0, 1 or 2, unless fLSCantEat is already playing. Otherwise, a close
		// presentation camera is toggled away before eating.
		if (gameObject == feature_Eat) {
			if (GameManager.sInst.cookiesBurnt) {
				if (!VoiceData.sInst.IsSoundPlaying("fLSCantEat")) {
					VoiceData.sInst.StopAllVoices(false);
					VoiceData.sInst.ResetLastFlopVoice();
					switch (UnityEngine.Random.Range(0, 3)) {
						default:
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSCantEat" } );
							break;

						case 1:
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSCantEat", "Bing", "bLSOk" } );
							break;

						case 2:
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSCantEat", "fLSNoBigThing3" } );
							break;
					}
				}
			}
			else {
                if (CameraSystem.sInst.camTarget == CameraSystem.eCameraTarget.ECT_PRESENTATION_CLOSE) {
                    CameraSystem.sInst.TogglePresentationCamera();
                }
                GameManager.sInst.Action_Eat();
				dragableTouch = false;
				ButtonPress();
				return true;
			}
		}

		if (gameObject == feature_PhotoFinish) {
			PhotoManager.sInst.ShowPhotoFrame(false);
			GameManager.sInst.Event_PhotoShown();
			dragableTouch = false;
			ButtonPress();
			return true;
		}

		// Choosing the icing category also refreshes ToolManager's icing tube before returning to
		// the table.
		if (gameObject == deco_Icing) {
			GameManager.sInst.SetFAIcing(false);
			ToolManager.sInst.UpdateIcingTube();
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("choose_deco", new Dictionary<string, object>
				{
					{ "type", "icing" },
				});
			ButtonPressTool();
			return true;
		}

		// The shaker-based categories pass their stored palette index to Shaker before returning
		// to the table.
		if (gameObject == deco_Shakers) {
			GameManager.sInst.SetFASprinkles();
			Shaker.sInst.SetShaker(GameManager.eFingerTool.EFA_SPRINKLES, GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_SPRINKLES]);
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("choose_deco", new Dictionary<string, object>
				{
					{ "type", "shakers" },
				});
			ButtonPressTool();
			return true;
		}

		if (gameObject == deco_Healthy) {
			GameManager.sInst.SetFAHealthy();
			Shaker.sInst.SetShaker(GameManager.eFingerTool.EFA_HEALTHY, GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_HEALTHY]);
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("choose_deco", new Dictionary<string, object>
				{
					{ "type", "healthy" },
				});
			ButtonPressTool();
			return true;
		}

		if (gameObject == deco_Sweets) {
			GameManager.sInst.SetFASweets();
			Shaker.sInst.SetShaker(GameManager.eFingerTool.EFA_SWEETS, GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_SWEETS]);
			dragableTouch = false;
			ReturnToGame();
			UnityAnalyticsIntegration.Track("choose_deco", new Dictionary<string, object>
				{
					{ "type", "sweet" },
				});
			ButtonPressTool();
			return true;
		}

		int 		buttonIndex;

		// The current tool is disabled before the index changes and selected again afterwards. The
		// swatch position 0..5 becomes the cutter index.
		if ((buttonIndex = InSet(screenSet_CookieCutters, gameObject)) != -1) {
			ToolManager.sInst.DisableCurrentTool();
			GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_COOKIE_CUTTER] = buttonIndex;
			ToolManager.sInst.SelectTool(GameManager.eFingerTool.EFA_COOKIE_CUTTER);
			dragableTouch = false;
			SetCookieCutter(gameObject);
			switch (buttonIndex) {
				case 0:
					UnityAnalyticsIntegration.Track("choose_cutter", new Dictionary<string, object>
						{
							{ "shape", "circle" },
						});
					break;
				case 1:
					UnityAnalyticsIntegration.Track("choose_cutter", new Dictionary<string, object>
						{
							{ "shape", "bunny_head" },
						});
					break;
				case 2:
					UnityAnalyticsIntegration.Track("choose_cutter", new Dictionary<string, object>
						{
							{ "shape", "star" },
						});
					break;
				case 3:
					UnityAnalyticsIntegration.Track("choose_cutter", new Dictionary<string, object>
						{
							{ "shape", "bunny_body" },
						});
					break;
				case 4:
					UnityAnalyticsIntegration.Track("choose_cutter", new Dictionary<string, object>
						{
							{ "shape", "heart" },
						});
					break;
				case 5:
					UnityAnalyticsIntegration.Track("choose_cutter", new Dictionary<string, object>
						{
							{ "shape", "flower" },
						});
					break;
			}
			ButtonPressTool();
			return true;
		}

		// Palette swatches write their position into fingerActionIndex and refresh the matching
		// tool; the analytics labels follow the same array order.
		if ((buttonIndex = InSet(screenSet_Icing, gameObject)) != -1) {
			GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_ICING] = buttonIndex;
			GameManager.sInst.UpdateIcingColour();
			ToolManager.sInst.UpdateIcingTube();
			dragableTouch = true;
			SetIcing(gameObject);
			switch (buttonIndex) {
				case 0:
					UnityAnalyticsIntegration.Track("choose_deco_icing", new Dictionary<string, object>
						{
							{ "colour", "white" },
						});
					break;
				case 1:
					UnityAnalyticsIntegration.Track("choose_deco_icing", new Dictionary<string, object>
						{
							{ "colour", "red" },
						});
					break;
				case 2:
					UnityAnalyticsIntegration.Track("choose_deco_icing", new Dictionary<string, object>
						{
							{ "colour", "blue" },
						});
					break;
				case 3:
					UnityAnalyticsIntegration.Track("choose_deco_icing", new Dictionary<string, object>
						{
							{ "colour", "yellow" },
						});
					break;
				case 4:
					UnityAnalyticsIntegration.Track("choose_deco_icing", new Dictionary<string, object>
						{
							{ "colour", "purple" },
						});
					break;
				case 5:
					UnityAnalyticsIntegration.Track("choose_deco_icing", new Dictionary<string, object>
						{
							{ "colour", "green" },
						});
					break;
			}
			ButtonPressTool();
			return true;
		}

		if ((buttonIndex = InSet(screenSet_Healthy, gameObject)) != -1) {
			GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_HEALTHY] = buttonIndex;
			ToolManager.sInst.UpdateShaker(GameManager.sInst.fingerAction);
			dragableTouch = true;
			SetHealthy(gameObject);
			switch (buttonIndex) {
				case 0:
					UnityAnalyticsIntegration.Track("choose_deco_healthy", new Dictionary<string, object>
						{
							{ "type", "strawberries" },
						});
					break;
				case 1:
					UnityAnalyticsIntegration.Track("choose_deco_healthy", new Dictionary<string, object>
						{
							{ "type", "raisins" },
						});
					break;
				case 2:
					UnityAnalyticsIntegration.Track("choose_deco_healthy", new Dictionary<string, object>
						{
							{ "type", "blueberries" },
						});
					break;
				case 3:
					UnityAnalyticsIntegration.Track("choose_deco_healthy", new Dictionary<string, object>
						{
							{ "type", "carrot" },
						});
					break;
			}
			ButtonPressTool();
			return true;
		}

		if ((buttonIndex = InSet(screenSet_Sweet, gameObject)) != -1) {
			GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_SWEETS] = buttonIndex;
			ToolManager.sInst.UpdateShaker(GameManager.sInst.fingerAction);
			dragableTouch = true;
			SetSweet(gameObject);
			switch (buttonIndex) {
				case 0:
					UnityAnalyticsIntegration.Track("choose_deco_sweet", new Dictionary<string, object>
						{
							{ "type", "choc_chip" },
						});
					break;
				case 1:
					UnityAnalyticsIntegration.Track("choose_deco_sweet", new Dictionary<string, object>
						{
							{ "type", "white_choc_chip" },
						});
					break;
				case 2:
					UnityAnalyticsIntegration.Track("choose_deco_sweet", new Dictionary<string, object>
						{
							{ "type", "choc_button" },
						});
					break;
				case 3:
					UnityAnalyticsIntegration.Track("choose_deco_sweet", new Dictionary<string, object>
						{
							{ "type", "white_choc_button" },
						});
					break;
			}
			ButtonPressTool();
			return true;
		}

		// Unlike the icing, healthy and sweet palettes, sprinkle swatches end the touch as not
		// draggable.
		if ((buttonIndex = InSet(screenSet_Sprinkles, gameObject)) != -1) {
			GameManager.sInst.fingerActionIndex[(int)GameManager.eFingerTool.EFA_SPRINKLES] = buttonIndex;
			ToolManager.sInst.UpdateShaker(GameManager.sInst.fingerAction);
			dragableTouch = false;
			SetSprinkles(gameObject);
			switch (buttonIndex) {
				case 0:
					UnityAnalyticsIntegration.Track("choose_deco_sprinkle", new Dictionary<string, object>
						{
							{ "type", "hundreds" },
						});
					break;
				case 1:
					UnityAnalyticsIntegration.Track("choose_deco_sprinkle", new Dictionary<string, object>
						{
							{ "type", "hundreds_choc" },
						});
					break;
				case 2:
					UnityAnalyticsIntegration.Track("choose_deco_sprinkle", new Dictionary<string, object>
						{
							{ "type", "silver_balls" },
						});
					break;
				case 3:
					UnityAnalyticsIntegration.Track("choose_deco_sprinkle", new Dictionary<string, object>
						{
							{ "type", "multicolour_balls" },
						});
					break;
			}
			ButtonPressTool();
			return true;
		}

		// No HUD button matched this object.
		return false;
	}

	/// <summary>
	/// For continuing touches, only a hold on the parents button that also began there counts as
	/// handled and draggable; anything else returns false.
	/// </summary>
	bool		HeldButton(GameObject gameObject, Vector2 doughPos, ref bool dragableTouch) {
		if (gameObject == feature_MainMenuParents && lastPressedButton == feature_MainMenuParents) {
			dragableTouch = true;
			return true;
		}
		return false;
	}

	void        ButtonPressTool() {

    }

	void        ButtonPress() {
		ButtonPress(false);
    }

	void        ButtonPress(bool backAction) {
    }

	/// <summary>
	/// Dispatches presentation buttons by tag, testing each tag separately against the touched
	/// object.
	/// </summary>
	void		PressedPresentation(GameObject gameObject) {
		Global.DebugLog("Presentation pressed tag: " + gameObject.tag);

		if (gameObject.CompareTag("PresentationBack")) {
			GameManager.sInst.Action_BackFromPresentation();
		}

		if (gameObject.CompareTag("PresentationRestart")) {
			GameManager.sInst.Action_Restart();
		}

		if (gameObject.CompareTag("PresentationPhoto")) {
			GameManager.sInst.Action_Photo();
		}

		if (gameObject.CompareTag("PresentationSwap")) {
			CameraSystem.sInst.TogglePresentationCamera();
		}
	}

	/// <summary>
	/// Reports whether a first touch lands on a HUD3D or LoaderOverlay collider within 10000 units,
	/// without triggering anything. Later touches always return false.
	/// </summary>
	public bool	HUDTouchTestOnly(Vector2 pos, bool firstTouch) {
		Ray		mousePos = HUDCamera.ScreenPointToRay(pos);
		RaycastHit		hit;

		if (firstTouch) {
			int		buttonLayers = LayerMask.GetMask("HUD3D", "LoaderOverlay");

			if (Physics.Raycast(mousePos, out hit, 10000.0f, buttonLayers)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Main touch entry point. A HUD hit during a slide or while UIFader is unfinished swallows the
	/// first touch and does nothing. Otherwise first touches go to PressedButton and later ones to
	/// HeldButton. With no HUD hit, a first touch on the table or dough while the main panel is
	/// fully shown in the menu view returns to the game.
	/// </summary>
	public bool	TouchTest(Vector2 pos, Vector2 doughPos, bool firstTouch, ref bool dragableTouch) {
		Ray		mousePos = HUDCamera.ScreenPointToRay(pos);
		RaycastHit		hit;
		int		buttonLayers;

		if (Physics.Raycast(mousePos, out hit, 10000.0f, buttonLayers = LayerMask.GetMask("HUD3D", "LoaderOverlay"))) {
			// During a transition, touches other than the first drop to the check below and end as
			// false.
			if (IsTransitioning()
            || !UIFader.IsFinished()
            ) {
				if (firstTouch) {
					dragableTouch = false;
					return	true;
				}
			}
			else {
				if (firstTouch) {
					return PressedButton(hit.collider.gameObject, doughPos, ref dragableTouch);
				} else {
					return HeldButton(hit.collider.gameObject, doughPos, ref dragableTouch);
				}
			}
		}

		// Uses state rather than targetState, so the main panel must have finished sliding in.
		if (firstTouch && state == eState.ES_MENU_MAIN && GameManager.sInst.viewState == GameManager.eViewState.EVS_MENU) {
			if (GameManager.sInst.state == GameManager.eGameState.EGS_DOUGH || GameManager.sInst.state == GameManager.eGameState.EGS_DECORATING) {
				//
				//  Allows to drag from the dough
				//
				mousePos = Camera.main.ScreenPointToRay(pos);
				// The two masks are OR-ed, so either layer counts as a hit.
				if (Physics.Raycast(mousePos, out hit, 10000.0f, LayerMask.GetMask("Table") | LayerMask.GetMask("Dough"))) {
					dragableTouch = false;
					ReturnToGame();
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Sets GameManager's view state to EVS_TABLE, shows the active tool and requests the down
	/// menu.
	/// </summary>
	void		ReturnToGame() {
		GameManager.sInst.SetViewState(GameManager.eViewState.EVS_TABLE, true);
		ToolManager.sInst.ShowCurrentTool();
		sInst.ShowDownMenu();
	}

	/// <summary>
	/// Targets either the in-game panel or hidden, and does nothing if that is already the target.
	/// SetMenu runs at once only when the HUD is hidden. A slide already in progress keeps its
	/// remaining time instead of restarting.
	/// </summary>
	public void ShowMainMenu(bool showMainMenu) {
		Global.DebugLog("Show main menu: " + showMainMenu);

		eState		newState = showMainMenu ? eState.ES_MENU_MAIN : eState.ES_MENU_OFF;
		if (newState != targetState) {
			targetState = newState;

			if (state == eState.ES_MENU_OFF) {
				SetMenu();
			}
			if (!IsTransitioning()) {
				transitionTime = transitionSpeed;
			}
		}
	}

	/// <summary>
	/// Always resets the timer to full length, so a visible menu restarts its slide-out from
	/// progress 1. It also stops voices, then plays one of two prompts with a 50% chance each.
	/// </summary>
	public void ShowRestartMenu() {
		Global.DebugLog("Show restart");

		targetState		= eState.ES_MENU_RESTART;
		if (state == eState.ES_MENU_OFF) {
			SetMenu();
		}
		transitionTime = transitionSpeed;

		VoiceData.sInst.StopAllVoices(false);
		if (Global.RandomPercentage(50)) {
			VoiceData.sInst.PlayFlopVoices(new string[] { "fLSMakeAnother" } );
		}
		else {
			VoiceData.sInst.AddConversation(new string[] { "Bing", "bLSBakeAgain", "Flop", "fLSIndeed2" } );
		}
	}

	/// <summary>
	/// Targets the title menu and turns off the loader blur; ShowParents turns the blur back on.
	/// </summary>
	public void ShowMainMenu() {
		Global.DebugLog("Show MainMenu");

		targetState = eState.ES_MENU_MAIN_MENU;
		if (state == eState.ES_MENU_OFF) {
			SetMenu();
		}
		transitionTime = transitionSpeed;
		if (Loader.sInst != null) {
			Loader.sInst.Blur(false);
		}
	}

	/// <summary>
	/// Unscaled time of the parents press, or 1e9 so the 3 s check in ShowParents cannot pass.
	/// </summary>
	float				showParentsPressDownTime;
	/// <summary>
	/// Records the press with unscaled time, so a change of Time.timeScale does not stretch the
	/// hold, and sets the label to a fixed colour.
	/// </summary>
	public void ShowParentsStart() {
		Global.DebugLog("Show Parents START");

		showParentsPressDownTime = Time.unscaledTime;
		feature_MainMenuParentsText.GetComponent<TextMesh>().color = new Color32(231, 166, 33, 255);
	}

	public void ResetParentsButton() {
		showParentsPressDownTime = 1000000000.0f;
		feature_MainMenuParentsText.GetComponent<TextMesh>().color = feature_MainMenuParentsTextCol;
	}

	/// <summary>
	/// Opens the parents screen only when the title menu is settled and the press began more than 3
	/// s ago. For example, a press at 10.0 opens it from just after 13.0, and the loader is then
	/// blurred.
	/// </summary>
	public void ShowParents() {
		if (state == eState.ES_MENU_MAIN_MENU && targetState == eState.ES_MENU_MAIN_MENU && showParentsPressDownTime + 3.0f < Time.unscaledTime) {
			Global.DebugLog("Show Parents");
			UnityAnalyticsIntegration.Track("button_press", new Dictionary<string, object>
				{
					{ "button", "show_parents" },
				});
			targetState = eState.ES_MENU_PARENTS;
			if (state == eState.ES_MENU_OFF) {
				SetMenu();
			}
			transitionTime = transitionSpeed;
			if (Loader.sInst != null) {
				Loader.sInst.Blur(true);
			}
		}
	}

    public bool IsRestartMenuActive() {
		return (targetState == eState.ES_MENU_RESTART);
	}

	public void ShowPhotoMenu() {
		Global.DebugLog("Show Photo menu");

		targetState = eState.ES_MENU_PHOTO;
		if (state == eState.ES_MENU_OFF) {
			SetMenu();
		}
		transitionTime = transitionSpeed;
	}

	/// <summary>
	/// With force, the HUD drops straight to hidden and rebuilds, so the main panel slides in
	/// without a slide-out. Without force, the visible menu, such as the restart prompt after No,
	/// slides out first and Update rebuilds in between.
	/// </summary>
	public void ShowPresentationMenu(bool force = true) {
		Global.DebugLog("Show Presentation Menu");

		if (force) {
			state = eState.ES_MENU_OFF;
			targetState = eState.ES_MENU_MAIN;
			SetMenu();
		}
		else {
			targetState = eState.ES_MENU_MAIN;
		}
		transitionTime = transitionSpeed;
	}

	public void HideMenu() {
		HideMenu(transitionSpeed);
	}

	/// <summary>
	/// transTime is used only when no slide is running; a slide in progress keeps its own time.
	/// From a visible menu, the slide-out ends on OFF and stops there.
	/// </summary>
	public void HideMenu(float transTime) {
		Global.DebugLog("Hiding menu");

		if (targetState != eState.ES_MENU_OFF) {
			targetState = eState.ES_MENU_OFF;
			if (!IsTransitioning()) {
				transitionTime = transTime;
			}
		}
	}

	/// <summary>
	/// Targets the down menu from whatever the HUD currently shows and restarts the bing-pulse
	/// clock.
	/// </summary>
	public void ShowDownMenu() {
		Global.DebugLog("Show down menu");

		targetState		= eState.ES_MENU_DOWN;
		// Already down, nothing slides: a restarted timer would never run down.
		transitionTime = state != targetState ? transitionSpeed : 0f;
		if (state == eState.ES_MENU_OFF) {
			SetMenu();
		}
		bingButtonShownTime = Time.time;
	}

	/// <summary>
	/// True while at least 0.05 s of the slide remains.
	/// </summary>
	public bool IsTransitioningQuickly() {
		return transitionTime >= 0.05f;
	}

	public bool IsTransitioning() {
		return transitionTime > 0.0f;
	}

	/// <summary>
	/// While the main panel slides in from hidden, this is true only for 0.5 &lt; t &lt; 1.0, which
	/// with transitionSpeed 1 is the first half of the slide-in. Any other change reports whether
	/// any time remains.
	/// </summary>
	public bool IsTransitioningPartial() {
		if (targetState == eState.ES_MENU_MAIN && (state == eState.ES_MENU_OFF)) {
			return transitionTime > 0.5f && transitionTime < 1.0f;
		}
		return transitionTime > 0.0f;
	}

	/// <summary>
	/// Switches on the cookie cutter button's pulse; Reset switches it off through DisableFX.
	/// </summary>
	public void EnableCookieCutterAlert() {
		tool_CookieCutter.GetComponent<PeriodicFX>().enabled = true;
	}
}
