/*
 * Runs one baking round as a single state machine. Update advances stateTime, forwards finger
 * input to the tools and calls UpdateState, which polls the current eGameState for per-frame work
 * and for waits that end in a transition. SetState sends analytics, runs exit actions for the old
 * state, resets stateTime and stateChangeFrame, and runs entry actions for the new state. The
 * public Event_ and Action_ methods are entry points that mostly just move to a state; two of them
 * write state directly and skip the entry actions. Shared fields such as postBaking,
 * doughAdditions, cookieDecoratingIndex, eatCookieCount and the tray-track endpoints link the
 * dough, oven, decorating and presentation phases, and the Reset coroutine rebuilds them on every
 * EGS_STARTUP before play can continue.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using com.draritec.lib;
using System.Collections.Generic;

/// <summary>
/// Only one instance may exist: Awake asserts that sInst is unset before claiming it, and other
/// code reaches the game through GameManager.sInst.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// States handled by the switches in UpdateState and SetState; a state with no case there does
    /// nothing per frame and stays current until something calls SetState.
    /// </summary>
    public enum eGameState
    {
        EGS_PRE_STARTUP,
        EGS_STARTUP,

        EGS_MAIN_MENU,
        EGS_MAIN_MENU_FADE_PLAY,

        EGS_OUTSIDE_INTRO,
        EGS_KITCHEN_INTRO,
        EGS_DELIVER_BING_DOUGH,

        EGS_DOUGH,
        EGS_DOUGH_MOMENT,
        EGS_DOUGH_MENU,

        EGS_COOKIE_CUT_MOVE,

        EGS_OVEN_PREROLL,
        EGS_OVEN_LOADING,
        EGS_OVEN_TIMER_SET,
        EGS_OVEN_TIMER_WAIT,
        EGS_OVEN_TIMER_RESPONSE,
        EGS_OVEN_TIMER_RESPONSE_RETURN,
        EGS_COOKIE_RESULT,
        EGS_COOKIE_TO_RACK,
        EGS_COOKIES_DELIVER,

        EGS_GET_A_COOKIE,
        EGS_DECORATING,
        EGS_NEXT_COOKIE_PRE_REMOVE,
        EGS_NEXT_COOKIE_REMOVE,
        EGS_NEXT_COOKIE_DELIVER,

        EGS_PRESENTATION_IN,
        EGS_PRESENTATION,
        EGS_PRESENTATION_TO_BACK,
        EGS_PRESENTATION_PHOTO,
        EGS_PRESENTATION_PHOTO_WAIT,
        EGS_PRESENTATION_PHOTO_SHOW,
        EGS_PRESENTATION_RESTART,
        EGS_PRESENTATION_REPEAT,
        EGS_PRESENTATION_EAT
    }

    /// <summary>
    /// Camera and HUD view mode; SetViewState calls ShowFullCamera(false) for EVS_TABLE and
    /// ShowFullCamera(true) for the rest, and IsBingMoment counts EVS_BING as a Bing moment.
    /// </summary>
    public enum eViewState
    {
        EVS_TABLE,
        EVS_BING,
        EVS_MENU,
        EVS_PRESENTATION
    }

    /// <summary>
    /// EFA_NUM is not a tool but the count used to size usedTools and fingerActionIndex, so any new
    /// tool has to be added before it.
    /// </summary>
    public enum eFingerTool
    {
        EFA_FINGERS,
        EFA_CUT,
        EFA_ROLLING_PIN,
        EFA_COOKIE_CUTTER,
        EFA_SPATULA,
        EFA_SPOON,
        EFA_ICING,
        EFA_SPRINKLES,
        EFA_HEALTHY,
        EFA_SWEETS,
        EFA_CARROTS,
        EFA_NUM
    }
    
    /// <summary>
    /// Seconds EGS_NEXT_COOKIE_PRE_REMOVE waits before UpdateState moves on to
    /// EGS_NEXT_COOKIE_REMOVE.
    /// </summary>
    public const float nextCookiePreDelay = 0.08f;

    /// <summary>
    /// Singleton instance set in Awake; a second GameManager fails the assertion there.
    /// </summary>
    static public GameManager sInst;

    public DoughManager playerDough;
    public DoughManager bingDough;

    /// <summary>
    /// ProcessInput is called every frame except in the two startup states, and its averaged dough
    /// position and active finger count feed ToolManager.UpdateTool.
    /// </summary>
    public FingerDrag fingerDrag;

    public GameObject cookieControlSet;
    public GameObject chickieTimer;
    public GameObject flopResponseButton;
    public GameObject introFrame;
    public GameObject flourFrame;
    public GameObject celebration;
    public Animator eatAnimator;

    /// <summary>
    /// Cookies eaten in the current presentation pass; it indexes the next cookie to eat, picks
    /// which eat animation plays, and is cleared on EGS_PRESENTATION_IN and
    /// EGS_PRESENTATION_REPEAT.
    /// </summary>
    public int eatCookieCount = 0;
    /// <summary>
    /// Cookies eaten since the last Reset, across repeats; while it is zero, entering
    /// EGS_PRESENTATION also stops all voices.
    /// </summary>
    public int eatCookieCountOverall = 0;
    public int photosTaken = 0;
    public ParticleSystem ovenSmokeDoorEdge;
    public ParticleSystem ovenSmokeDoorOpen;
    public ParticleSystem ovenSmokeInside;
    public AnimationCurve cookieSmokeRate;
    /// <summary>
    /// Emission rates read in Awake, used as the full-strength values that UpdateOvenSmoke scales
    /// by the burn curve.
    /// </summary>
    float baseDoorEdgeSmokeEmissionRate;
    float baseDoorOpenSmokeEmissionRate;
    float baseSmokeInsideEmissionRate;
    bool bingMomentRequest = false;
    /// <summary>
    /// Incremented on every entry to EGS_STARTUP, so the first round counts as 1.
    /// </summary>
    public int playCount = 0;

    /// <summary>
    /// DoughManager that decorating and collision act on: playerDough during dough play, then the
    /// cookie chosen by GetACookie after baking.
    /// </summary>
    public DoughManager activeDough;
    public Color32 icingColour;
    public GameObject mixingBowl;
    public GameObject mixingBowlDough;
    public GameObject cookieTray;
    public GameObject coolingRack;
    public GameObject decoBowl;
    public GameObject presentationSet;
    public GameObject presentationCamera;
    public GameObject presentationPhotoOverlay;
    public GameObject canvas;

    /// <summary>
    /// Easing curve for the tray-track move: UpdateState feeds it progress clamped to 0..1 and
    /// lerps cookieControlSet between trayTrackStartPos and trayTrackEndPos by the result, over
    /// trayTrackDuration seconds.
    /// </summary>
    public AnimationCurve trayTrackRate;
    public float trayTrackDuration = 2;

    /// <summary>
    /// Set by the timer event once the minimum bake time has passed; Action_NagFlop only ends the
    /// wait when it is true, and EGS_OVEN_TIMER_SET clears it.
    /// </summary>
    public bool cookiesMinFinishTimePassed = false;
    /// <summary>
    /// When true, up to 2 seconds of the current state's time are added to the bake time in the
    /// burn calculation.
    /// </summary>
    public bool cookiesBurnt = false;

    public float framerateSizeScale = 1;

    /// <summary>
    /// Bake progress from 0 to 1 computed in UpdateState; it drives cookie browning, oven smoke,
    /// the door-open smoke burst above 0.9 and the analytics burnt percentage.
    /// </summary>
    public float howBurnt = 0;
    /// <summary>
    /// bakingStartTime is taken when the timer starts; bakingFinishTime stays 0 until the player
    /// responds and then freezes the elapsed time, which is why several checks test
    /// bakingFinishTime against 0.
    /// </summary>
    public float bakingStartTime = 0;
    public float bakingFinishTime = 0;
    public float bakingMaxDuration = 0;

    /// <summary>
    /// Seconds since the last SetState, in scaled time, so it stops while Time.timeScale is 0;
    /// stateChangeFrame is the frame of that change.
    /// </summary>
    public float stateTime = 0;
    public int stateChangeFrame = 0;

    /// <summary>
    /// How long the last EGS_DOUGH state lasted, stored as the game leaves it.
    /// </summary>
    public float lastDoughTime = 0;

    /// <summary>
    /// showFullIntro picks the long intro path: it starts true, is cleared once the full kitchen
    /// intro plays, and is set again when the app is paused. showMainMenu makes only the first
    /// EGS_STARTUP show the main menu.
    /// </summary>
    bool showFullIntro = true;
    bool showMainMenu = true;

    public bool bPaintToolActive = false;

    public eGameState state = eGameState.EGS_STARTUP;
    public eViewState viewState = eViewState.EVS_BING;

    /// <summary>
    /// True from EGS_COOKIE_RESULT until Reset; it switches the TakeCookie callbacks from their
    /// cutting branches to their decorating branches and stops the cut alert from firing.
    /// </summary>
    public bool postBaking = false;

    /// <summary>
    /// bingNeedsToCutCookie is raised when the player leaves the tray view with fewer than two
    /// cookies; bingHasCutCookie makes later camera arrivals show Bing's tray cookie.
    /// </summary>
    public bool bingNeedsToCutCookie = false;
    public bool bingHasCutCookie = false;
    public bool touchedDough = false;

    /// <summary>
    /// Per-tool used flags indexed by eFingerTool; Reset replaces the array with one that has only
    /// EFA_CUT marked.
    /// </summary>
    public bool[] usedTools = new bool[(int)eFingerTool.EFA_NUM];
    public float cookieRadius = 0;
    public eFingerTool fingerAction = eFingerTool.EFA_FINGERS;
    public eFingerTool bingFingerAction = eFingerTool.EFA_FINGERS;
    private bool firstEat = true;
    /// <summary>
    /// Per-tool variant index, indexed by eFingerTool: the icing entry selects from icingColours,
    /// and the shaker entries are passed to Shaker.SetShaker. Reset zeroes every entry except the
    /// cookie cutter's, which starts at 3.
    /// </summary>
    public int[] fingerActionIndex;
    public GameObject presentationTarget;
    public GameObject presentationTargetBing;
    /// <summary>
    /// One target per cookie slot, used when more than one cookie was cut; a single cookie goes to
    /// presentationTarget instead.
    /// </summary>
    public GameObject[] presentationTargets;
    /// <summary>
    /// Extra dough portions requested this round, capped at MAX_DOUGH_ADDITIONS.
    /// </summary>
    private int doughAdditions = 0;
    /// <summary>
    /// Start of the cut alert countdown; the alert fires cutAlertTime seconds later unless baking
    /// has been reached.
    /// </summary>
    private float roundStart = 0;
    /// <summary>
    /// cutAlertSet limits the cut alert to once per round; saidIntroComment limits the first
    /// camera-arrival greeting to once per round, and it is only set when a line actually plays.
    /// </summary>
    private bool cutAlertSet = false;
    private bool saidIntroComment = false;

    /// <summary>
    /// Which cut cookie is being decorated; EGS_NEXT_COOKIE_DELIVER advances it modulo
    /// playerCookieCount, and it indexes the cookie, tray and rack target arrays.
    /// </summary>
    public int cookieDecoratingIndex = 0;
    public float timeToChangeAction = 60;
    /// <summary>
    /// Idle seconds since lastActionTime before UpdateState or a camera arrival picks a new Bing
    /// action during dough or decorating; with 30 and lastActionTime at 100 it triggers once
    /// Time.time passes 130.
    /// </summary>
    public float timeToChangeBingAction = 30;
    public GameObject[] bingsCookies;
    public GameObject bingsTableTrayCookie;

    /// <summary>
    /// IsDoughLeft and Action_RequestMoreDough both compare doughAdditions against this limit.
    /// </summary>
    const int MAX_DOUGH_ADDITIONS = 3;
    /// <summary>
    /// Seconds after roundStart before the cookie cutter alert is shown, if baking has not begun by
    /// then.
    /// </summary>
    const float cutAlertTime = 180.0f;

    /// <summary>
    /// Value of stateTime when the tray-track move began; -1 means no move is running, so
    /// UpdateState leaves cookieControlSet where it is.
    /// </summary>
    private float trayTrackStart = -1;

    /// <summary>
    /// All three flags must be true before EGS_STARTUP can leave. resetFinished is driven by the
    /// Reset coroutine; the other two are not set anywhere in this class.
    /// </summary>
    public bool cutterInitialised = false;
    public bool cookiesInitialised = false;
	public bool resetFinished = false;
    /// <summary>
    /// Parent for cookies that have been eaten, so they no longer sit on the presentation targets.
    /// </summary>
    public GameObject offscreenNode = null;

    /// <summary>
    /// Time of the last idle-change or dough entry, compared against timeToChangeBingAction.
    /// </summary>
    float lastActionTime = 0;
    /// <summary>
    /// When true, the next Action_BingButton always interrupts Bing's animation, and the flag is
    /// cleared there.
    /// </summary>
    bool forceBingMoment = false;

    // Debug
    int icingColourIndex = 0;
    /// <summary>
    /// Palette indexed by fingerActionIndex[EFA_ICING] in UpdateIcingColour, so that index must
    /// stay within its length.
    /// </summary>
    public Color32[] icingColours;

    /// <summary>
    /// Claims the singleton, sizes fingerActionIndex, shows the canvas, keeps the screen awake and
    /// takes the base smoke emission rates before anything scales them.
    /// </summary>
    void Awake()
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;

        fingerActionIndex = new int[(int)eFingerTool.EFA_NUM];

        canvas.SetActive(true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        baseDoorEdgeSmokeEmissionRate = ovenSmokeDoorEdge.emissionRate;
        baseDoorOpenSmokeEmissionRate = ovenSmokeDoorOpen.emissionRate;
        baseSmokeInsideEmissionRate = ovenSmokeInside.emissionRate;

		// Clock ticks are reduced modulo int.MaxValue, so the cast to int stays non-negative.
		Random.seed = (int)(System.DateTime.Now.Ticks % int.MaxValue);

        // Analytics start here, before Start sends the first event.
        UnityAnalyticsIntegration.Init();
        FacebookAndroid.init(true);
    }

    // Use this for initialization
    void Start()
    {
        // Enters EGS_PRE_STARTUP rather than EGS_STARTUP; the first UpdateState then makes that
        // move, which counts the first play and starts the Reset coroutine.
        activeDough = playerDough;
        UIFader.SetFader(true, 0, 0);
        InitSounds();
        DevPanel.SetWidthFraction(1);
        
        UnityAnalyticsIntegration.Track("app_start", new Dictionary<string, object> { { "time" , Time.time} });

        SetState(eGameState.EGS_PRE_STARTUP);
    }

    /// <summary>
    /// Any pause, even in the middle of a round, makes the next intro the full one.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        Global.DebugLogWarning("Application paused: " + paused);

        if ( paused )
        {
            showFullIntro = true;
        }
    }

	/// <summary>
	/// Coroutine started on every EGS_STARTUP that restores round state and world objects. It runs
	/// without stopping up to its first yield, so resetFinished is already false when SetState
	/// returns. It then waits for playerDough.startInitialised, resets both doughs, waits again for
	/// createDoughInitialised before handing finger input to the dough, and sets resetFinished
	/// last.
	/// </summary>
	public IEnumerator Reset()
	{
        activeDough = playerDough;
        doughAdditions = 0;

        resetFinished = false;
        // Wait for the dough to finish it's other init
        while(!playerDough.startInitialised)
        {
            yield return null;
        }

        // Re-adds the player's base dough only after the dough has finished its own start-up.
        Event_DoughReset();

        postBaking = false;
        bingNeedsToCutCookie = false;
        bingHasCutCookie = false;
        bakingFinishTime = 0;

        eatCookieCount = 0;
        eatCookieCountOverall = 0;
        photosTaken = 0;

        // No cut alert until the kitchen intro starts the round's timer.
        roundStart = Mathf.Infinity;
        cutAlertSet = false;

        saidIntroComment = false;

        // A fresh array rather than clearing the old one in place; EFA_CUT counts as already used
        // from the start.
        usedTools = new bool[(int)eFingerTool.EFA_NUM];
        usedTools[(int)eFingerTool.EFA_CUT] = true;

        // World
        ovenSmokeDoorEdge.Stop();
        ovenSmokeDoorOpen.Stop();
        ovenSmokeInside.Stop();
        chickieTimer.SetActive(false);
        mixingBowlDough.SetActive(true);
        
        // Restarts the idle timer, so Bing's action does not change straight after a restart.
        lastActionTime = Time.time;

        ToolHUDManager.sInst.ToolHUDActive(true);
        SetFAFinger();
        // Bing's tool starts out equal to the player's, which SetFAFinger has just made
        // EFA_FINGERS.
        bingFingerAction = fingerAction;
        for (int a = 0; a < fingerActionIndex.Length; ++a )
        {
            fingerActionIndex[a] = 0;
        }
        fingerActionIndex[(int)eFingerTool.EFA_COOKIE_CUTTER] = 3;

        playerDough.gameObject.SetActive(true);
        bingDough.gameObject.SetActive(true);
        // Both doughs are reset and reprocessed before the wait below; finger input is only bound
        // to playerDough once createDoughInitialised is set.
        playerDough.Reset();
        bingDough.Reset();
        playerDough.ProcessDough(false);
        bingDough.ProcessDough(false);
        Shaker.sInst.Reset();

        while(!playerDough.createDoughInitialised)
        {
            yield return null;
        }

        FingerDrag.sInst.AssignFingerDrag(playerDough.GetComponent<DoughManager>());
        playerDough.GetComponent<DoughCutter>().SetBrowning(0);
        cookieTray.SetActive(true);
        coolingRack.SetActive(false);
        decoBowl.SetActive(false);
        presentationSet.SetActive(false);
        celebration.SetActive(false);

        presentationCamera.SetActive(false);
        presentationPhotoOverlay.SetActive(false);
        flopResponseButton.SetActive(false);

        bingsTableTrayCookie.SetActive(false);
        BingCookieManager.sInst.Reset();
        BingCookieManager.sInst.ShowCookie(false);

        // Animations
        BingAnimationManager.sInst.Reset();
        FlopAnimationManager.sInst.Reset();

        VoiceData.sInst.Reset();

        ToolHUDManager.sInst.Reset();

		// Set only after every manager has been reset, because EGS_STARTUP leaves as soon as this
		// flag and the two init flags are true.
		resetFinished = true;
	}

    // Update is called once per frame
    void Update()
    {
        // Uses scaled time, so stateTime stands still while the photo capture holds Time.timeScale
        // at 0.
        stateTime += Time.deltaTime;
        
        // No finger input during the two startup states, while Reset may still be rebuilding the
        // dough.
        if( state != eGameState.EGS_PRE_STARTUP && state != eGameState.EGS_STARTUP )
            fingerDrag.ProcessInput();

        // The tool follows the averaged finger position except while the main menu is open; the
        // bool tells it whether any finger is down.
        if (!ToolHUDManager.sInst.IsMainMenuActive())
        {
            ToolManager.sInst.UpdateTool(fingerDrag.__averageDoughPos, fingerDrag.__activeFingers > 0);
        }

        UpdateState();
    }

    /// <summary>
    /// Per-frame state logic in two passes. The first switch does continuous work: startup gating,
    /// idle Bing changes, burn and smoke, tray tracking and photo save. The second handles waits
    /// that end in a transition. The cut-alert check at the end runs in every state.
    /// </summary>
    void UpdateState()
    {
        switch(state)
        {
            case eGameState.EGS_PRE_STARTUP:
                SetState(eGameState.EGS_STARTUP);
                break;
            case eGameState.EGS_STARTUP:
                // Leaves only when both outside init flags are set and the Reset coroutine has
                // finished. The first time it opens the main menu; later passes, after
                // EGS_PRESENTATION_RESTART, go straight into play.
                if( cutterInitialised && cookiesInitialised && resetFinished )
                {
                    if (showMainMenu)
                    {
                        SetState(eGameState.EGS_MAIN_MENU);
                        showMainMenu = false;
                    }
                    else
                    {
                        Action_MainMenuPlay();
                    }
                }
                break;
            case eGameState.EGS_MAIN_MENU_FADE_PLAY:
                if( UIFader.IsFinished() )
                {
                    Action_MainMenuPlay();
                }
                
                break;
			case eGameState.EGS_DECORATING:
            case eGameState.EGS_DOUGH:
				// Idle change happens only while the camera rests on the full or cookie view.
				// After timeToChangeBingAction seconds without an action, Bing gets a new action
				// and both the camera duration and the idle timer restart.
				if (CameraSystem.sInst.camTarget == CameraSystem.eCameraTarget.ECT_FULL || CameraSystem.sInst.camTarget == CameraSystem.eCameraTarget.ECT_COOKIE)
				{
					if (!CameraSystem.sInst.IsCameraMoving() && lastActionTime + timeToChangeBingAction < Time.time)
					{
						BingAnimationManager.sInst.UpdateBingAction();
						BingAnimationManager.sInst.BingAndFlopChangeStateDecision(false, true);
						CameraSystem.sInst.currCameraDuration = 0;
						lastActionTime = Time.time;
					}
				}
                break;
            case eGameState.EGS_OVEN_TIMER_WAIT:
            case eGameState.EGS_OVEN_TIMER_RESPONSE:
                // Burn is the seconds baked so far, or the frozen duration once the player has
                // responded, plus up to 2 s of state time if already burnt, as a fraction of
                // bakingMaxDuration. Example: with start 10 and maxDuration 20, at time 25 with no
                // response it is 15/20 = 0.75; a response at 22 holds it at 12/20 = 0.6.
                howBurnt = Time.time - bakingStartTime;
                if (bakingFinishTime > 0 )
                {
                    howBurnt = bakingFinishTime - bakingStartTime;
                }
                if( cookiesBurnt )
                {   // Treat as extra time
                    howBurnt += Mathf.Clamp(stateTime, 0.0f, 2.0f);
                }
                howBurnt = Mathf.Clamp01(howBurnt / bakingMaxDuration);
                UpdateOvenSmoke();

                // Browning and smoke are refreshed every frame from the same value.
                playerDough.GetComponent<DoughCutter>().SetBrowning(howBurnt);
                break;
            case eGameState.EGS_GET_A_COOKIE:
            case eGameState.EGS_NEXT_COOKIE_REMOVE:
            case eGameState.EGS_NEXT_COOKIE_DELIVER:
            case eGameState.EGS_COOKIE_CUT_MOVE:

                // Progress is the seconds since trayTrackStart divided by trayTrackDuration,
                // clamped, then shaped by trayTrackRate. With duration 2 and start 0.5, stateTime
                // 1.5 gives progress 0.5, so the position sits at the curve's value for 0.5
                // between start and end.
                if (trayTrackStart >= 0)
                {
                    float prog = (stateTime - trayTrackStart) / trayTrackDuration;

                    cookieControlSet.transform.position = Vector3.Lerp(trayTrackStartPos, trayTrackEndPos, trayTrackRate.Evaluate(Mathf.Clamp01(prog)));
                }
                break;
            case eGameState.EGS_PRESENTATION_PHOTO_SHOW:
                // After 1.05 s of showing the photo the save is released; this call repeats every
                // later frame for as long as the state lasts.
                if( stateTime >= 1.05f )
                {
                    PhotoManager.sInst.UnwaitSave();
                }
                break;
            case eGameState.EGS_PRESENTATION_PHOTO_WAIT:
                // Polled while time is frozen; the move to EGS_PRESENTATION_PHOTO_SHOW runs
                // Event_PhotoTakenPreSave, which restores Time.timeScale.
                if( PhotoManager.sInst.photoSaveWaiting )
                {
                    SetState(eGameState.EGS_PRESENTATION_PHOTO_SHOW);
                }
                break;
        }

        switch(state)
        {
            case eGameState.EGS_NEXT_COOKIE_PRE_REMOVE:
                if( stateTime >= nextCookiePreDelay )
                {
                    SetState(eGameState.EGS_NEXT_COOKIE_REMOVE);
                }
                break;
            // Fade-driven states move on only once UIFader reports that the fade is done.
            case eGameState.EGS_PRESENTATION_IN:
                if( UIFader.IsFinished() )
                {
                    SetState(eGameState.EGS_PRESENTATION);
                }
                break;
            case eGameState.EGS_PRESENTATION_TO_BACK:
                if( UIFader.IsFinished() )
                {
                    // The view is set to EVS_MENU, the decorating props are restored, the menu is
                    // hidden and the fader cleared, and only then does the game go back to
                    // fetching a cookie.
                    SetViewState(eViewState.EVS_MENU, true);
                    ShowDecoratingFromPresentation();
                    ToolHUDManager.sInst.HideMenu();
                    UIFader.SetFader(false);
                    SetState(eGameState.EGS_GET_A_COOKIE);
                }
                break;
            case eGameState.EGS_PRESENTATION_RESTART:
                // Waits for the fade and at least 2 s, then returns to EGS_STARTUP, which reruns
                // Reset. Because showMainMenu is already false, it then goes straight back into
                // play.
                if( UIFader.IsFinished() && stateTime > 2 )
                {
                    SetState(eGameState.EGS_STARTUP);
                }
                break;
            case eGameState.EGS_PRESENTATION_REPEAT:
                if( UIFader.IsFinished() )
                {
                    // Repeating the presentation clears eatCookieCount, so ShowPresentation puts
                    // every cookie back on its target.
                    BingAnimationManager.sInst.Reset();
                    eatCookieCount = 0;
                    SetState(eGameState.EGS_PRESENTATION);
                }
                break;
            case eGameState.EGS_PRESENTATION_PHOTO:
                // Captures only once the camera has stopped, at least three frames have passed
                // since the state change and more than 1 s has elapsed. Time.timeScale 0 then
                // freezes animations while PhotoManager saves.
                if( !CameraSystem.sInst.IsCameraMoving() && Time.frameCount > stateChangeFrame + 2 && stateTime > 1.0f )
                {
                    Time.timeScale = 0;
                    PhotoManager.sInst.SavePictureWait();
                    SetState(eGameState.EGS_PRESENTATION_PHOTO_WAIT);
                }
                break;
        }

        // Delay for player response to cut alert
        if( cutAlertSet == false && postBaking == false && Time.time > roundStart + cutAlertTime )
        {
            // Reached once per round, cutAlertTime seconds after roundStart, and never after
            // baking; while roundStart is infinite after Reset, the sum is infinite and the test
            // stays false.
            ToolHUDManager.sInst.EnableCookieCutterAlert();
            cutAlertSet = true;
        }
    }

    /// <summary>
    /// Runs a transition in a fixed order: analytics for the new state, exit actions for the old
    /// state, then the state, stateTime and stateChangeFrame are updated, conversations are
    /// switched off, and entry actions run. Calling it for the current state still reruns the entry
    /// actions and restarts stateTime.
    /// </summary>
    void SetState(eGameState newGS)
    {
        Global.DebugLog("T: " + Time.time + "  GameManager New State: " + newGS);
        // Analytics go out before the state changes, so the EGS_COOKIE_RESULT event uses the
        // howBurnt left by the last oven frame.
        SetAnalytics(newGS);
        eGameState lastState = state;
        switch(state)
        {
            case eGameState.EGS_DOUGH:
                lastDoughTime = stateTime;
                break;
            case eGameState.EGS_PRESENTATION_EAT:
                // The entry action has already incremented eatCookieCount, so (eatCookieCount+1)%2
                // points back at the cookie just eaten for the first two eats: a count of 1 gives
                // index 0 and a count of 2 gives index 1. That cookie is moved under
                // offscreenNode.
                playerDough.dc.cookies[(eatCookieCount+1)%2].GetComponent<ObjectTracker>().SetFakeParent(offscreenNode);
                break;
            case eGameState.EGS_KITCHEN_INTRO:
                // Leaving the kitchen intro picks Flop's lines by how far the dough has been
                // rolled; the extra rolling line is in the list only while doughRollingAmount is
                // below 1.
                if (playerDough.doughDMod.doughRollingAmount < 1.0f)
                {
                    VoiceData.sInst.PlayFlopVoices(2, "fLSTakeALook", "fLSRollItFlatb", "fLSHeretry", "flsSeeWhatUCanDo");
                }
                else
                {
                    VoiceData.sInst.PlayFlopVoices(2, "fLSTakeALook", "fLSHeretry", "flsSeeWhatUCanDo");
                }
                VoiceData.sInst.PlayBingVoices(4, "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "ls34BopBop");
                break;
        }
        state = newGS;
        stateTime = 0;
        stateChangeFrame = Time.frameCount;
        
        // Conversations are always switched off on a state change, but the second argument is
        // false when entering EGS_COOKIE_CUT_MOVE or re-entering EGS_DOUGH.
        bool doConvIfNec = newGS != eGameState.EGS_COOKIE_CUT_MOVE;
        if( lastState == state && state == eGameState.EGS_DOUGH )
            doConvIfNec = false;
        ConversationManager.sInst.EnableConversations(false, doConvIfNec);
        
        switch(newGS)
        {
            case eGameState.EGS_STARTUP:
                
                // Each STARTUP counts a play and restarts Reset; the mixing bowl stays hidden
                // until Event_FlopIntroFinished shows it again.
                playCount++;
                StartCoroutine(Reset());
                UIFader.SetFader(false);
                mixingBowl.SetActive(false);
                flopResponseButton.SetActive(false);
                break;
            case eGameState.EGS_MAIN_MENU:
				// The loader is only stopped when one exists.
				if( Loader.sInst )
				{
                	Loader.sInst.StopLoader();
				}
                VoiceData.sInst.SetMusic("Music/BB_061_EP158_IceCream_MC6");

                ToolHUDManager.sInst.ShowMainMenu();
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OFF);
                break;
            case eGameState.EGS_OUTSIDE_INTRO:
                
                ToolHUDManager.sInst.HideMenu();
                CameraSystem.sInst.EnableCamera(true);
                introFrame.SetActive(true);
                introFrame.GetComponent<Animator>().StopPlayback();
                introFrame.GetComponent<Animator>().Play("Intro");
                break;
            case eGameState.EGS_KITCHEN_INTRO:
            case eGameState.EGS_DELIVER_BING_DOUGH:
                // The full intro snaps the camera high and then moves it to the logo, and it runs
                // only once until the next pause; otherwise a shorter start moves to the full view
                // with the short Bing and Flop intro states.
                if (showFullIntro)
                {
                    CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_INTRO_HIGH_START, true);
                    CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_INTRO_LOGO, 0.55f);
                    BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_IDLE_M);
                    FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_INTRO_PRE_ROLL_M);
                    flourFrame.GetComponent<Animator>().Play("FlourInit");
                    showFullIntro = false;
                }
                else
                {
                    CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_INTRO_HIGH_START, true);
                    CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL, 0.25f);
                    BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_STARTUP_SHORT_M);
                    FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_INTRO_STEP_UP_M);
                    VoiceData.sInst.SetMusic("Music/BingBakeApp_Music_PresentationTo Home_1");
                }
                // Starts the countdown for the cut alert in UpdateState.
                roundStart = Time.time;
                break;
            case eGameState.EGS_DOUGH:
                ShowHUDButtons(true);
                mixingBowl.SetActive(true);
                // The second argument is true only when arriving from another state, so
                // re-entering dough does not pass it again.
                ConversationManager.sInst.EnableConversations(true, lastState != state, 5.0f);
                lastActionTime = Time.time;
                break;
            case eGameState.EGS_COOKIE_CUT_MOVE:
                cookieControlSet.SetActive(true);
                cookieControlSet.GetComponent<Animator>().Play("CookieControl_Take");
                break;
            case eGameState.EGS_OVEN_PREROLL:
                
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL_CLOSE, true);
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL, 0.15f);
                ShowHUDButtons(false);
                VoiceData.sInst.StopAllVoices(false);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_OVEN_PREROLL_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_PREROLL_M);
                VoiceData.sInst.SetMusic("Music/BB_054_EP150_DragonBrea_1", 9e9f);
                break;
            case eGameState.EGS_OVEN_LOADING:
                // The cookie tray and bowl are hidden, and the cut cookies are moved onto Flop's
                // tray targets.
                cookieTray.SetActive(false);
                mixingBowl.SetActive(false);
                SetCookiesInFlopsTray();
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_OVEN, true);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_OVEN_LOADING_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_LOADING_M);
                break;
            case eGameState.EGS_OVEN_TIMER_SET:
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_OVEN_CLOSE, true);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_OVEN_TIMER_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_M);
                // Both bake flags are cleared every time the timer is set; the timer events and
                // the burn calculation read them during the wait.
                cookiesMinFinishTimePassed = false;
                cookiesBurnt = false;

                chickieTimer.SetActive(true);
                chickieTimer.GetComponent<Animator>().Play("ChickieTimerFull");
                break;
            case eGameState.EGS_OVEN_TIMER_WAIT:
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_WAIT_M);
                flopResponseButton.SetActive(true);
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_OVEN_FAR, 0.15f);
				// Only the field changes, not the camera, which has just been pointed at the oven.
				sInst.SetViewStateOnly( GameManager.eViewState.EVS_MENU );
                break;
            case eGameState.EGS_OVEN_TIMER_RESPONSE:
                // The first response freezes the bake duration in UpdateState; going back to
                // waiting through Event_ReturnToOvenWait keeps this value, and a second response
                // overwrites it.
                bakingFinishTime = Time.time;
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_M);
                break;
            case eGameState.EGS_OVEN_TIMER_RESPONSE_RETURN:
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_WAIT_M);
                break;
            case eGameState.EGS_COOKIE_RESULT:
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_OVEN, true);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIE_RESULT_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIE_RESULT_M);
                // From here on the TakeCookie callbacks take their decorating branches and the cut
                // alert no longer fires.
                postBaking = true;
                flopResponseButton.SetActive(false);
                playerDough.gameObject.SetActive(false);
                bingDough.gameObject.SetActive(false);
                mixingBowl.SetActive(false);
                SetFAIcing(true);             // Default on icing
                BingAnimationManager.sInst.UpdateBingAction();

                Sounds.Stop("SFX/BNG_APP_BakeFX_TimerTick");

                // Hide timer delayed - leave control for a while
                chickieTimer.GetComponent<Animator>().Play("ChickieTimerOffscreen");

                // Decorating starts with cookie 0 and no tray move running.
                cookieDecoratingIndex = 0;
                trayTrackStart = -1;

                break;
            case eGameState.EGS_COOKIE_TO_RACK:
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_OVEN, true);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIE_TO_RACK_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIE_TO_RACK_M);
                break;
            case eGameState.EGS_COOKIES_DELIVER:
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL, true);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIES_DELIVER_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIES_DELIVER_M);
                FingerDrag.lastPressTime = Time.time;
                VoiceData.sInst.SetMusic("Music/BingBakeApp_Music_DecorationtoPresentation_1a_Shorter");
                break;
            case eGameState.EGS_GET_A_COOKIE:
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_TABLE, true);
                FlopAnimationManager.sInst.StartIdle();
                FingerDrag.lastPressTime = Time.time;
                cookieControlSet.SetActive(true);
                // Cookies go to the cooling rack and the lift begins: TakeCookieOut sets
                // trayTrackStart to the freshly zeroed stateTime. The path is then set from tray
                // target 0 to the dough position, and both are in place before the next
                // UpdateState lerps.
                SetCookiesInRack();
                TakeCookieOut();
                StartCookieDelivery(playerDough.GetComponent<DoughCutter>().cookieTrayTargets[0].transform.position, playerDough.transform.position);
                break;
            case eGameState.EGS_DECORATING:
                coolingRack.SetActive(true);
                decoBowl.SetActive(true);
                activeDough.SetCollision(true);
                BingCookieManager.sInst.ShowCookie(true);
                BingAnimationManager.sInst.SetCookieDecorationPosition();
                ConversationManager.sInst.EnableConversations(true, 5.0f);
                lastActionTime = Time.time;
                trayTrackStart = -1;
                
                // Action_BingButton only acts from EVS_TABLE, so the table view is set first; the
                // button then switches to EVS_MENU and starts Bing's view animation.
                SetViewState(eViewState.EVS_TABLE, false);
                Action_BingButton();
                break;
            case eGameState.EGS_NEXT_COOKIE_PRE_REMOVE:
                SetViewState(eViewState.EVS_TABLE, false);
                ToolHUDManager.sInst.HideMenu();
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_TABLE, false);
                break;
            case eGameState.EGS_NEXT_COOKIE_REMOVE:
                cookieControlSet.SetActive(true);
                cookieControlSet.GetComponent<Animator>().Play("CookieControl_Take");
                break;
            case eGameState.EGS_NEXT_COOKIE_DELIVER:
                cookieControlSet.SetActive(true);
                // Advances to the next cut cookie with wrap-around: with 3 cookies, index 2
                // becomes 0.
                cookieDecoratingIndex = (cookieDecoratingIndex + 1) % playerDough.GetComponent<DoughCutter>().playerCookieCount;
                StartCookieDelivery(playerDough.GetComponent<DoughCutter>().cookieTrayTargets[cookieDecoratingIndex].transform.position, playerDough.transform.position);
                cookieControlSet.GetComponent<Animator>().Play("CookieControl_LiftAndDeliver");
                StartGlovesTrack();
                break;
            case eGameState.EGS_PRESENTATION_IN:
                // Every presentation entry starts counting eats from zero.
                eatCookieCount = 0;
                UIFader.SetFader(true);
                ToolHUDManager.sInst.HideMenu();
                VoiceData.sInst.FadeOutVoices(0.4f);
                break;
            case eGameState.EGS_PRESENTATION:
                ToolHUDManager.sInst.ShowPresentationMenu();
                // Voices are cut only while nothing has been eaten this round, and the music
                // restarts only while nothing has been eaten in this pass.
                if (eatCookieCountOverall == 0)
                {
                    VoiceData.sInst.StopAllVoices(false);
                }
                SetViewState(eViewState.EVS_PRESENTATION, true);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIES_PRESENTATION_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_M);
                ShowPresentation();
                if (eatCookieCount == 0)
                {
                    VoiceData.sInst.SetMusic("Music/BingBakeApp_Music_Presentation");
                }
                
                UIFader.SetFader(false);
                break;
            case eGameState.EGS_PRESENTATION_TO_BACK:
                ToolHUDManager.sInst.ToolHUDActive(false);
                UIFader.SetFader(true);
                VoiceData.sInst.FadeOutMusic();
                VoiceData.sInst.StopAllVoices(false);
                break;
            case eGameState.EGS_PRESENTATION_RESTART:
                UIFader.SetFader(true);
                VoiceData.sInst.FadeOutMusic();
                VoiceData.sInst.StopAllVoices(false);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_STARTUP_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_IDLE_M);
                ConversationManager.sInst.EnableConversations(false, true);
                break;
            case eGameState.EGS_PRESENTATION_REPEAT:
                UIFader.SetFader(true);
                break;
            case eGameState.EGS_PRESENTATION_PHOTO:
                presentationCamera.SetActive(false);
                presentationPhotoOverlay.SetActive(true);
                VoiceData.sInst.StopAllVoices(false);
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIES_PRESENTATION_PHOTO_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_PHOTO_M);
                ToolHUDManager.sInst.HideMenu(0);
                
                photosTaken++;
                break;
            case eGameState.EGS_PRESENTATION_PHOTO_WAIT:
                // 30% chance of a Bing line while waiting for the save.
                if( Global.RandomPercentage(30) )
                {
                    VoiceData.sInst.PlayBingVoices("Bing/20_BingBakeApp_BingPU_Ah Picture!");
                }
                break;
            case eGameState.EGS_PRESENTATION_EAT:
                VoiceData.sInst.StopAllVoices(false);
                FlopAnimationManager.sInst.FlopStopAuxAnims();
                BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIES_PRESENTATION_EAT_M);
                FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_EAT_M);
                ToolHUDManager.sInst.HideMenu();
                
                // The cookie at eatCookieCount is attached to the eat animator. The long eat plays
                // only for the first eat since launch, because firstEat is never set back to true.
                // The count is then raised, and the exit action and Event_FinishEating rely on
                // that.
                playerDough.dc.cookies[eatCookieCount].GetComponent<ObjectTracker>().SetFakeParent(eatAnimator.gameObject);
                playerDough.dc.cookies[eatCookieCount].SetActive(true);
                eatAnimator.SetBool("Long Eat", firstEat);
                eatAnimator.Play((eatCookieCount == 0 ? "TakeCookieToEat01" : "TakeCookieToEat02"));
                firstEat = false;
                eatCookieCount++;
                eatCookieCountOverall++;
                break;
            case eGameState.EGS_PRESENTATION_PHOTO_SHOW:
                // Entry goes through Event_PhotoTakenPreSave, which also restores time and
                // restarts stateTime.
                Event_PhotoTakenPreSave();
                break;
        }
    }

    /// <summary>
    /// Sends a state_change event only for the states listed here; every other state sends nothing.
    /// </summary>
    void SetAnalytics(eGameState newGS)
    {
        switch(newGS)
        {
            case eGameState.EGS_STARTUP:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "startup" } });
                break;
            case eGameState.EGS_DOUGH:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "dough" } });
                break;
            case eGameState.EGS_OVEN_PREROLL:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "baking" },
                    { "CookiesCut", sInst.playerDough.dc.playerCookieCount } });
                break;
            case eGameState.EGS_COOKIE_RESULT:
                // Maps howBurnt from 0..1 to -100..100 around 0.5: 0.75 gives 50, 0.5 gives 0 and
                // 0 gives -100.
                int burntPerc = Mathf.RoundToInt((howBurnt - 0.5f) * 200);
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "baking_result" },
                    { "BurntPercentage", burntPerc } });
                break;
            case eGameState.EGS_DECORATING:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "decorating" } });
                break;
            case eGameState.EGS_PRESENTATION:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "presentation" } });
                break;
            case eGameState.EGS_PRESENTATION_TO_BACK:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "back_to_decorating" } });
                break;
            case eGameState.EGS_PRESENTATION_PHOTO:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "take_photo" } });
                break;
            case eGameState.EGS_PRESENTATION_RESTART:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "restart" } });
                break;
            case eGameState.EGS_PRESENTATION_EAT:
                UnityAnalyticsIntegration.Track("state_change", new Dictionary<string, object> { { "state_name", "eat" } });
                break;
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus)
        {
            UnityAnalyticsIntegration.Track("focus_event", new Dictionary<string, object> { { "focus_state", "has_focus" } });
        }
        else
        {
            UnityAnalyticsIntegration.Track("focus_event", new Dictionary<string, object> { { "focus_state", "lost_focus" } });
        }
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// Reads the colour for the current icing variant; Action_MainMenuPlay calls it before each
    /// round.
    /// </summary>
    public void UpdateIcingColour()
    {
        icingColour = icingColours[fingerActionIndex[(int)eFingerTool.EFA_ICING]];
    }

    void NextSprinkles()
    {
        Shaker.sInst.NextSprinkles();
    }

    /// <summary>
    /// Each SetFA method records a tool in fingerAction and asks ToolManager to select one.
    /// </summary>
    public void SetFAFinger()
    {
        fingerAction = eFingerTool.EFA_FINGERS;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_FINGERS);
    }

    public void SetFACut()
    {
        fingerAction = eFingerTool.EFA_CUT;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_CUT);
    }

    public void SetFARollingPin()
    {
            fingerAction = eFingerTool.EFA_ROLLING_PIN;
            ToolManager.sInst.SelectTool(eFingerTool.EFA_ROLLING_PIN);
    }

    public void SetFACutter()
    {
        fingerAction = eFingerTool.EFA_COOKIE_CUTTER;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_COOKIE_CUTTER);
    }

    /// <summary>
    /// setDefault is passed on to ToolManager; EGS_COOKIE_RESULT uses true and the menu button uses
    /// false.
    /// </summary>
    public void SetFAIcing(bool setDefault)
    {
        fingerAction = eFingerTool.EFA_ICING;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_ICING, setDefault);
    }
    
    public void SetFAGeneral(eFingerTool newFT)
    {
        fingerAction = newFT;
        ToolManager.sInst.SelectTool(newFT);
    }

    public void SetFASprinkles()
    {
        fingerAction = eFingerTool.EFA_SPRINKLES;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_SPRINKLES);
    }

    public void SetFAHealthy()
    {
        fingerAction = eFingerTool.EFA_HEALTHY;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_SPRINKLES);
    }

    public void SetFASweets()
    {
        fingerAction = eFingerTool.EFA_SWEETS;
        ToolManager.sInst.SelectTool(eFingerTool.EFA_SPRINKLES);
    }

    /// <summary>
    /// Endpoints of the tray-track move, written by the StartCookie methods and TakeCookieOut and
    /// read by UpdateState.
    /// </summary>
    Vector3 trayTrackStartPos;
    Vector3 trayTrackEndPos;

    /// <summary>
    /// Places cookieControlSet at the cut point, stores the path to the tray, picks a reaction line
    /// and enters EGS_COOKIE_CUT_MOVE. The move itself only animates once StartGlovesTrack sets
    /// trayTrackStart.
    /// </summary>
    public void StartCookieCutRemoval(Vector3 cutPos, Vector3 targetTrayPos)
    {
        cookieControlSet.transform.position = cutPos;
        trayTrackStartPos = cutPos;
        trayTrackEndPos = targetTrayPos;
        VoiceData.sInst.StopAllVoices(false);

        // If shape is needed but not present
        int needsCookieBonus = playerDough.GetComponent<DoughCutter>().currentCutter == 2 || playerDough.GetComponent<DoughCutter>().currentCutter == 4 || playerDough.GetComponent<DoughCutter>().currentCutter == 5 ? -15 : 0;

        if (Global.RandomPercentage(25 + needsCookieBonus))
        {
            if (Global.RandomPercentage(50))
            {
                VoiceData.sInst.AddConversation("Flop", "fLSYouDidIt", "Bing", "ls52aYay");
            }
            else
            {
                VoiceData.sInst.PlayFlopVoices("fLSYouDidIt", "Flop/Cutting/6ThatsIt");
            }
        }
        else if (Global.RandomPercentage(35 + needsCookieBonus) && playerDough.GetComponent<DoughCutter>().playerCookieCount == 0)
        {
            VoiceData.sInst.PlayBingVoices("ls49ThereShape");
        }
        else
        {
            bool didPlay = false;

            switch (playerDough.GetComponent<DoughCutter>().currentCutter)
            {
                case 2:
                    // Star
                    didPlay = VoiceData.sInst.PlayFlopVoices("Flop/Cutting/13.ThatsAGoodStar");
                    break;
                case 4:
                    // Heart
                    didPlay = VoiceData.sInst.PlayFlopVoices("Flop/Cutting/16.AhAHeart");
                    break;
                case 5:
                    // Flower
                    didPlay = VoiceData.sInst.PlayFlopVoices("Flop/Cutting/17.WhatANiceFlower", "Flop/Cutting/17a.WhatANiceFlower");
                    break;
                default:
                    didPlay = VoiceData.sInst.PlayFlopVoices("Flop/Cutting/11.I'llJustPopItOnTheTray", "Flop/Cutting/12.ThereWeGoGentlyDoesIt", "Flop/Cutting/15.ThatsAGoodOne", "Flop/Cutting/15a.ThatsAGoodOne");
                    break;
            }
            // If the chosen line did not play, the generic list is tried as a fallback.
            if (!didPlay)
            {
                VoiceData.sInst.PlayFlopVoices("Flop/Cutting/11.I'llJustPopItOnTheTray", "Flop/Cutting/12.ThereWeGoGentlyDoesIt", "Flop/Cutting/15.ThatsAGoodOne", "Flop/Cutting/15a.ThatsAGoodOne");
            }
        }

        Global.DebugLog("Cookie cut: T " + Time.frameCount);
        SetState(eGameState.EGS_COOKIE_CUT_MOVE);
    }

    /// <summary>
    /// Same setup as StartCookieCutRemoval, without any voice line.
    /// </summary>
    public void StartCookieSwapOut(Vector3 cutPos, Vector3 targetTrayPos)
    {
        cookieControlSet.transform.position = cutPos;
        trayTrackStartPos = cutPos;
        trayTrackEndPos = targetTrayPos;
        SetState(eGameState.EGS_COOKIE_CUT_MOVE);
    }

    /// <summary>
    /// Only sets the path; the move starts when StartGlovesTrack sets trayTrackStart.
    /// </summary>
    public void StartCookieDelivery(Vector3 startPos, Vector3 targetPos)
    {
        cookieControlSet.SetActive(true);
        cookieControlSet.transform.position = startPos;
        trayTrackStartPos = startPos;
        trayTrackEndPos = targetPos;
    }

    /// <summary>
    /// Starts the lift for the current phase. Before baking it asks DoughCutter to take the cookie
    /// out and fades the tool. After baking it either returns the decorated cookie to its rack
    /// slot, in EGS_NEXT_COOKIE_REMOVE, or lifts toward the path the caller has already set.
    /// </summary>
    public void TakeCookieOut()
    {
        if( postBaking )    // Baked and on the cooling rack ready for decoration
        {
            if( state == eGameState.EGS_NEXT_COOKIE_REMOVE )  // Putting back on rack?
            {
                StartCookieDelivery(playerDough.transform.position, playerDough.GetComponent<DoughCutter>().coolingRackTargets[cookieDecoratingIndex].transform.position);    // deliver
                cookieControlSet.GetComponent<Animator>().Play("CookieControl_LiftAndRemove");
                StartGlovesTrack();

                // The decorated cookie is re-parented to its rack slot, so it stays there while
                // the next one is delivered.
                activeDough.GetComponent<ObjectTracker>().SetFakeParent(playerDough.GetComponent<DoughCutter>().coolingRackTargets[cookieDecoratingIndex]);
            }
            else
            {
                cookieControlSet.GetComponent<Animator>().Play("CookieControl_LiftAndDeliver");
                StartGlovesTrack();
            }
        }
        else
        {
            playerDough.GetComponent<DoughCutter>().TakeCookieOut();
            ToolManager.sInst.ForceFadeCurrentTool();
            cookieControlSet.GetComponent<Animator>().Play("CookieControl_LiftAndDeliver");
            StartGlovesTrack();
        }
    }

    /// <summary>
    /// After baking, this makes the delivered cookie the one being decorated through GetACookie,
    /// except when a cookie is being put back, which needs nothing. Before baking it shows the cut
    /// cookie.
    /// </summary>
    public void TakeCookieOnTarget()
    {
        if (postBaking)
        {
            if (state == eGameState.EGS_NEXT_COOKIE_REMOVE)  // Putting back on rack?
            {
            }
            else
            {
                FlopAnimationManager.sInst.ResetTableTime();
                GetACookie(cookieDecoratingIndex);
            }
        }
        else
        {
            playerDough.GetComponent<DoughCutter>().ShowCurrentCookie();
        }
    }

    /// <summary>
    /// Ends the carry by switching the control set off. After baking it enters decorating, fades
    /// table decorations within cookieRadius of the dough and flags an icing collider refresh.
    /// Before baking it returns to EGS_DOUGH after a cut, unless a Bing moment is on.
    /// </summary>
    public void TakeCookieFinished()
    {
        cookieControlSet.GetComponent<Animator>().Play("CookieControl_Off");
        cookieControlSet.SetActive(false);
        if (postBaking)
        {
            Event_DecoratingMode();
            Shaker.sInst.FadeNearbyTableDecorations(playerDough.transform.position, cookieRadius);
            activeDough.touchedIcing = true;
            activeDough.icingDMod.updateCollider = true;
        }
        else
        {
            if (state == eGameState.EGS_COOKIE_CUT_MOVE && !IsBingMoment())
            {
                SetState(eGameState.EGS_DOUGH);
            }
        }
    }

    public void TakeCookieLookAtTarget()
    {
        if (!postBaking)
        {
            CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_TRAY);
        }
    }

    /// <summary>
    /// After looking at the tray, two or more cookies send the round to the oven; fewer hand the
    /// cutting to Bing with the cut-moment camera.
    /// </summary>
    public void TakeCookieFinishedViewing()
    {
        if (!postBaking)
        {
            
            if (playerDough.GetComponent<DoughCutter>().playerCookieCount >= 2)
            {
                SetState(eGameState.EGS_OVEN_PREROLL);
            }
            else
            {
                bingNeedsToCutCookie = true;
                BingAnimationManager.sInst.StartViewAnim(false, true);
                SetViewState(eViewState.EVS_BING, true);
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_CUT_MOMENT, true);
                CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL, 0.015f);
                
                VoiceData.sInst.SetMusic("Music/BingBakeApp_Music_PresentationTo Home_2");
            }
        }
    }

    /// <summary>
    /// Stops the track, shows the cookie just returned again (cookieDecoratingIndex has not
    /// advanced yet), and moves to EGS_NEXT_COOKIE_DELIVER, whose entry advances the index.
    /// </summary>
    public void TakeCookieRemoved()
    {
        trayTrackStart = -1;
        playerDough.GetComponent<DoughCutter>().cookies[cookieDecoratingIndex].SetActive(true);
        SetState(eGameState.EGS_NEXT_COOKIE_DELIVER);
    }

    /// <summary>
    /// Because SetState zeroes stateTime, a call made during a state's entry actions starts the
    /// move at 0.
    /// </summary>
    void StartGlovesTrack()
    {
        trayTrackStart = stateTime;
    }

    /// <summary>
    /// Maps a menu tool button to its setter; the four shaker tools also pass their current variant
    /// index to Shaker. Values with no case are ignored.
    /// </summary>
    public void SceneMenuButtonPressed(eFingerTool buttonAction)
    {
        switch (buttonAction)
        {
            case eFingerTool.EFA_FINGERS:
                SetFAFinger();
                break;
            case eFingerTool.EFA_CUT:
                SetFACut();
                break;
            case eFingerTool.EFA_ROLLING_PIN:
                SetFARollingPin();
                break;
            case eFingerTool.EFA_COOKIE_CUTTER:
                SetFACutter();
                break;
            case eFingerTool.EFA_ICING:
                SetFAIcing(false);
                break;
            case eFingerTool.EFA_SPRINKLES:
            case eFingerTool.EFA_HEALTHY:
            case eFingerTool.EFA_SWEETS:
            case eFingerTool.EFA_CARROTS:
                Shaker.sInst.SetShaker(buttonAction, fingerActionIndex[(int)buttonAction]);
                SetFAGeneral(buttonAction);
                
                break;
        }
    }

//-------------------------------------------------------------

    public void GetACookie(int cookie)
    {
        // Makes the given cookie the target of finger input and of activeDough, and attaches it to
        // the playerDough object.
        FingerDrag.sInst.AssignFingerDrag(playerDough.GetComponent<DoughCutter>().cookies[cookie].GetComponent<DoughManager>(), true);
        playerDough.GetComponent<DoughCutter>().cookies[cookie].GetComponent<ObjectTracker>().SetFakeParent(playerDough.gameObject);
        activeDough = playerDough.GetComponent<DoughCutter>().cookies[cookie].GetComponent<DoughManager>();
    }

    public void SpeedNormal()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Doubles on each call, 1 then 2 then 4, until SpeedNormal sets it back.
    /// </summary>
    public void SpeedDouble()
    {
        Time.timeScale *= 2;
    }

    public void Event_FlopIntroFinished()
    {
        Global.DebugLogWarning("EVENT: Event_FlopIntroFinished");
        // At the end of the intro, switches to the table view with a forced max speed of 0.3,
        // gives the player the rolling pin and plays the bowl delivery.
        SetViewState(eViewState.EVS_TABLE, false, 0.3f);
        SetFARollingPin();
        mixingBowl.SetActive(true);
        mixingBowl.GetComponent<Animator>().Play("BowlDeliverPlayerDoughIntro");
    }

    public void Event_DoughAdded()
    {
        Global.DebugLogWarning("EVENT: Event_DoughAdded");
        playerDough.AddDough(true, false);
        FlopAnimationManager.sInst.ResetTableTime();
        Sounds.Play("SFX/BNG_APP_BakeFX_DoughDrop1");
        // The bowl's dough stays visible while portions remain; after the third request
        // doughAdditions is 3, so the bowl empties as that portion lands.
        mixingBowlDough.SetActive(doughAdditions < MAX_DOUGH_ADDITIONS);
    }

    public void Event_DoughReset()
    {
        Global.DebugLogWarning("EVENT: Event_DoughReset");
        playerDough.AddDough(false, true);
    }

    public void Event_DeliverBingsDough(bool forceUpdate = false)
    {
        Global.DebugLogWarning("EVENT: Event_DeliverBingsDough");
        bingDough.AddDough(true, true);
        // forceUpdate also reprocesses Bing's dough straight away.
        if (forceUpdate)
        {
            bingDough.ProcessDough(false);
        }
    }

    public void Event_GotoOven()
    {
        Global.DebugLogWarning("EVENT: Event_GotoOven");
        SetState(eGameState.EGS_OVEN_LOADING);
    }

    public void Event_LookAtOven()
    {
        Global.DebugLogWarning("EVENT: Event_LookAtOven");
        SetState(eGameState.EGS_OVEN_TIMER_SET);
    }

    public void Event_ChickieTimerStart()
    {
        // Only a start during EGS_OVEN_TIMER_SET counts, and the bake clock starts here.
        if (state == eGameState.EGS_OVEN_TIMER_SET)
        {
            bakingStartTime = Time.time;
            SetState(eGameState.EGS_OVEN_TIMER_WAIT);
        }
    }

    public void Event_ChickieTimerMinTime()
    {
        sInst.cookiesMinFinishTimePassed = true;
    }

    public void Event_ChickieTimerNearBurnt()
    {
        // The smoke warning is skipped once the player has already responded this round.
        if (bakingFinishTime == 0)
        {
            VoiceData.sInst.PlayBingVoices("ls62SmokeComing");
        }
    }

    public void Event_ChickieTimerFinished()
    {
        Global.DebugLogWarning("EVENT: Event_ChickieTimerFinished");

        // The timer's end only matters during the wait; a response already under way is not
        // restarted.
        if (state == eGameState.EGS_OVEN_TIMER_WAIT)
        {
            SetState(eGameState.EGS_OVEN_TIMER_RESPONSE);
        }
    }

    public void Event_CookiesFromOven()
    {
        Global.DebugLogWarning("EVENT: Event_CookiesFromOven");
        SetState(eGameState.EGS_COOKIE_RESULT);
    }

    public void Event_CookiesToRack()
    {
        Global.DebugLogWarning("EVENT: Event_CookiesToRack");
        SetState(eGameState.EGS_COOKIE_TO_RACK);
    }

    public void Event_CookiesDeliver()
    {
        Global.DebugLogWarning("EVENT: Event_CookiesDeliver");
        SetState(eGameState.EGS_COOKIES_DELIVER);
    }

    public void Event_ReturnToOvenWait()
    {
        Global.DebugLogWarning("EVENT: Event_ReturnToOvenWait");

        // Going back to waiting keeps bakingFinishTime, so the burn value stays frozen at the
        // first response.
        SetState(eGameState.EGS_OVEN_TIMER_WAIT);
    }

    public void Event_FadeOutOven()
    {
        Global.DebugLogWarning("EVENT: Event_FadeOutOven");
        FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_PROCEED_M);
    }

    public void Event_GetACookie()
    {
        Global.DebugLogWarning("EVENT: Event_GetACookie");
        SetState(eGameState.EGS_GET_A_COOKIE);
    }

    public void Event_DecoratingMode()
    {
        Global.DebugLogWarning("EVENT: Event_CookiesDeliver");
        SetState(eGameState.EGS_DECORATING);
    }

    public void Event_IntroFadeStart()
    {
        Global.DebugLogWarning("EVENT: Event_IntroFadeStart");
        SetState(eGameState.EGS_KITCHEN_INTRO);
    }

    /// <summary>
    /// Writes state directly instead of through SetState, so no analytics or entry actions run;
    /// zeroing stateTime makes the 1.05 s delay in UpdateState count from here.
    /// </summary>
    public void Event_PhotoTakenPreSave()
    {
        UIFader.SetFader(false, 1, 0.5f, true);
        PhotoManager.sInst.ShowPhotoFrame(true);
        presentationPhotoOverlay.SetActive(false);
        state = eGameState.EGS_PRESENTATION_PHOTO_SHOW;

        Time.timeScale = 1;         // Had to pause time to freeze the state
        stateTime = 0;
    }

    public void Event_PhotoTaken()
    {
        ToolHUDManager.sInst.ShowPhotoMenu();
    }

    /// <summary>
    /// Returns to EGS_PRESENTATION without SetState, so ShowPresentation and the presentation music
    /// do not run again; only the menu and the two presentation animations are restored.
    /// </summary>
    public void Event_PhotoShown()
    {
        ToolHUDManager.sInst.ShowPresentationMenu();
        state = eGameState.EGS_PRESENTATION;
        BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_COOKIES_PRESENTATION_M, 1);
        FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_M, 1);
        stateTime = 0;
    }

    /// <summary>
    /// Places the first playerCookieCount cookies on Flop's cooling rack targets, slot for slot, so
    /// the target array needs at least that many entries.
    /// </summary>
    public void Event_SetCookiesInFlopsCoolingRack()
    {
        for( int cookie = 0 ; cookie < playerDough.GetComponent<DoughCutter>().playerCookieCount ; ++cookie )
        {
            playerDough.GetComponent<DoughCutter>().SetCookieInHere(cookie, playerDough.GetComponent<DoughCutter>().flopsCoolingRackTargets[cookie]);
            playerDough.GetComponent<DoughCutter>().cookies[cookie].gameObject.SetActive(true);
        }
    }

    public void Event_CameraArrivalTrigger()
    {
        // On a camera arrival during dough or decorating, the first arrival at the full view in a
        // round tries a greeting. Later arrivals run the same idle Bing change as UpdateState, and
        // also show Bing's tray cookie once Bing has cut one.
        if( state == eGameState.EGS_DOUGH || state == eGameState.EGS_DECORATING )
        {
			if (CameraSystem.sInst.camTarget == CameraSystem.eCameraTarget.ECT_FULL && !saidIntroComment && !IsBingMoment())
			{
				// Random.Range with ints excludes the upper bound, so prod is 0 or 1; if the
				// chosen character is already talking, the choice swaps to the other.
				int prod = Random.Range(0, 2); // who to 'prod'

				switch (prod)
				{
					case 0:
						if (VoiceData.sInst.IsBingVoiceActive())
						{
							prod = 1;
						}
						break;
					case 1:
						if (VoiceData.sInst.IsFlopVoiceActive())
						{
							prod = 0;
						}
						break;
				}

				bool success = false;
				if (prod == 0)
				{
					success = Action_ProdBing(false);
				}
				else
				{
					success = Action_ProdFlop(false);
				}

				// Only a greeting that actually played counts, so a failed attempt is tried again
				// on the next arrival.
				if (success)
				{
					saidIntroComment = true;
				}
			}
			else
			{
				if (CameraSystem.sInst.camTarget == CameraSystem.eCameraTarget.ECT_FULL || CameraSystem.sInst.camTarget == CameraSystem.eCameraTarget.ECT_COOKIE)
				{
					if (!CameraSystem.sInst.IsCameraMoving() && lastActionTime + timeToChangeBingAction < Time.time)
					{
						BingAnimationManager.sInst.UpdateBingAction();
						BingAnimationManager.sInst.BingAndFlopChangeStateDecision(false, true);
						lastActionTime = Time.time;
						if (sInst.bingHasCutCookie)
						{
							Event_ShowBingTrayCookie();
						}
					}
				}
			}
        }
    }
    public void Event_ReturnToDough()
    {
        // -2 is passed as forcedMaxSpeed here; the two-argument overload passes -1.
        sInst.SetViewState(eViewState.EVS_TABLE, true, -2);
        ToolHUDManager.sInst.ShowDownMenu();
        ToolManager.sInst.ShowCurrentTool();
        BingAnimationManager.sInst.BingAndFlopChangeStateDecision();
		SetState(eGameState.EGS_DOUGH);
    }
    public void Event_ShowBingTrayCookie()
    {
        bingsTableTrayCookie.SetActive(true);
    }
    public void Event_FinishEating()
    {
        // Once every cut cookie has been eaten, EGS_PRESENTATION_REPEAT fades out and starts the
        // pass again; otherwise the game returns to the presentation menu.
        if (sInst.eatCookieCount >= sInst.GetCookiesCut())
        {
            SetState(eGameState.EGS_PRESENTATION_REPEAT);
        }
        else
        {
            SetState(eGameState.EGS_PRESENTATION);
        }
    }
//-------------------------------------------------------------
    public void DoughReadyToPlay()
    {
        BingAnimationManager.sInst.BingAndFlopChangeStateDecision();
        ToolHUDManager.sInst.ShowDownMenu();
        ToolManager.sInst.ShowCurrentTool();
        SetState(eGameState.EGS_DOUGH);
    }
    public void Action_MainMenuFadePlay()
    {
        // EGS_MAIN_MENU_FADE_PLAY waits for this fade before calling Action_MainMenuPlay.
        UIFader.SetFader(true, 0, 0.5f, true);
        VoiceData.sInst.FadeOutMusic();
        SetState(eGameState.EGS_MAIN_MENU_FADE_PLAY);
    }

    /// <summary>
    /// Starts a round from the menu or after a restart: closes any loader, refreshes the icing
    /// colour and tool visuals, then enters the outside intro when showFullIntro is set, or the
    /// kitchen intro otherwise.
    /// </summary>
    public void Action_MainMenuPlay()
    {
        if (Loader.sInst != null)
        {
            StartCoroutine(Loader.sInst.CloseLoader());
        }

        BingAnimationManager.sInst.SetState(BingAnimationManager.eBingState.EBS_IDLE_M);
        UpdateIcingColour();
        ToolManager.sInst.UpdateIcingTube();
        ToolManager.sInst.UpdateShaker(fingerAction);
        VoiceData.sInst.StopAllVoices(false);
        if (showFullIntro)
        {
            UIFader.SetFader(false, 0, 1);
            SetState(eGameState.EGS_OUTSIDE_INTRO);
        }
        else
        {
            UIFader.SetFader(false, 0, 1);
            SetState(eGameState.EGS_KITCHEN_INTRO);
        }
    }

    /// <summary>
    /// Valid only from EVS_TABLE. It switches to the menu view and starts Bing's view animation,
    /// interrupting it on a 25% roll when no important sound is playing, or always when
    /// forceBingMoment is set. A chuckle plays 70% of the time, only if no voice is active and
    /// nothing was interrupted.
    /// </summary>
    public void Action_BingButton()
    {
        if (viewState == eViewState.EVS_TABLE)
        {
            ToolHUDManager.sInst.ShowAlert_RollingPin(false);
            SetViewState(eViewState.EVS_MENU, true);
            bool interruptAnim = (Global.RandomPercentage(25) && !VoiceData.sInst.ImportantSoundPlaying()) || forceBingMoment ;
            BingAnimationManager.sInst.StartViewAnim(interruptAnim, true);
            forceBingMoment = false;
            if (!VoiceData.sInst.AnyVoicesActive() && Global.RandomPercentage(70) && !interruptAnim)
            {
                bool didPlay = VoiceData.sInst.PlayBingVoices("bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
                Global.DebugLog("Button sound: " + didPlay);
            }
            FlopAnimationManager.sInst.RefreshIdle();

            ToolManager.sInst.DisableCurrentTool();
        }
        else
        {
            Global.DebugLogError("Wrong menu mode for Action_BingButton: " + viewState);
        }

    }

    public void Action_ToolButton()
    {
    }

//-------------------------------------------------------------

    public bool IsDoughLeft()
    {
        // True while fewer than MAX_DOUGH_ADDITIONS extra portions have been taken.
        return doughAdditions < MAX_DOUGH_ADDITIONS;
    }

    public void Action_RequestMoreDough()
    {
        // The count rises before the bowl animation is triggered, so Event_DoughAdded sees the new
        // value. Once the limit is reached, further requests only play a refusal line: 75% of the
        // time from Flop, otherwise from Bing.
        if (doughAdditions < MAX_DOUGH_ADDITIONS)
        {
            doughAdditions++;
			ToolHUDManager.sInst.HideMenu();
			SetViewState(eViewState.EVS_TABLE, true);
			mixingBowl.GetComponent<Animator>().SetTrigger("DeliverPlayerDough");
            VoiceData.sInst.StopAllVoices(false);
            if (Global.RandomPercentage(25))
            {
                VoiceData.sInst.AddConversation("Bing", "ls36MoreDough", "Flop", VoiceData.GetRandomFlopString("fLSOhGoodIdea", "fLSSure1"));
            }
            else
            {
                if (doughAdditions == 1)
                {
                    VoiceData.sInst.PlayFlopVoices("fLSFoundDough", "fLSFoundDough", "Flop/Cutting/6ThatsIt", "fLSHereYouAre");
                }
                else
                {
                    VoiceData.sInst.PlayFlopVoices("fLS6Hup2", "fLS6aHup", "Flop/Cutting/6ThatsIt", "fLSHereYouAre");
                }
            }
        }
        else
        {
            VoiceData.sInst.ResetLastFlopVoice();
            if (Global.RandomPercentage(75))
            {
                VoiceData.sInst.PlayFlopVoices("fLSThatsAllDough");
            }
            else
            {
                VoiceData.sInst.PlayBingVoices("bLSAllGone");
            }
        }
    }

    public void Action_Presentation()
    {
        SetState(eGameState.EGS_PRESENTATION_IN);
    }

    public void Action_NextCookie()
    {
        // Switching cookies needs at least two cut cookies.
        if (playerDough.GetComponent<DoughCutter>().playerCookieCount > 1)
        {
            SetState(eGameState.EGS_NEXT_COOKIE_PRE_REMOVE);
        }
    }

    public void Action_Eat()
    {
        SetState(eGameState.EGS_PRESENTATION_EAT);
    }

    public bool Action_ProdFlop(bool force)
    {
        // Acts only in dough or decorating with no voice or conversation running, unless force is
        // set, which also stops all voices first. Returns whether a line started; the wave branch
        // returns false when a conversation is active.
        if( ((state == eGameState.EGS_DOUGH || state == eGameState.EGS_DECORATING) && !VoiceData.sInst.AnyVoicesActiveOrQueued() && !VoiceData.sInst.AnyConversationActive()) || force )
        {
            if (force)
            {
                VoiceData.sInst.StopAllVoices(false);
            }
            if (Global.RandomPercentage(50))
            {
                FlopAnimationManager.sInst.LookAtPlayer();
                if (!VoiceData.sInst.AnyConversationActive())
                {
                    FlopAnimationManager.sInst.Wave();
                    VoiceData.sInst.AddConversation("Flop", VoiceData.GetRandomFlopString("fLSOhHello", "fLSHello"), "fSmile");
                    return true;
                }
            }
            else
            {
                return VoiceData.sInst.PlayFlopVoices("fLSOh", "Flop/Generic/Flop_MmmHmm_4");
            }
        }
        return false;
    }

    public bool Action_ProdBing(bool force)
    {
        if (((state == eGameState.EGS_DOUGH || state == eGameState.EGS_DECORATING) && !VoiceData.sInst.AnyVoicesActiveOrQueued() && !VoiceData.sInst.AnyConversationActive()) || force)
        {
            if (force)
            {
                VoiceData.sInst.StopAllVoices(false);
            }

            // Half the time, if Bing is in one of the two listed animations, Bing waves and says a
            // single line; otherwise one of two lines is picked.
            if (Global.RandomPercentage(50))
            {
                if (BingAnimationManager.sInst.state == BingAnimationManager.eBingState.EBS_KNEADING_M || BingAnimationManager.sInst.state == BingAnimationManager.eBingState.EBS_PIECES_M)
                {
                    BingAnimationManager.sInst.Wave();
                    VoiceData.sInst.ResetLastBingVoice();
                    return VoiceData.sInst.PlayBingVoices("ls1Hello");
                }
            }
            return VoiceData.sInst.PlayBingVoices("ls1Hello", "ls28Haha");
        }
        return false;
    }

    public int GetCookiesCut()
    {
        return playerDough.GetComponent<DoughCutter>().playerCookieCount;
    }

    public void Action_BakeCookie()
    {
        // Baking needs at least one cut cookie; otherwise the call does nothing.
        if (playerDough.GetComponent<DoughCutter>().playerCookieCount == 0)
        {
            return;
        }
        ToolHUDManager.sInst.HideMenu();
        SetViewState(eViewState.EVS_BING, false);
        SetState(eGameState.EGS_OVEN_PREROLL);
    }

    public void Action_BackFromPresentation()
    {
        SetState(eGameState.EGS_PRESENTATION_TO_BACK);
    }

    public void Action_Restart()
    {
        SetState(eGameState.EGS_PRESENTATION_RESTART);
    }

    public void Action_Photo()
    {
        SetState(eGameState.EGS_PRESENTATION_PHOTO);
    }

    public void Action_NagFlop()
    {
        if (state == eGameState.EGS_OVEN_TIMER_WAIT)
        {
            // Asking early gets a wait line; after the minimum bake time it ends the wait, just
            // like the timer finishing.
            if (sInst.cookiesMinFinishTimePassed)
            {
                SetState(eGameState.EGS_OVEN_TIMER_RESPONSE);
            }
            else
            {
                VoiceData.sInst.StopAllVoices(false);
                VoiceData.sInst.PlayFlopVoices("fLSBitLonger", "fLSNearlyReady");
            }
        }
        else
        {
            Global.DebugLogWarning("Can't handle NagFlop in state: " + state);
        }
    }

    /// <summary>
    /// Uses -1 as forcedMaxSpeed.
    /// </summary>
    public void SetViewState(eViewState newViewState, bool updateButtons)
    {
        SetViewState(newViewState, updateButtons, -1);
    }

    /// <summary>
    /// Changes viewState without moving the camera or showing any menu.
    /// </summary>
    public void SetViewStateOnly(eViewState newViewState)
    {
        viewState = newViewState;
    }

    /// <summary>
    /// EVS_TABLE falls to the default case and calls ShowFullCamera with false; the other three
    /// call it with true, and EVS_MENU also opens the main menu.
    /// </summary>
    public void SetViewState(eViewState newViewState, bool updateButtons, float forcedMaxSpeed)
    {
        viewState = newViewState;

        switch (viewState)
        {
            default:
                CameraSystem.sInst.ShowFullCamera(false, updateButtons, forcedMaxSpeed);
                break;
            case eViewState.EVS_BING:
            case eViewState.EVS_MENU:
            case eViewState.EVS_PRESENTATION:
                CameraSystem.sInst.ShowFullCamera(true, updateButtons, forcedMaxSpeed);
                break;

        }

        if( viewState == eViewState.EVS_MENU )
        {
            ToolHUDManager.sInst.ShowMainMenu(true);
        }
    }

    public void SetBowlActive(bool active)
    {
        mixingBowl.GetComponent<Animator>().SetBool("BowlHighlight", active);
    }

    public void SetTrayActive(bool active)
    {
        cookieTray.GetComponent<Animator>().SetBool("Highlight", active);
    }

    public void ShowHUDButtons(bool show)
    {
        ToolHUDManager.sInst.ShowToolHUD(show);
    }

    /// <summary>
    /// Swaps the table props for the presentation set, clears table decorations and places the
    /// cookies. A single cookie goes to presentationTarget. Otherwise cookies not yet eaten go to
    /// their own presentationTargets slot and eaten ones go to offscreenNode: with eatCookieCount
    /// 1, cookie 0 is hidden and cookie 1 shown. The camera snaps to the full view only at the
    /// start of a pass.
    /// </summary>
    void ShowPresentation()
    {
        mixingBowl.SetActive(false);
        cookieTray.SetActive(false);
        decoBowl.SetActive(false);
        coolingRack.SetActive(false);
        presentationSet.SetActive(true);

        Shaker.sInst.ClearTableDecorations();

        if (GetCookiesCut() == 1)
        {
            playerDough.dc.cookies[0].transform.localPosition = Vector3.zero;
            playerDough.dc.cookies[0].transform.localRotation = Quaternion.identity;
            playerDough.dc.cookies[0].GetComponent<ObjectTracker>().SetFakeParent(presentationTarget);
        }
        else
        {
            // Loops over every cookie object, not just playerCookieCount, so presentationTargets
            // needs an entry for each one.
            for (int a = 0; a < playerDough.dc.cookies.Length; ++a)
            {
                playerDough.dc.cookies[a].transform.localPosition = Vector3.zero;
                playerDough.dc.cookies[a].transform.localRotation = Quaternion.identity;
                playerDough.dc.cookies[a].GetComponent<ObjectTracker>().SetFakeParent(eatCookieCount <= a ? presentationTargets[a] : offscreenNode);
            }
        }
        BingAnimationManager.sInst.SetCookiePresentationPosition();

        celebration.SetActive(true);
        celebration.GetComponent<Animator>().StopPlayback();
        celebration.GetComponent<Animator>().Play("CelebrationPresentation");
        if( eatCookieCount == 0 )
        {
            CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL, true);
        }
        CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_PRESENTATION_FULL);
    }

    /// <summary>
    /// Puts each cut cookie on the cooling rack slot with the same index and makes it visible.
    /// </summary>
    void SetCookiesInRack()
    {
        for( int cookie = 0 ; cookie < playerDough.GetComponent<DoughCutter>().playerCookieCount ; ++cookie )
        {
            playerDough.GetComponent<DoughCutter>().SetCookieInHere(cookie, playerDough.GetComponent<DoughCutter>().coolingRackTargets[cookie]);
            playerDough.GetComponent<DoughCutter>().cookies[cookie].gameObject.SetActive(true);
        }
    }

    void SetCookiesInFlopsTray()
    {
        for (int cookie = 0; cookie < playerDough.GetComponent<DoughCutter>().playerCookieCount; ++cookie)
        {
            playerDough.GetComponent<DoughCutter>().SetCookieInHere(cookie, playerDough.GetComponent<DoughCutter>().flopsTrayTargets[cookie]);
            playerDough.GetComponent<DoughCutter>().cookies[cookie].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Undoes ShowPresentation on the way back to decorating, and moves the camera from the
    /// presentation view to the full view.
    /// </summary>
    void ShowDecoratingFromPresentation()
    {
        BingAnimationManager.sInst.SetCookieDecorationPosition();
        BingAnimationManager.sInst.Reset();
        mixingBowl.SetActive(false);
        cookieTray.SetActive(false);
        coolingRack.SetActive(true);
        decoBowl.SetActive(true);
        presentationSet.SetActive(false);
        celebration.SetActive(false);

        presentationCamera.SetActive(false);
        CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_PRESENTATION_FULL, true);
        CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_FULL);
    }
    
    public void ToggleDebugMenu()
    {
        DebugMenu.ToggleDebugMenu();
    }
    
    /// <summary>
    /// Registers voice clips and sets the music cross-fade times before any music is requested.
    /// </summary>
    void InitSounds()
    {
        VoiceData.sInst.AddToSounds();
        Sounds.musicCrossFadeIn = 0.5f;
        Sounds.musicCrossFadeOut = 1;
        Sounds.ReportErrors();
    }

    /// <summary>
    /// A Bing moment is either of two Bing animation states or the EVS_BING view; it blocks the
    /// return to dough after a cut and blocks the intro greeting.
    /// </summary>
    public bool IsBingMoment()
    {
        if( BingAnimationManager.sInst.state == BingAnimationManager.eBingState.EBS_BING_MOMENT_BREAK_DOUGH
            || BingAnimationManager.sInst.state == BingAnimationManager.eBingState.EBS_BING_MOMENT_ROLLING_ADVICE )
        {
            return true;
        }

        return (viewState == eViewState.EVS_BING);
    }

    /// <summary>
    /// Scales door-edge and inside smoke by cookieSmokeRate at howBurnt, times 0.7 once the player
    /// has responded. At 0.1 or below nothing changes, so emission keeps its previous value.
    /// Example: a curve value of 0.5 after a response gives 0.35 of the base rate.
    /// </summary>
    public void UpdateOvenSmoke()
    {
        float rate = cookieSmokeRate.Evaluate(howBurnt);
        if (bakingFinishTime > 0)
        {
            rate *= 0.7f;
        }
        if (rate > 0.1f)
        {
            // The systems are restarted only when not already playing, so the emission updates
            // every frame do not restart them.
            if (!ovenSmokeDoorEdge.isPlaying)
            {
                ovenSmokeDoorEdge.Stop();
                ovenSmokeDoorEdge.Play();

                ovenSmokeInside.Stop();
                ovenSmokeInside.Play();
            }

            ovenSmokeDoorEdge.emissionRate = baseDoorEdgeSmokeEmissionRate * rate;
            ovenSmokeInside.emissionRate = baseSmokeInsideEmissionRate * rate;
        }
    }

    /// <summary>
    /// Opening the door stops the two enclosed smoke systems; only a bake above 0.9 adds the
    /// door-open burst.
    /// </summary>
    public void SetOvenSmokeOpenDoor()
    {
        ovenSmokeDoorEdge.emissionRate = 0;
        ovenSmokeInside.emissionRate = 0;

        ovenSmokeDoorEdge.Stop();
        ovenSmokeInside.Stop();
        
        if (howBurnt > 0.9f)
        {
            ovenSmokeDoorOpen.Stop();
            ovenSmokeDoorOpen.Play();
        }
    }

    /// <summary>
    /// True for every presentation state except EGS_PRESENTATION_TO_BACK.
    /// </summary>
    public bool IsPresentationActive()
    {
        switch (state)
        {
            case eGameState.EGS_PRESENTATION_IN:
            case eGameState.EGS_PRESENTATION:
            case eGameState.EGS_PRESENTATION_PHOTO:
            case eGameState.EGS_PRESENTATION_PHOTO_WAIT:
            case eGameState.EGS_PRESENTATION_PHOTO_SHOW:
            case eGameState.EGS_PRESENTATION_RESTART:
            case eGameState.EGS_PRESENTATION_REPEAT:
            case eGameState.EGS_PRESENTATION_EAT:
                return true;
        }
        return false;
    }

    public bool IsRestartMenuActive()
    {
        return ToolHUDManager.sInst.IsRestartMenuActive();
    }

    void OnGUI()
    {
    }
}
