using UnityEngine;

// Bing's body states, on layer 0 of the Animator on `bing` (suggested length in seconds; events
// at seconds into the clip). The events go to DecoratingEvents and CookieEatHelperBing, which sit
// on `bing` beside the Animator.
//   "Idle"            loop        default state of layer 0; idle, presentation idle
//   "Hello"           2   once    greeting at startup, then Idle
//   "WatchOven"       loop        watching Flop at the oven (preroll, loading, timer, result, rack)
//   "Cheer"           2   once    cookies delivered, presentation opening
//   "Kneading"        2.5 once    EBA_KNEAD_KNEADING
//   "KneadThump"      2   once    EBA_KNEAD_HARD_THUMP
//   "KneadDabbing"    2   once    EBA_KNEAD_DABBING
//   "Rolling"         3   once    EBA_ROLLING_TRIPLE
//   "Cutting"         2.5 once    wheelie cutter
//   "CookieCutter"    2.5 once    cookie cutter
//   "Icing"           3   once    EBA_ICING_ICING       AddIcing at 2
//   "Sprinkles"       3   once    EBA_DECORATING_SHAKE  ShakeSprinkles at 1, AddSprinkles at 1.5
//   "Pieces"          3   once    EBA_DECORATING_PIECE  AddDecorations at 2
//   "EndingIdle"      2   once    closes each round of an activity (two actions, then this)
//   "Wave"            2   once
//   "LookUp"          1.5 once    Bing looks up at the player when the view comes to him
//   "BreakDough"      7   once    Bing moment: his dough tears  TearDough at 5
//   "RollingAdvice"   5   once    Bing moment: he shows how to roll
//   "CutCookieMoment" 4   once    single-cookie cut-out: he cuts a cookie of his own
//   "Decorate"        9   once    decoration set: AddIcing at 1, DecoSetResponse(0) at 1.2,
//                                 ShakeSprinkles at 4, AddSprinkles at 4.3, DecoSetResponse(1) at 4.5,
//                                 AddDecorations at 7, DecoSetVoice at 7.1, DecoSetResponse(2) at 7.8
//   "PhotoPose"       loop        held for the photo
//   "Eat"             2.7 once    BingBite(0) at 0.5, FlopEatReaction(0) at 0.6, BingBite(1) at 1.1,
//                                 BingYum at 1.4, BingBite(2) at 1.8, FlopEatReaction(1) at 2,
//                                 BingFinishedEating at 2.5 (within the player's shortest eat, 2.8 s,
//                                 after which the presentation state puts him back to Idle)
// Lip-sync (VoiceData) plays "LipSyncEmpty" and "<voice key>-anim_001" (the photo smile
// "bSmile-anim_001" too); those states belong on a layer of their own (1) so they never cut the
// body clips.

/// <summary>
/// Drives Bing, Flop's companion at the table. GameManager sets his state with each step of the
/// game; in dough and decorating he works at the activity of his own tool (bingFingerAction), and
/// the view animations, the Bing moments and his single-cookie cut-out run from StartViewAnim.
/// </summary>
public class BingAnimationManager : MonoBehaviour {

	public static BingAnimationManager sInst = null;

	public enum eBingState
	{
		EBS_IDLE_M,
		EBS_STARTUP_M,
		EBS_STARTUP_SHORT_M,

		EBS_KNEADING_M,
		EBS_ROLLING_M,
		EBS_CUTTING_M,
		EBS_COOKIE_CUTTER_M,

		EBS_OVEN_PREROLL_M,
		EBS_OVEN_LOADING_M,
		EBS_OVEN_TIMER_M,
		EBS_COOKIE_RESULT_M,
		EBS_COOKIE_TO_RACK_M,

		EBS_COOKIES_DELIVER_M,
		EBS_ICING_M,
		EBS_SPRINKLES_M,
		EBS_PIECES_M,

		EBS_COOKIES_PRESENTATION_M,
		EBS_COOKIES_PRESENTATION_PHOTO_M,
		EBS_COOKIES_PRESENTATION_EAT_M,

		EBS_BING_MOMENT_BREAK_DOUGH,
		EBS_BING_MOMENT_ROLLING_ADVICE
	}

	/// <summary>
	/// Bing's action clips inside his activities; Flop reacts to them (RequestFlopInterest).
	/// </summary>
	public enum eBingAction
	{
		EBA_KNEAD_HARD_THUMP,
		EBA_KNEAD_KNEADING,
		EBA_KNEAD_DABBING,
		EBA_ROLLING_TRIPLE,
		EBA_ICING_ICING,
		EBA_DECORATING_SHAKE,
		EBA_DECORATING_PIECE
	}

	const float BREAK_DOUGH_LINE_TIME = 7;		//	with Flop's "oh dear" after his 7 s hold
	const int BREAK_DOUGH_GAP_ROWS = 6;			//	rows of his dough the tear empties
	const float MOMENT_MIN_TIME = 3;			//	lets Flop's rolling advice line (at 2 s) get queued

	public GameObject	bing;
	/// <summary>
	/// Where Bing's cookie sits while he decorates it (his plate at the table).
	/// </summary>
	public GameObject	cookieDecorationTarget;

	public eBingState	state;
	public float		stateTime = 0;

	Animator	anim;
	CookieEatHelperBing	eatHelper;

	int			stateIndex;
	int			phraseIndex = 0;
	float		crossDuration = 0.09f;
	int			minStateDelay = 0;
	int			nextStateCallTime;

	eBingAction	currentAction;
	bool		hasAction = false;
	bool		endingIdle = false;
	string		viewClip = null;			//	view anim the activity plays at its next step
	bool		decoSetPlaying = false;
	bool		cutOut = false;
	bool		momentLineSaid = false;
	bool		forceSmile = false;

	static readonly GameManager.eFingerTool[] doughTools = new GameManager.eFingerTool[] {
		GameManager.eFingerTool.EFA_FINGERS,
		GameManager.eFingerTool.EFA_ROLLING_PIN,
		GameManager.eFingerTool.EFA_CUT,
		GameManager.eFingerTool.EFA_COOKIE_CUTTER };

	static readonly GameManager.eFingerTool[] decoratingTools = new GameManager.eFingerTool[] {
		GameManager.eFingerTool.EFA_ICING,
		GameManager.eFingerTool.EFA_SPRINKLES,
		GameManager.eFingerTool.EFA_HEALTHY,
		GameManager.eFingerTool.EFA_SWEETS,
		GameManager.eFingerTool.EFA_CARROTS };

	static readonly string[] kneadingClips = new string[] { "Kneading", "KneadThump", "KneadDabbing" };
	static readonly eBingAction[] kneadingActions = new eBingAction[] {
		eBingAction.EBA_KNEAD_KNEADING,
		eBingAction.EBA_KNEAD_HARD_THUMP,
		eBingAction.EBA_KNEAD_DABBING };

	void Awake()
	{
		Global.Assert( sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		anim = bing.GetComponent<Animator>();
		eatHelper = bing.GetComponent<CookieEatHelperBing>();
	}

	/// <summary>
	/// Clears the round's phrase and pending view anim and makes his eating cookie whole again.
	/// The state is left for GameManager to set.
	/// </summary>
	public void Reset()
	{
		phraseIndex = 0;
		viewClip = null;
		eatHelper.Reset();
	}

	public void SetState(eBingState newState)
	{
		SetState(newState, 0);
	}

	public void SetState(eBingState newState, int startingIndex)
	{
		StartState(newState, startingIndex);
		NextStep();
	}

	void StartState(eBingState newState, int startingIndex)
	{
		Global.DebugLog("BING: New State: " + newState);

		state = newState;
		stateIndex = startingIndex;
		stateTime = 0;

		hasAction = false;
		endingIdle = false;
		viewClip = null;
		decoSetPlaying = false;
		cutOut = false;
		momentLineSaid = false;
		forceSmile = false;

		switch (newState)
		{
			case eBingState.EBS_STARTUP_M :
			case eBingState.EBS_STARTUP_SHORT_M :
				// Phrase 0: Bing speaks here and Flop only hums under him (FlopDeliverComment).
				phraseIndex = Random.Range(0, 2);
				if (phraseIndex == 0)
					VoiceData.sInst.PlayBingVoices("ls3LoveBaking", "ls4Excited", "ls5ComeOn");
				break;

			case eBingState.EBS_COOKIE_RESULT_M :
				// Phrase 0: Bing can't wait while Flop hums taking the cookies out (FlopTakingOutCookies).
				phraseIndex = Random.Range(0, 2);
				if (phraseIndex == 0)
					VoiceData.sInst.PlayBingVoices("ls52CantWait");
				break;
		}
	}

	void Update()
	{
		stateTime += Time.deltaTime;

		AnimatorStateInfo	animState = anim.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo	animNext = anim.GetNextAnimatorStateInfo(0);

		// During a transition the incoming clip is the one that counts.
		float	normalizedTime = animState.normalizedTime;
		bool	loop = animState.loop;
		if (animNext.nameHash != 0) {
			normalizedTime = animNext.normalizedTime;
			loop = animNext.loop;
		}

		if (minStateDelay > 0)
			minStateDelay--;

		// A one-shot clip that has (nearly) ended moves Bing on to his next step. The frame delay
		// gives the Animator time to start a clip just asked for before its state is read.
		if (minStateDelay == 0 && !loop && nextStateCallTime != Time.frameCount && normalizedTime >= (1 - crossDuration)) {
			NextStep();
		}

		switch (state)
		{
			case eBingState.EBS_BING_MOMENT_BREAK_DOUGH :
				if (!momentLineSaid && stateTime >= BREAK_DOUGH_LINE_TIME) {
					VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls42AllBroken", "ls44Oops"),
					                                "Flop", VoiceData.GetRandomFlopString("fLSNvm", "fLSBroken", "fLSNoBigThing2"));
					momentLineSaid = true;
				}
				if (momentLineSaid && stateIndex >= 2 && !VoiceData.sInst.AnyVoicesActiveOrQueued() && !VoiceData.sInst.AnyConversationActive()) {
					EndMoment();
				}
				break;

			case eBingState.EBS_BING_MOMENT_ROLLING_ADVICE :
				if (stateTime >= MOMENT_MIN_TIME && stateIndex >= 2 && !VoiceData.sInst.AnyVoicesActiveOrQueued() && !VoiceData.sInst.AnyConversationActive()) {
					EndMoment();
				}
				break;

			case eBingState.EBS_COOKIES_PRESENTATION_PHOTO_M :
				if (forceSmile) {
					// The empty lip-sync and a zero update clear the face before the smile goes on.
					anim.Play("LipSyncEmpty");
					anim.Update(0);
					anim.Play("bSmile-anim_001");
					forceSmile = false;
				}
				break;
		}
	}

	// The clip once, then the idle loop.
	void OnceThenIdle(string clip)
	{
		if (stateIndex == 0) {
			PlayClip(clip);
			stateIndex++;
		}
		else {
			PlayLoop("Idle");
		}
	}

	void NextStep()
	{
		switch (state)
		{
			case eBingState.EBS_IDLE_M :
				PlayLoop("Idle");
				break;

			case eBingState.EBS_STARTUP_M :
			case eBingState.EBS_STARTUP_SHORT_M :
				OnceThenIdle("Hello");
				break;

			case eBingState.EBS_OVEN_PREROLL_M :
			case eBingState.EBS_OVEN_LOADING_M :
			case eBingState.EBS_OVEN_TIMER_M :
			case eBingState.EBS_COOKIE_RESULT_M :
			case eBingState.EBS_COOKIE_TO_RACK_M :
				PlayLoop("WatchOven");
				break;

			case eBingState.EBS_COOKIES_DELIVER_M :
				OnceThenIdle("Cheer");
				break;

			case eBingState.EBS_COOKIES_PRESENTATION_M :
				// Once cookies have been eaten the opening cheer is skipped, as Flop does.
				if (stateIndex == 0 && GameManager.sInst.eatCookieCount > 0)
					stateIndex++;

				OnceThenIdle("Cheer");
				break;

			case eBingState.EBS_COOKIES_PRESENTATION_PHOTO_M :
				if (stateIndex == 0) {
					PlayLoop("PhotoPose");
					// Update puts the smile on over the pose.
					forceSmile = true;
					stateIndex++;
				}
				break;

			case eBingState.EBS_COOKIES_PRESENTATION_EAT_M :
				// Bing eats his one cookie; once it is gone he watches the player eat theirs.
				if (stateIndex == 0 && IsEatCookieLeft()) {
					PlayClip("Eat");
				}
				else {
					PlayLoop("Idle");
				}
				stateIndex++;
				break;

			case eBingState.EBS_BING_MOMENT_BREAK_DOUGH :
			case eBingState.EBS_BING_MOMENT_ROLLING_ADVICE :
				// Index 2 means the moment's clip has ended; Update then ends the moment.
				if (stateIndex == 0) {
					if (state == eBingState.EBS_BING_MOMENT_BREAK_DOUGH) {
						PlayClip("BreakDough");
					}
					else {
						PlayClip("RollingAdvice");
						VoiceData.sInst.PlayBingVoices("ls11ICanShowYou", "ls9LookYouCanDo", "ls46PressDown");
					}
					stateIndex = 1;
				}
				else {
					PlayLoop("Idle");
					stateIndex = 2;
				}
				break;

			case eBingState.EBS_COOKIE_CUTTER_M :
				if (cutOut) {
					if (stateIndex == 0) {
						PlayClip("CutCookieMoment");
						VoiceData.sInst.PlayBingVoices("ls91CookieCutter");
						stateIndex = 1;
					}
					else {
						FinishCutOut();
					}
				}
				else {
					PlayActivityStep();
				}
				break;

			case eBingState.EBS_KNEADING_M :
			case eBingState.EBS_ROLLING_M :
			case eBingState.EBS_CUTTING_M :
			case eBingState.EBS_ICING_M :
			case eBingState.EBS_SPRINKLES_M :
			case eBingState.EBS_PIECES_M :
				PlayActivityStep();
				break;
		}
	}

	/// <summary>
	/// One step of Bing's activity: two action clips, then the ending idle, round and round. A view
	/// anim waiting in viewClip goes first.
	/// </summary>
	void PlayActivityStep()
	{
		hasAction = false;
		endingIdle = false;

		// Reaching the next step means the decoration set has ended.
		decoSetPlaying = false;

		if (viewClip != null) {
			decoSetPlaying = (viewClip == "Decorate");
			PlayClip(viewClip);
			viewClip = null;
			return;
		}

		if (stateIndex % 3 == 2) {
			PlayClip("EndingIdle");
			endingIdle = true;
			stateIndex++;
			return;
		}

		switch (state)
		{
			case eBingState.EBS_KNEADING_M :
				int		pick = Random.Range(0, kneadingClips.Length);
				PlayAction(kneadingClips[pick], kneadingActions[pick]);
				break;
			case eBingState.EBS_ROLLING_M :
				PlayAction("Rolling", eBingAction.EBA_ROLLING_TRIPLE);
				break;
			case eBingState.EBS_CUTTING_M :
				PlayClip("Cutting");
				break;
			case eBingState.EBS_COOKIE_CUTTER_M :
				PlayClip("CookieCutter");
				break;
			case eBingState.EBS_ICING_M :
				PlayAction("Icing", eBingAction.EBA_ICING_ICING);
				break;
			case eBingState.EBS_SPRINKLES_M :
				PlayAction("Sprinkles", eBingAction.EBA_DECORATING_SHAKE);
				break;
			case eBingState.EBS_PIECES_M :
				PlayAction("Pieces", eBingAction.EBA_DECORATING_PIECE);
				break;
		}
		stateIndex++;
	}

	void PlayAction(string clip, eBingAction action)
	{
		PlayClip(clip);
		currentAction = action;
		hasAction = true;
		FlopAnimationManager.sInst.RequestFlopInterest(action);
	}

	/// <summary>
	/// Plays a one-shot clip from its start, also when it is the clip already playing (a cross-fade
	/// to the same state would not restart it).
	/// </summary>
	void PlayClip(string clip)
	{
		if (anim.GetCurrentAnimatorStateInfo(0).IsName(clip))
			anim.Play(clip, 0, 0);
		else
			anim.CrossFade(clip, crossDuration);

		minStateDelay = 2;
		nextStateCallTime = Time.frameCount;
	}

	/// <summary>
	/// A looping clip keeps running if it already is.
	/// </summary>
	void PlayLoop(string clip)
	{
		if (!anim.GetCurrentAnimatorStateInfo(0).IsName(clip))
			anim.CrossFade(clip, crossDuration);

		minStateDelay = 2;
		nextStateCallTime = Time.frameCount;
	}

	/// <summary>
	/// Bing's next tool, written to GameManager.bingFingerAction: another one of the dough tools
	/// before baking, and of the decorating tools after, starting with icing. Bing says which one he
	/// needs when in dough or decorating, unless the idle chatter is muted (FingerDrag.IsMutingIdle).
	/// His animation is left alone; BingAndFlopChangeStateDecision moves him to the tool's activity.
	/// </summary>
	public void UpdateBingAction()
	{
		if (IsAnimBlockerActive())
			return;

		eBingState	current = ActivityState(GameManager.sInst.bingFingerAction);
		GameManager.eFingerTool	next;

		if (GameManager.sInst.postBaking && !IsDecoratingActivity(current)) {
			next = GameManager.eFingerTool.EFA_ICING;
		}
		else {
			GameManager.eFingerTool[]	tools = GameManager.sInst.postBaking ? decoratingTools : doughTools;
			do {
				next = tools[Random.Range(0, tools.Length)];
			} while (ActivityState(next) == current);
		}

		Global.DebugLog("BING: Next tool: " + next);
		GameManager.sInst.bingFingerAction = next;

		if ((GameManager.sInst.state == GameManager.eGameState.EGS_DOUGH || GameManager.sInst.state == GameManager.eGameState.EGS_DECORATING) && !FingerDrag.IsMutingIdle())
			ConversationManager.sInst.PlayNeedPhrase(next);
	}

	/// <summary>
	/// Puts Bing to the activity of his tool and, with resetFlop, Flop back to his table idle (out
	/// of the intro or a moment). The periodic change passes onlyWhenFree: then a moment, the
	/// cut-out or a decoration set keeps running, and an unchanged activity keeps going.
	/// </summary>
	public void BingAndFlopChangeStateDecision(bool resetFlop = true, bool onlyWhenFree = false)
	{
		eBingState	newState = ActivityState(GameManager.sInst.bingFingerAction);

		if (onlyWhenFree && (IsAnimBlockerActive() || newState == state))
			return;

		SetState(newState);

		if (resetFlop)
			FlopAnimationManager.sInst.StartIdle(true);
	}

	/// <summary>
	/// The view comes to Bing. When he has to cut a cookie of his own (the player has only one),
	/// he does his cut-out. Otherwise he goes back to his activity if the game had him elsewhere,
	/// and: interrupting, in dough he starts a Bing moment and in decorating his decoration set;
	/// not interrupting, he looks up at the player once his current clip ends.
	/// </summary>
	public void StartViewAnim(bool interruptAnim, bool lookAtPlayer)
	{
		if (GameManager.sInst.bingNeedsToCutCookie) {
			StartCutOut();
			return;
		}

		if (IsAnimBlockerActive())
			return;

		if (interruptAnim && !GameManager.sInst.postBaking) {
			if (GameManager.sInst.state == GameManager.eGameState.EGS_DOUGH)
				StartMoment();
			return;
		}

		bool	enterActivity = !IsActivityState(state);
		if (enterActivity)
			StartState(ActivityState(GameManager.sInst.bingFingerAction), 0);

		if (interruptAnim)
			viewClip = "Decorate";
		else if (lookAtPlayer)
			viewClip = "LookUp";

		if (enterActivity || interruptAnim)
			NextStep();
	}

	void StartMoment()
	{
		// Rolling advice only while the player's dough is not rolled flat yet.
		if (GameManager.sInst.playerDough.doughDMod.doughRollingAmount < 1.0f && Global.RandomPercentage(50)) {
			SetState(eBingState.EBS_BING_MOMENT_ROLLING_ADVICE);
			FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_BING_MOMENT_ROLLING_ADVICE);
		}
		else {
			SetState(eBingState.EBS_BING_MOMENT_BREAK_DOUGH);
			FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_BING_MOMENT_BREAK_DOUGH);
		}
	}

	/// <summary>
	/// BreakDough's event: his dough tears apart.
	/// </summary>
	void TearDough()
	{
		GameManager.sInst.bingDough.doughDMod.ApplySpecialCut(BREAK_DOUGH_GAP_ROWS);
	}

	void EndMoment()
	{
		Global.DebugLog("BING: Moment finished");
		GameManager.sInst.Event_ReturnToDough();
	}

	void StartCutOut()
	{
		GameManager.sInst.bingNeedsToCutCookie = false;

		StartState(eBingState.EBS_COOKIE_CUTTER_M, 0);
		cutOut = true;
		NextStep();

		FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_COOKIE_CUTTER_M);
	}

	/// <summary>
	/// Bing has his cookie: it shows on his tray, Flop reacts to him surfacing, and the game goes
	/// back to dough.
	/// </summary>
	void FinishCutOut()
	{
		Global.DebugLog("BING: Cut his cookie");
		cutOut = false;

		GameManager.sInst.bingHasCutCookie = true;
		GameManager.sInst.Event_ShowBingTrayCookie();
		FlopAnimationManager.sInst.RequestFlopInterest(eBingAction.EBA_KNEAD_HARD_THUMP, true);
		GameManager.sInst.Event_ReturnToDough();
	}

	/// <summary>
	/// A wave over whatever he is doing; the current state carries on after it. A moment, the
	/// cut-out or a decoration set is not cut short.
	/// </summary>
	public void Wave()
	{
		if (IsAnimBlockerActive())
			return;

		PlayClip("Wave");
		hasAction = false;
		endingIdle = false;
	}

	/// <summary>
	/// Whether Bing's own cookie has its icing on (this round).
	/// </summary>
	public bool BingUsedIcing()
	{
		return BingCookieManager.sInst.icing.activeSelf;
	}

	/// <summary>
	/// True while Bing plays the ending idle of his activity. Otherwise the flags tell what his
	/// current action is: gentleAction for the kneading, dabbing, icing and piece clips,
	/// livelyAction for the thump, rolling and sprinkle shake.
	/// </summary>
	public bool IsEndingIdle(ref bool gentleAction, ref bool livelyAction)
	{
		if (endingIdle)
			return true;

		if (hasAction) {
			switch (currentAction)
			{
				case eBingAction.EBA_KNEAD_KNEADING :
				case eBingAction.EBA_KNEAD_DABBING :
				case eBingAction.EBA_ICING_ICING :
				case eBingAction.EBA_DECORATING_PIECE :
					gentleAction = true;
					break;

				default :
					livelyAction = true;
					break;
			}
		}
		return false;
	}

	/// <summary>
	/// True during a Bing moment, the cut-out and the decoration set, which are not to be talked
	/// over. Each ends by itself, which clears it.
	/// </summary>
	public bool IsAnimBlockerActive()
	{
		return cutOut || decoSetPlaying
			|| state == eBingState.EBS_BING_MOMENT_BREAK_DOUGH
			|| state == eBingState.EBS_BING_MOMENT_ROLLING_ADVICE;
	}

	/// <summary>
	/// The phrase Bing picked on entering his startup or cookie result state; 0 when he says it.
	/// </summary>
	public int GetPhraseIndex()
	{
		return phraseIndex;
	}

	public void SetCookieDecorationPosition()
	{
		BingCookieManager.sInst.cookie.GetComponent<ObjectTracker>().SetFakeParent(cookieDecorationTarget, true);
	}

	public void SetCookiePresentationPosition()
	{
		BingCookieManager.sInst.cookie.GetComponent<ObjectTracker>().SetFakeParent(GameManager.sInst.presentationTargetBing, true);
	}

	bool IsEatCookieLeft()
	{
		foreach (GameObject part in eatHelper.bingCookieParts)
		{
			if (part.activeSelf)
				return true;
		}
		return false;
	}

	static eBingState ActivityState(GameManager.eFingerTool tool)
	{
		switch (tool)
		{
			case GameManager.eFingerTool.EFA_ROLLING_PIN :
				return eBingState.EBS_ROLLING_M;
			case GameManager.eFingerTool.EFA_CUT :
				return eBingState.EBS_CUTTING_M;
			case GameManager.eFingerTool.EFA_COOKIE_CUTTER :
				return eBingState.EBS_COOKIE_CUTTER_M;
			case GameManager.eFingerTool.EFA_ICING :
				return eBingState.EBS_ICING_M;
			case GameManager.eFingerTool.EFA_SPRINKLES :
				return eBingState.EBS_SPRINKLES_M;
			case GameManager.eFingerTool.EFA_HEALTHY :
			case GameManager.eFingerTool.EFA_SWEETS :
			case GameManager.eFingerTool.EFA_CARROTS :
				return eBingState.EBS_PIECES_M;
			default :
				return eBingState.EBS_KNEADING_M;
		}
	}

	static bool IsActivityState(eBingState s)
	{
		return s == eBingState.EBS_KNEADING_M || s == eBingState.EBS_ROLLING_M || s == eBingState.EBS_CUTTING_M
			|| s == eBingState.EBS_COOKIE_CUTTER_M || IsDecoratingActivity(s);
	}

	static bool IsDecoratingActivity(eBingState s)
	{
		return s == eBingState.EBS_ICING_M || s == eBingState.EBS_SPRINKLES_M || s == eBingState.EBS_PIECES_M;
	}
}
