/*
 * Drives one character's Animator through a scripted, state-based baking sequence and keeps its
 * prop Animators in step. Outside code calls UpdateController with a state and a starting step;
 * that resets the timers, shows or hides the stools and tools, and calls NextState to start the
 * first clip. Each frame, Update adds to stateTime and calls NextState when a non-looping clip
 * nears its end. It also runs timed checks for each state, which raise GameManager events or
 * switch state through FlopAnimationManager. stateIndex is the step counter that Update and
 * NextState share, and LateUpdate applies any pending position override.
 */
using UnityEngine;
using com.draritec.lib;

public class FlopAnimationController : MonoBehaviour {

	/// <summary>
	/// Read only by PostStateOffset, which moves this object so that the rig root ends up on
	/// targetPos.
	/// </summary>
	public GameObject		rigRoot;
	public GameObject[]		flopStart;
	/// <summary>
	/// UpdateController sets every entry inactive at its end.
	/// </summary>
	public GameObject[]		gloves;
	/// <summary>
	/// SetStool keeps exactly one of these two stools active at a time.
	/// </summary>
	public GameObject		stool_nearOven;
	public GameObject		stool_nearSink;

//	Tools
	public GameObject		tool_gloveL;
	/// <summary>
	/// Tools that carry an Animator are driven by ToolCrossFade with the same state names as the
	/// character. SetToolsOff hides the bowl, the gloves, the rack and the tray, but not the oven
	/// door.
	/// </summary>
	public GameObject		tool_gloveR;
	public GameObject		tool_tray;
	public GameObject		tool_rack;
	public GameObject		tool_bowl;
	public GameObject		tool_ovenDoor;

/////	State Animation Tool Lists
	
	GameObject[]			ovenSet;
	GameObject[]			ovenPreSet;
	GameObject[]			rackSet;
	GameObject[]			bowlSet;
	
	/// <summary>
	/// Taken from this GameObject in Awake. Every method here assumes it is present.
	/// </summary>
	Animator				ani;

	/// <summary>
	/// Picks the branch in both Update and NextState. UpdateController is the only place in this
	/// class that changes it.
	/// </summary>
	FlopAnimationManager.eFlopState		flopState = FlopAnimationManager.eFlopState.EFS_OFF;
	/// <summary>
	/// Step counter within the current state. UpdateController sets it from startingIndex, and
	/// NextState and some branches of Update advance it.
	/// </summary>
	int			stateIndex;
	/// <summary>
	/// Seconds since the last UpdateController call, added up in Update. The timed checks in Update
	/// compare against it.
	/// </summary>
	float		stateTime = 0;
	
	/// <summary>
	/// UpdateController overwrites this with 0.09 on every call. It serves both as the default
	/// blend time and as the early margin in Update's end-of-clip test.
	/// </summary>
	float		crossDuration = 0.2f;
	/// <summary>
	/// The number of plays before Update advances. Update advances once normalizedTime reaches
	/// loopCount minus crossDuration, so with loopCount 2 and crossDuration 0.09 it advances at
	/// 1.91. It is set back to 1 after each advance.
	/// </summary>
	float		loopCount = 1;
	
	/// <summary>
	/// A value of -1 means no forced index. Otherwise the idle branch of NextState uses it once in
	/// place of its random pick and then clears it.
	/// </summary>
	int			forcedStateIndex = -1;

	/// <summary>
	/// Interest requests older than this many seconds are dropped, unless boldReaction is set.
	/// </summary>
	float		maximumInterestWait = 1.5f;
	
	/// <summary>
	/// Both values are seconds measured against stateTime.
	/// </summary>
	const float FLOP_INTRO_PRE_STEP_UP = 7;
	const float FLOP_INTRO_TO_TABLE_TIME = 7;

	/// <summary>
	/// When postProcess and postToDynamic are both set, LateUpdate shifts this object by the offset
	/// from rigRoot to targetPos. A non-null postPosition copies its position and rotation once and
	/// is then cleared.
	/// </summary>
	bool		postProcess = false;
	bool		postToDynamic = false;
	GameObject	postPosition;
	Vector3		targetPos;
	
	/// <summary>
	/// The frame of the last NextState call. Update will not auto-advance again in that same frame.
	/// </summary>
	int 		nextStateCallTime;

	bool 		lateSet = false;

	public bool		forceSmile = false;
	public float	minimumRequestInterval = 3;

	/// <summary>
	/// A hop to the chair is allowed only when Time.time is past lastTableHopTime plus
	/// minTableHopInterval. Reset sets it to 0, so the first hop becomes possible once 15 seconds
	/// of game time have passed.
	/// </summary>
	public float	lastTableHopTime = 0;
	float			minTableHopInterval = 15;

	/// <summary>
	/// Read and cleared by the next idle NextState, whether or not a reaction plays.
	/// </summary>
	public bool		requestFlopInterest = false;
	public float	requestFlopInterestTime = 0;

	/// <summary>
	/// When set, a late request is still served and the reaction is picked from indices 7 to 9. It
	/// is cleared once the request's age reaches maximumInterestWait.
	/// </summary>
	public bool		boldReaction = false;

	public BingAnimationManager.eBingAction bingsRequestInterestAction;

	/// <summary>
	/// Update reads this cached copy, not the live GameManager flag.
	/// </summary>
	bool					cookiesMinFinishTimePassed;				//	record the state as the state could revert

	/// <summary>
	/// NextState sets this to 2 and Update counts it down, so the earliest next auto-advance is two
	/// Updates later. This stops the old clip's normalizedTime, which is still reported before the
	/// crossfade shows up, from triggering another advance.
	/// </summary>
	int		minStateDelay = 0;

	/// <summary>
	/// A sequence of photo pose indices from 0 to 2. It is read through Global.ListSelect, and
	/// photoSelectIdx is passed by ref so the position carries over between photos.
	/// </summary>
	int[]	photoSelect = new int[] { 0, 1, 0, 1, 0, 1, 1, 0, 2, 0, 1, 0, 1, 0, 2, 1, 0, 0, 1, 0, 2, 1, 0, 1, 1 };
	int		photoSelectIdx = 0;

	/// <summary>
	/// Must run before UpdateController or NextState, because both use ani and the tool groups.
	/// </summary>
	void Awake () {
		ani = GetComponent<Animator>();
		
		ovenSet = new GameObject[] { tool_gloveL, tool_gloveR, tool_tray, tool_rack, tool_ovenDoor };
		ovenPreSet = new GameObject[] { tool_gloveL, tool_gloveR, tool_tray, tool_ovenDoor };
		rackSet = new GameObject[] { tool_gloveL, tool_gloveR, tool_rack };
		bowlSet = new GameObject[] { tool_bowl };
	}

	/// <summary>
	/// Random.Range(0, 3) with ints starts the photo sequence at position 0, 1 or 2.
	/// </summary>
	public void	Reset () {
		forceSmile = false;
		forcedStateIndex = -1;
		lastTableHopTime = 0;
		photoSelectIdx = Random.Range(0, 3);
	}

	/// <summary>
	/// Starts at 0, so the first Update outside a photo pose fires a blink straight away.
	/// </summary>
	float	timeToBlink;

	// Update is called once per frame
	void Update () {
		stateTime += Time.deltaTime;

		AnimatorStateInfo	animState = ani.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo	animNext = ani.GetNextAnimatorStateInfo(0);

		// During a transition the incoming clip's time is used, so the end-of-clip test measures
		// the clip that was just started.
		float			normalizedTime = animState.normalizedTime;
		if (animNext.nameHash != 0)
			normalizedTime = animNext.normalizedTime;

		if (minStateDelay > 0)
			minStateDelay--;
		
		// All four conditions must hold: the delay has run out, the current clip is not looping,
		// NextState was not already called this frame, and the clip has reached the threshold.
		// Looping clips never advance here; only the timed checks below or outside calls move them
		// on.
		if (minStateDelay == 0 && !animState.loop && nextStateCallTime != Time.frameCount && normalizedTime >= (loopCount - crossDuration)) {
			loopCount = 1;
			NextState(-1);
		}
	
		switch (flopState) {
			// Step 2 means the show loop has started. This check runs every frame, so the event
			// fires on each frame the condition holds until the state changes.
			case FlopAnimationManager.eFlopState.EFS_COOKIE_RESULT_M : 
				if (stateIndex >= 2 && !VoiceData.sInst.AnyVoicesActiveOrQueued() && !VoiceData.sInst.AnyConversationActive()) {
					GameManager.sInst.Event_CookiesToRack();
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_PREROLL_M :
				// Fires after 4 seconds, once the talk loop has begun and the voice queue has
				// emptied. Like the other checks here, it repeats each frame while the condition
				// stays true.
				if (stateIndex >= 1 && stateTime > 4 && !VoiceData.sInst.AnyVoicesActiveOrQueued()) {
					GameManager.sInst.Event_GotoOven();
				}
				break;
				
			case FlopAnimationManager.eFlopState.EFS_INTRO_PRE_ROLL_M :
				// After 7 seconds the pre-roll hands over to the step-up state, whatever step it
				// is on.
				if (stateTime >= FLOP_INTRO_PRE_STEP_UP) {		//	skip all else
					FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_INTRO_STEP_UP_M);
				}
				break;

			case FlopAnimationManager.eFlopState.EFS_INTRO_STEP_UP_M :
				// NextState sets step 1 when the step-up sequence starts. Moving the step to 2
				// makes this event fire only once.
				if (stateIndex == 1 && stateTime >= FLOP_INTRO_TO_TABLE_TIME) {
					GameManager.sInst.Event_FlopIntroFinished();
					stateIndex++;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_M :
				// The branch is chosen from the cached flag. A true value fades out the oven, and
				// a false one returns to the timer wait.
				if (stateTime > 4 && !VoiceData.sInst.AnyVoicesActive()) {
					if (cookiesMinFinishTimePassed) {
						GameManager.sInst.Event_FadeOutOven();
					} else {
						Global.DebugLogWarning("RETURN not ready");
						GameManager.sInst.Event_ReturnToOvenWait();
					}
				}
				break;
				
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_PROCEED_M :
				// Waits for the fade that NextState started at step 0, then clears it at once.
				if (UIFader.IsFinished()) {
					UIFader.SetFader(false, 0, 0, true);		//	quick fade out
					GameManager.sInst.Event_CookiesFromOven();
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_BING_MOMENT_BREAK_DOUGH :
				// After 7 seconds the step is forced to 1 and NextState is called, which plays the
				// talk clip and moves on to step 2.
				if (stateIndex == 0 && stateTime >= 7) {
					stateIndex = 1;
					NextState(-1);
				}
				break;

			case FlopAnimationManager.eFlopState.EFS_BING_MOMENT_ROLLING_ADVICE :
				// Step 1 follows Chair_encourageRoll. Moving to step 2 queues the line once, and
				// it also makes the next NextState switch to table idle.
				if (stateIndex == 1 && stateTime >= 2) {
					VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSRollItFlatb" } );
					stateIndex = 2;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_PHOTO_M :
				// The manager's Animator is sent to the empty lip-sync state first. Update(0)
				// makes the Animator evaluate that Play before the smile is played, and the flag
				// is cleared so this happens once per pose.
				if (forceSmile) {
					FlopAnimationManager.sInst.GetComponent<Animator>().Play("LipSyncEmpty");
					FlopAnimationManager.sInst.GetComponent<Animator>().Update(0);
					FlopAnimationManager.sInst.GetComponent<Animator>().Play("fSmile-anim_001");
					forceSmile = false;
				}
				break;
		}
		
		UpdateBlinks();
	}

	/// <summary>
	/// A negative forcedCrossTime uses crossDuration. A value of 0 makes ToolCrossFade play from
	/// the start with no blend. Every path ends by restarting minStateDelay and stamping the frame.
	/// </summary>
	void NextState (float forcedCrossTime) {
		float 		crossDur = crossDuration;

		if (forcedCrossTime >= 0)
			crossDur = forcedCrossTime;
			
		switch (flopState) {
			case FlopAnimationManager.eFlopState.EFS_OFF :
				break;
			
			case FlopAnimationManager.eFlopState.EFS_INTRO_PRE_ROLL_M :
				// Alternates between the talk and basic chair clips on each call.
				if (stateIndex == 0) {
					ani.Play("Chair_IdleTalk");
					stateIndex = 1;
				}
				else {
					ani.Play("Chair_IdleBasic");
					stateIndex = 0;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_INTRO_STEP_UP_M :
				// Only step 0 acts here. Later calls do nothing, and Update's timer ends the
				// intro.
				if (stateIndex == 0) {
					ToolCrossFade("JumpUpAndBowlTip", bowlSet, crossDur);
					FlopAnimationManager.sInst.FlopStopAuxAnims();
					ani.SetTrigger("IntroGiveBingDough");
					stateIndex = 1;
				}
				else {
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_IDLE_M :
			case FlopAnimationManager.eFlopState.EFS_TABLE_IDLE_M :
				// Random.Range with ints excludes the upper bound, giving 0 to 12. A forced index
				// overrides it once and is then cleared.
				stateIndex = Random.Range(0, 13);
					
				if (forcedStateIndex >= 0) {
					stateIndex = forcedStateIndex;
					forcedStateIndex = -1;
				}
				
				// Only adds a smile voice when no voice for this character is active or queued.
				if (Global.RandomPercentage(50) && !VoiceData.sInst.AnyFlopVoiceActiveOrQueued()) {
					VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
				}

				// A pending interest request is served only if the idle pick is not 0 and no voice
				// for this character is playing. It must also be younger than maximumInterestWait,
				// unless boldReaction is set.
				if (requestFlopInterest && stateIndex != 0) {
					if ((Time.time - requestFlopInterestTime) < maximumInterestWait || boldReaction) {
						if (!VoiceData.sInst.IsFlopVoiceActive()) {
						int		randIdx = Random.Range(0, 13);

						// The voice delay is the rest of one second counted from the request. A
						// request 0.3 seconds old waits 0.7 seconds, and one 1.2 seconds old gives
						// -0.2, which is clamped to 0.
						float	pushIdleTime = (1 - (Time.time - requestFlopInterestTime));		//	1 prevention time
						if (pushIdleTime < 0)
							pushIdleTime = 0;
							
						 Debug.DrawLine(Vector3.zero, new Vector3(1, 100, Random.Range(-10f, 10f)), Color.red, 1);
						 Global.DebugLogWarning("Delay to interest play = " + (Time.time - requestFlopInterestTime));

							// An age at or past the limit can only get here through boldReaction,
							// so bold is turned off and the normal reaction table is used.
							if ((Time.time - requestFlopInterestTime) >= maximumInterestWait) {
								Global.DebugLogWarning("UNBOLDED due to delay");
								boldReaction = false;
							}
							requestFlopInterestTime = Time.time;
							
							// Random.Range(7, 10) with ints gives 7, 8 or 9.
							if (boldReaction)
								randIdx = Random.Range(7, 10);
							
							// Outside the main menu, pick 2 becomes 0, which falls to the default
							// lean.
							if (!ToolHUDManager.sInst.IsMainMenuActive() && randIdx == 2)
								randIdx = 0;							//	baking
								
							// Explicit cases cover 2 to 11, so 0, 1 and 12 take the default
							// lean-in.
							switch (randIdx) {
								default :
									ani.CrossFade("flopExtraIdles-LeanInSimple", crossDur);
									if (Global.RandomPercentage(30))
										VoiceData.sInst.PlayFlopVoices(pushIdleTime, new string[] { "Flop/Generic/Flop_MmmHmm_4", "fLSChuckle5", "fLSAhhGood", "Flop/BNG_BakeApp_FlopVo_Hmm_1", "Flop/BNG_BakeApp_FlopVo_Hmm_2" } );
									break;
								
								case 2 :
									ani.CrossFade("flopExtras2-LeanBingClean", crossDur);
									FlopAnimationManager.sInst.FlopStopAuxAnims();
									ani.SetTrigger("LeanCleanHands");

									if (Global.RandomPercentage(30))
										VoiceData.sInst.PlayFlopVoices(pushIdleTime, new string[] { "Flop/Generic/Flop_MmmHmm_4", "fLSChuckle5", "fLSAhhGood", "Flop/BNG_BakeApp_FlopVo_Hmm_1", "Flop/BNG_BakeApp_FlopVo_Hmm_2" } );
									break;
								
								case 3 :
									ani.CrossFade("flopExtras2-LeanBing", crossDur);
									
									if (Global.RandomPercentage(30))
										VoiceData.sInst.PlayFlopVoices(pushIdleTime, new string[] { "Flop/Generic/Flop_MmmHmm_4", "fLSChuckle5", "fLSAhhGood", "Flop/BNG_BakeApp_FlopVo_Hmm_1", "Flop/BNG_BakeApp_FlopVo_Hmm_2" } );
									break;
									
								case 4 :
									VoiceData.sInst.PlayFlopVoiceFinal("fLSOh", pushIdleTime);		//	play immediately
									break;
	
								case 5 :
									VoiceData.sInst.PlayFlopVoiceFinal("flSoh2", pushIdleTime);
									break;
	
								case 6 :
									VoiceData.sInst.PlayFlopVoiceFinal("flSoh3", pushIdleTime);
									break;
	
								case 7 :
									VoiceData.sInst.PlayFlopVoiceFinal("fLSah1", pushIdleTime);
									break;
	
								case 8 :
									if (boldReaction)
										VoiceData.sInst.PlayFlopVoiceFinal("fLSChuckle3", pushIdleTime, true);			//	bold
									else
										VoiceData.sInst.PlayFlopVoiceFinal("fLSChuckle4", pushIdleTime);
									break;
	
								case 9 :
									if (boldReaction)
										VoiceData.sInst.PlayFlopVoiceFinal("fLSChuckle4", pushIdleTime, true);			//	bold
									else
										VoiceData.sInst.PlayFlopVoiceFinal("fLSChuckle6", pushIdleTime);
									break;
	
								case 10 :
									VoiceData.sInst.PlayFlopVoiceFinal("fLSChuckle6", pushIdleTime);
									break;
	
								case 11 :
									VoiceData.sInst.PlayFlopVoiceFinal("fLSOooh6", pushIdleTime);
									break;
							}
							
							// This break leaves the outer state switch, so the reaction replaces
							// this call's idle clip. minStateDelay is still set below the switch.
							ConversationManager.sInst.AddIdleTime(4);
							requestFlopInterest = false;
							break;
						}
					}
				}
				// Reached only when the request was not served. The request is then dropped, not
				// kept for a later call.
				if (requestFlopInterest)
					Global.DebugLogWarning("FAILED. Delay to interest play = " + (Time.time - requestFlopInterestTime));

				requestFlopInterest = false;

				// Outside the menu indices 11 and 12 become 0, the chair group.
				if (!ToolHUDManager.sInst.IsMainMenuActive()) {
					// Picks 11 and 12 are kept only on the main menu. Elsewhere they join 0, so 0
					// then has 3 chances in 13.
					if (stateIndex == 11 || stateIndex == 12)
						stateIndex = 0;			//	jump to chair jump if not menu state
				}
				
				// Of the 13 picks, 1 and 2 play the chair talk clip, 3 and 4 play table idle 01, 5
				// to 7 play table idle 02, and 8 to 10 play chair basic. 11 and 12 play table idle
				// 03, and 0 opens a second random choice.
				switch (stateIndex) {
					case 0 :
						// Random.Range(0, 6) gives 0 to 5. 0 is the jump, 2 tries the hop, and 1,
						// 3, 4 and 5 play the talk clip.
						switch (Random.Range(0, 6)) {
							default :
								ani.CrossFade("Chair_IdleTalk", crossDur);
								break;
							
							case 0 :
								FlopAnimationManager.sInst.FlopStopAuxAnims();
								ani.CrossFade("Chair_JustJump", crossDur);
								VoiceData.sInst.PlayFlopVoiceFinalPlay(VoiceData.GetRandomFlopString(new string[] { "fLSHup15", "fLSHup17" } ));
								break;
								
							case 2 :
								FlopAnimationManager.sInst.FlopStopAuxAnims();
								// The hop also needs no active voice. Otherwise the chair basic
								// idle is played instead.
								if (Time.time > lastTableHopTime + minTableHopInterval && !VoiceData.sInst.IsFlopVoiceActive()) {
									lastTableHopTime = Time.time;
									ani.CrossFade("flopTableChair-HopToChair", crossDur);
									VoiceData.sInst.PlayFlopVoiceFinalPlay(VoiceData.GetRandomFlopString(new string[] { "fLSHup15", "fLSHup17" } ));
								}
								else {
									ani.CrossFade("Chair_IdleBasic", crossDur);
								}
								break;
						}
						break;
					
					case 1 :
					case 2 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("Chair_IdleTalk", crossDur);
						break;
					
					case 3 :
					case 4 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("fTableIdles-01", crossDur);
						break;
					
					case 5 :
					case 6 :
					case 7 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("fTableIdles-02", crossDur);
						break;
	
					case 8 :
					case 9 :
					case 10 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("Chair_IdleBasic", crossDur);
						break;
	
					default :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("fTableIdles-03", crossDur);
						break;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_M :
				// The conversation is queued once at step 0. Each later clip end just replays the
				// table idle.
				if (stateIndex == 0) {
					VoiceData.sInst.AddConversation(new string[] { "Flop", "Flop/Baking/9.ChickyTimerWillTellUsWhenThey'reReady", "Flop/Generic/Flop_Hup_17loud", "Flop/Baking/12.CanYouKeepAnEyeonTheOvenTapMe", "Bing", "Bing/13. BING And tell us when they're finished chicky timer", } );
					stateIndex++;
				}
				
				ani.CrossFade("fTableIdles-01", crossDur);
				break;
			
			case FlopAnimationManager.eFlopState.EFS_SINKING_M :
				// At step 0 the step-up is skipped half the time. The cycle runs GoUp,
				// WorkingLoop, Drink and back to 0.
				if (stateIndex == 0 && Random.Range(0, 2) == 0)
					stateIndex = 1;
					
				switch (stateIndex) {
					case 0 :
						ani.CrossFade("Sink_GoUp", crossDur);
						stateIndex++;
						break;
					case 1 :
						ani.CrossFade("Sink_WorkingLoop", crossDur);
						// Random.Range(1, 3) gives 1 or 2 plays of the loop before Update
						// advances.
						loopCount = Random.Range(1, 3);
						stateIndex++;
						break;
					case 2 :
						ani.CrossFade("Sink_Drink", crossDur);
						stateIndex = 0;
						break;
				}
				
				break;
				
			case FlopAnimationManager.eFlopState.EFS_COOKIE_CUTTER_M :
				// Steps 0 and 1 play table idle 02. After that the state alternates between
				// PointDough (step 2 to 3) and the talk clip (step 3 to 2).
				switch (stateIndex) {
					case 0 :
					case 1 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("fTableIdles-02", crossDur);
						VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
						stateIndex++;
						break;
					
					case 2 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("Chair_PointDough", crossDur);
						VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
						stateIndex++;
						break;
					
					case 3 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.CrossFade("Chair_IdleTalk", crossDur);
						stateIndex = 2;
						break;
				}
				break;
				
			case FlopAnimationManager.eFlopState.EFS_OVEN_PREROLL_M :
				// Step 0 plays the talk clip, then the state alternates between talk (1 to 2) and
				// table idle 02 (2 to 1). Update raises the oven event once 4 seconds have passed.
				if (stateIndex == 0) {
					SetMoveState(false);
					ani.CrossFade("Chair_IdleTalk", crossDur);
					VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
					stateIndex = 1;
				}
				else if (stateIndex == 1) {
					ani.CrossFade("Chair_IdleTalk", crossDur);
					VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
					stateIndex++;
				}
				else if (stateIndex == 2) {
					ani.CrossFade("fTableIdles-02", crossDur);
					VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
					stateIndex = 1;
				}
				break;

			case FlopAnimationManager.eFlopState.EFS_OVEN_LOADING_M :
				// Step 0 starts the load sequence on the character and on the four oven tools.
				// Each later clip end raises the look-at-oven event.
				if (stateIndex == 0) {
					SetMoveState(false);
					VoiceData.sInst.PlayFlopVoices(new string[] { "fLSPutOvenThere", "fLS2PutOven", "fLS3PutOven", "fLS7Biscuits" } );
					VoiceData.sInst.PlayFlopVoices(new string[] { "fSmile" } );
					
					FlopAnimationManager.sInst.FlopStopAuxAnims();
					ani.SetTrigger("LoadOven");
					ToolCrossFade("LoadOvenSeq", ovenPreSet, crossDur);
					stateIndex = 1;
				}
				else {
					GameManager.sInst.Event_LookAtOven();
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIE_RESULT_M :
				if (stateIndex == 0) {
					SetMoveState(false);
					FlopAnimationManager.sInst.FlopStopAuxAnims();
					// A blend time of 0 makes ToolCrossFade play every Animator from the start, so
					// the character and the oven props begin together.
					ToolCrossFade("oven3-TakeOut", ovenSet, 0);
					ani.SetTrigger("TakeCookiesOut");
					VoiceData.sInst.PlayFlopVoices(new string[] { "fSmile" } );
					stateIndex = 1;
					
					AnimatorStateInfo	animState = ani.GetCurrentAnimatorStateInfo(0);
					AnimatorStateInfo animka = ovenSet[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
				}
				else if (stateIndex == 1) {
					// Step 1 follows the take-out clip. It aims the camera, queues a music sting
					// and picks dialogue by the burnt flag, then starts the show loop at step 2.
					// From there NextState does nothing and Update's check takes over.
					CameraSystem.sInst.SetCameraTarget(CameraSystem.eCameraTarget.ECT_TRAY_RESULT);
					VoiceData.sInst.PlayFlopVoices(new string[] { "fSmile" } );

					if (GameManager.sInst.cookiesBurnt) {
						VoiceData.sInst.SetMusicDelayed(2, "Music/BingBakeApp_Music_Stings_Short_Various_5_Sad");
						switch (Random.Range(0, 4)) {
							case 0 :
				 				VoiceData.sInst.AddConversation(new string[] { "Bing", "ls43OhNo", "Flop", "fLSNoBigThing" } );
				 				break;
				 			case 1 :
				 				VoiceData.sInst.AddConversation(new string[] { "Bing", "ls61SmellsBurny", "Flop", "fLSCantEat" } );
				 				break;
				 			case 2 :
				 				VoiceData.sInst.AddConversation(new string[] { "Bing", "bLSCanEatThemFlop", "Flop", "fLSNotReally2" } );
				 				break;
				 			default :
				 				VoiceData.sInst.AddConversation(new string[] { "Bing", "Bing/63_Oh no! They're burnt!", "Flop", "fLSNoBigThing" } );
				 				break;
				 		}
				 	}
				 	else {
						VoiceData.sInst.SetMusicDelayed(2, "Music/BingBakeApp_Music_Stings_Short_Various_3");
				 		// A value above 0.8 on a batch that is not burnt gets the one fixed line
				 		// in place of the random pick.
				 		if (GameManager.sInst.howBurnt > 0.8f) {		//	not actually burnt but close
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSSmellGood" } );
						}	
				 		else {
					 		switch (Random.Range(0, 5)) {
					 			case 0 :
									VoiceData.sInst.PlayFlopVoices(new string[] { "fLSSmellGood", "fLSDelicious" } );
									break;
				 				case 1 :
					 				VoiceData.sInst.AddConversation(new string[] { "Bing", "ls6LookWeDid", "Flop", "fLS19LookGood" } );
				 					FlopAnimationManager.sInst.FlopDoughPoint();		//	flop point
									break;
				 				case 2 :
					 				VoiceData.sInst.AddConversation(new string[] { "Bing", "ls6LookWeDid", "Flop", "fLS1LookGood" } );
									break;
				 				case 3 :
					 				VoiceData.sInst.AddConversation(new string[] { "Bing", "bLSCanEatThemFlop", "Flop", "fLSYupAfterDeco" } );
									break;
				 				default :
					 				VoiceData.sInst.AddConversation(new string[] { "Bing", "bLSCanEatThemFlop", "Flop", "fLSDecoFirst" } );
									break;
					 		}
					 	}
				 	}
				 	
					SetMoveState(false);
					ToolCrossFade("oven3-ShowLoop", ovenSet, crossDur);
					stateIndex = 2;
				}
				else {
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIE_TO_RACK_M :
				// Step 0 starts the move to the rack. Each later clip end raises the deliver
				// event.
				if (stateIndex == 0) {
					SetMoveState(false);
					FlopAnimationManager.sInst.FlopStopAuxAnims();
					ani.SetTrigger("TakeCookiesFromTray");
					ToolCrossFade("oven3-MoveToRack", ovenSet, crossDur);
					stateIndex = 1;
				}
				else {
					GameManager.sInst.Event_CookiesDeliver();
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIES_DELIVER_M :
				// The step is incremented before the switch, so a starting index of 0 runs case 1
				// first. Steps past 2 do nothing.
				stateIndex++;
				switch (stateIndex) {
					case 1 :
						SetMoveState(false);
						// The second check runs only when the first one fails, so the last two
						// lines split what is left after the first.
						if (Global.RandomPercentage(30))
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSHup15", "fLSHup17", 
																		   "Bing", "bLSDecorateThem",
																		   "Flop", "fLSSure1" } );
						else if (Global.RandomPercentage(50))
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSHup15", "fLSHup17", 
																		   "Bing", "ls60LetsDecorate"} );
						else
							VoiceData.sInst.AddConversation(new string[] { "Flop", "fLSHup15", "fLSHup17", 
																		   "fLS18Decorate" } );
						ToolCrossFade("jmpCoolTray", rackSet, crossDur);
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						ani.SetTrigger("JumpTableWithRack");
						break;
					
					case 2 :
						ToolCrossFade("jmpcooltray-Idle", rackSet, crossDur);
						// Step 2 starts the rack idle on the character and props and raises the
						// get-a-cookie event.
						GameManager.sInst.Event_GetACookie();
						break;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_WAIT_M :
					// Step 0 schedules the two delayed voice callbacks and the timer idle. After
					// that, even steps hum and odd steps replay the idle. The step goes up on
					// every call.
					if (stateIndex == 0) {
						Delays.Invoke(ChickieTimerReminder, 12);			//	timer request time will be shorter
						Delays.Invoke(CounterHumming, 7);		//	timer request time will be shorter
						ani.CrossFade("flopTimer2-Idle", crossDur);
					}
					else if ((stateIndex & 1) == 0) {
						CounterHumming();
					}
					else {
						ani.CrossFade("flopTimer2-Idle", crossDur);
					}

					stateIndex++;
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_M :
				if (stateIndex == 0) {
					// Cached at entry, so the check in Update uses the value from when the
					// response began.
					cookiesMinFinishTimePassed = GameManager.sInst.cookiesMinFinishTimePassed;
				
					VoiceData.sInst.StopAllVoices(false);
					if (GameManager.sInst.cookiesBurnt) {
						VoiceData.sInst.PlayFlopVoices(new string[] { "fLS14Burning" } );
						// A burnt batch and a good one each get a matching line and response clip.
						// Step 1 then plays the common response clip once.
						ani.CrossFade("OhdearBurning", crossDur);
					}
					else {
						VoiceData.sInst.PlayFlopVoices(new string[] { "fLS14HotBurny" } );
						ani.CrossFade("flopTimer2-ResponseV2", crossDur);
					}
					stateIndex++;
				}
				else if (stateIndex == 1) {
					stateIndex++;
					ani.CrossFade("flopTimer2-Response", crossDur);
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_RETURN_M :
				// Step 0 plays the return clip. Each later clip end restarts the timer through
				// GameManager.
				if (stateIndex == 0) {
					ani.CrossFade("flopTimer-ResponseReturn", crossDur);
					stateIndex++;
				}
				else {
					GameManager.sInst.Event_ChickieTimerStart();
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_PROCEED_M :
				if (stateIndex == 0) {
					// Step 0 starts a fade, and Update waits for it to finish before moving on.
					UIFader.SetFader(true);
					stateIndex++;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_M :
				// Once any cookie has been eaten, the opening pose at step 0 is skipped.
				if (GameManager.sInst.eatCookieCount > 0) {
					if (stateIndex == 0)
						stateIndex ++;
				}
				
				switch (stateIndex) {
					 	case 0 :
							FlopAnimationManager.sInst.FlopStopAuxAnims();
							if (Global.RandomPercentage(50))			//	PhotoPose4
								ani.CrossFade("flopCelebrate-FrameBing", crossDur);
							else
								ani.CrossFade("PhotoPose4", crossDur);
							if (Global.RandomPercentage(50))		//	may not play depending if there are any other voices still in queue
								VoiceData.sInst.PlayFlopVoiceFinalPlay(VoiceData.GetRandomFlopString(new string[] { "fLSChuckle4a" }));
							else
								VoiceData.sInst.PlayFlopVoiceFinalPlay(VoiceData.GetRandomFlopString(new string[] { "fLSChuckle6a" } ));
							break;
						
						case 1 :
							FlopAnimationManager.sInst.FlopStopAuxAnims();
							if (GameManager.sInst.eatCookieCount > 0) {
								ani.CrossFade("Chair_IdleTalk", crossDur);
							}
							else {
								ani.CrossFade("flopExtras2-LeanBing", crossDur);
								ani.SetTrigger("LeanBing");
							}
							break;

						case 2 :
							FlopAnimationManager.sInst.FlopStopAuxAnims();
							ani.CrossFade("fTableIdles-01", crossDur);
							break;

						case 3 :
							ani.CrossFade("Chair_IdleTalk", crossDur);
							break;

						case 4 :
							ani.CrossFade("Chair_PointDough", crossDur);
							break;

						default :
							ani.CrossFade("flopExtraIdles-LeanInSimple", crossDur);
							break;

					}
					
					if (Global.RandomPercentage(30) && !VoiceData.sInst.AnyFlopVoiceActiveOrQueued()) {
						VoiceData.sInst.PlayFlopVoiceFinalPlay("fSmile");
					}

					// After the opening pose the step becomes 1. After that it is a random 2 to 5,
					// and 5 plays the default lean-in.
					if (stateIndex == 0)
						stateIndex ++;
					else
						stateIndex = Random.Range(2, 6);
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_PHOTO_M :
				// Step 0 picks the next pose from photoSelect and asks Update for a smile. Every
				// later call replays the talk clip.
				switch (stateIndex) {
					case 0 :
						FlopAnimationManager.sInst.FlopStopAuxAnims();
						switch (Global.ListSelect(ref photoSelectIdx, photoSelect)) {
							case 0 :
								ani.CrossFade("PhotoPose1", crossDur);
								break;
							case 1 :
								ani.CrossFade("PhotoPose2", crossDur);
								break;
							case 2 :
								ani.CrossFade("PhotoPose3", crossDur);
								break;
						}
						forceSmile = true;
						stateIndex++;
						break;
					
					default :
						ani.CrossFade("Chair_IdleTalk", crossDur);
						break;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_COOKIES_PRESENTATION_EAT_M :
				// The step is incremented first, so steps run 1 to 6, alternating table idle and
				// talk. Step 6 goes back to 0 so the next call plays 1 again.
				stateIndex++;
				switch (stateIndex) {
					case 1 :
						ani.CrossFade("fTableIdles-01", crossDur);
						break;
					case 2 :
						ani.CrossFade("Chair_IdleTalk", crossDur);
						break;
					case 3 :
						ani.CrossFade("fTableIdles-01", crossDur);
						break;
					case 4 :
						ani.CrossFade("Chair_IdleTalk", crossDur);
						break;
					case 5 :
						ani.CrossFade("fTableIdles-01", crossDur);
						break;
					case 6 :
						ani.CrossFade("Chair_IdleTalk", crossDur);
						stateIndex = 0;
						break;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_BING_MOMENT_BREAK_DOUGH :
				// Step 1 plays talk, then step 2 plays ReactOhDear. Every other step, including 0
				// and 3 and up, plays table idle 01.
				switch (stateIndex) {
					default :
						ani.CrossFade("fTableIdles-01", crossDur);
						break;
					
					case 1 :
						ani.CrossFade("Chair_IdleTalk", crossDur);
						stateIndex++;
						break;
					
					case 2 :
						ani.CrossFade("Chair-ReactOhDear", crossDur);
						stateIndex++;
						break;
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_BING_MOMENT_ROLLING_ADVICE :
				// Step 1 is left to Update's timed line. Only step 2 returns the character to
				// table idle.
				if (stateIndex == 0) {
					ani.CrossFade("Chair_encourageRoll", crossDur);
					stateIndex++;
				}
				else if (stateIndex == 2) {
					FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_TABLE_IDLE_M);
				}
				break;
			
			case FlopAnimationManager.eFlopState.EFS_BING_MOMENT_POINT_DOUGH :
				// Step 0 points at the dough, and the next clip end returns the character to table
				// idle.
				if (stateIndex == 0) {
					ani.CrossFade("Chair_PointDough", crossDur);
					stateIndex++;
				}
				else {
					FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_TABLE_IDLE_M);
				}
				break;

		}
		
		minStateDelay = 2;
		nextStateCallTime = Time.frameCount;
	}
	
	/// <summary>
	/// The blink timer is frozen during the three photo poses, not just its triggers.
	/// Random.Range(2, 6) with ints gives 2 to 5 seconds.
	/// </summary>
	void UpdateBlinks () {
		AnimatorStateInfo	animState = ani.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo	animNext = ani.GetNextAnimatorStateInfo(0);

		if (animState.IsName("PhotoPose1") || animState.IsName("PhotoPose2") || animState.IsName("PhotoPose3")) {		//	no blinking !!
			return;
		}
		
		timeToBlink -= Time.deltaTime;
		
		if (timeToBlink <= 0) {
			if (Global.RandomPercentage(70))
				ani.SetTrigger("BlinkOnce");
			else
				ani.SetTrigger("BlinkTwice");
				
			timeToBlink = Random.Range(2, 6);
		}
	}

	/// <summary>
	/// Looping clips use only the fractional part of normalizedTime. A 3 second loop at 2.25 leaves
	/// 3 × 0.75 = 2.25 seconds. During a transition the incoming clip's remainder is returned.
	/// </summary>
	public float TimeRemainingOnCurrentAnim () {
		AnimatorStateInfo	animState = ani.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo	animNext = ani.GetNextAnimatorStateInfo(0);

		float			remaining = animState.length * (1 - (animState.loop ? animState.normalizedTime % 1 : animState.normalizedTime));
		
		if (animNext.nameHash != 0)
			remaining = animNext.length * (1 - animNext.normalizedTime);
	
		return remaining;
	}	

	public void FlopBlinkTwice () {
		ani.SetTrigger("BlinkTwice");
	}

	public void FlopDoughPoint () {
		ani.CrossFade("Chair_PointDough", crossDuration);
	}

	/// <summary>
	/// The reminder plays only while GameManager's bakingFinishTime is still 0.
	/// </summary>
	void ChickieTimerReminder () {
		if (GameManager.sInst.bakingFinishTime == 0)
			VoiceData.sInst.PlayFlopVoices(new string[] { "fLSChikki" } );
	}

	void CounterHumming () {
		VoiceData.sInst.PlayFlopVoiceFinalPlay("Flop/Bing_BakeApp_Flop_WALLA_Humming_10", true);
	}

	public void LookAtPlayer () {
		ani.CrossFade("Chair_IdleBasic", crossDuration);
	}

	public void Wave () {
		ani.CrossFade("fAtTableWave", crossDuration);
	}

	public void PointDough () {
		ani.CrossFade("Chair_PointDough", crossDuration);
	}


	/// <summary>
	/// A blend time above 0 crossfades the character and each tool. Otherwise they are played from
	/// normalized time 0, with layer -1. Tools that are missing or have no Animator are skipped.
	/// </summary>
	void ToolCrossFade (string animName, GameObject[] tools, float crossfade) {
		if (crossfade > 0)
			ani.CrossFade(animName, crossfade);
		else {
			ani.Play(animName, -1, 0);
		}
			
		foreach (GameObject tool in tools) {
			if (tool && tool.GetComponent<Animator>())
				if (crossfade > 0)
					tool.GetComponent<Animator>().CrossFade(animName, crossfade);
				else {
					tool.GetComponent<Animator>().Play(animName, -1, 0);
				}
		}
	}

	/// <summary>
	/// The order matters. The state and timers are set first, then tools are hidden and the needed
	/// ones re-enabled before NextState, so that ToolCrossFade reaches active objects. The tray and
	/// gloves are set after NextState.
	/// </summary>
	public void UpdateController (FlopAnimationManager.eFlopState newState, int startingIndex) {
		bool isGloveActive = false;					//	default

		stateIndex = startingIndex;
		stateTime = 0;
		flopState = newState;
		
		Global.DebugLog("FLOP: New Controller State: " + flopState);

		crossDuration = 0.09f;
		
		SetToolsOff();

		bool 	isTrayActive = false;
		
		switch (newState) {
			// These states put the character at the oven, so the oven stool is shown. Every other
			// state uses the sink stool.
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_WAIT_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_RETURN_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_PROCEED_M :
			case FlopAnimationManager.eFlopState.EFS_COOKIE_RESULT_M :
			case FlopAnimationManager.eFlopState.EFS_COOKIE_TO_RACK_M :
			case FlopAnimationManager.eFlopState.EFS_COOKIES_DELIVER_M :
				SetStool(false);
				break;
				
			default :
				SetStool(true);
				break;
		}

		switch (newState) {
			case FlopAnimationManager.eFlopState.EFS_OVEN_LOADING_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_M :
			case FlopAnimationManager.eFlopState.EFS_COOKIE_RESULT_M :
			case FlopAnimationManager.eFlopState.EFS_COOKIE_TO_RACK_M :
			case FlopAnimationManager.eFlopState.EFS_COOKIES_DELIVER_M :
				tool_gloveL.SetActive(true);
				tool_gloveR.SetActive(true);
				isTrayActive = true;
				tool_tray.SetActive(isTrayActive);
				tool_rack.SetActive(true);
				// A blend time of 0 starts the props from their first frame together with the
				// character.
				NextState(0);
				break;

			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_WAIT_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_RETURN_M :
			case FlopAnimationManager.eFlopState.EFS_OVEN_TIMER_RESPONSE_PROCEED_M :
				isTrayActive = true;
				tool_tray.SetActive(isTrayActive);
				tool_rack.SetActive(true);		//	let it fade away

				// 0.01 is above 0, so the props crossfade and are not snapped.
				NextState(0.01f);
				break;
				
			case FlopAnimationManager.eFlopState.EFS_INTRO_PRE_ROLL_M :
			case FlopAnimationManager.eFlopState.EFS_INTRO_STEP_UP_M :
				tool_bowl.SetActive(true);
				NextState(0);
				break;

			default :
				NextState(-1);
				break;
		}

		// For states outside the two tool lists, this hides the tray again. It was already hidden
		// by SetToolsOff.
		tool_tray.SetActive(isTrayActive);
		
		foreach (GameObject glove in gloves) {
			glove.SetActive(isGloveActive);
		}
 	}

	
	void LateUpdate () {
		PostStateOffset();
	}
	
	void SetMoveState (bool rootMotion) {
	}
	
	/// <summary>
	/// Runs in LateUpdate, after the Animator has posed the rig for this frame, so the offset is
	/// measured from the rig's final position.
	/// </summary>
	void PostStateOffset () {
		if (postProcess) {
			if (postToDynamic) {
				transform.position += targetPos - rigRoot.transform.position;
			}
	
			postProcess = false;
		}
		
		if (postPosition != null) {
			transform.position = postPosition.transform.position;
			transform.rotation = postPosition.transform.rotation;
			postPosition = null;
		}
	}

	public void SetToolsOff() {
		tool_bowl.SetActive(false);
		tool_gloveL.SetActive(false);
		tool_gloveR.SetActive(false);
		tool_rack.SetActive(false);
		tool_tray.SetActive(false);
	}

	public void SetStool(bool bySink) {
		stool_nearOven.SetActive(!bySink);
		stool_nearSink.SetActive(bySink);
	}

	/// <summary>
	/// Acts only in EFS_IDLE_M, not in table idle. Forcing index 0 sends the next pick to the chair
	/// group, and 0 makes the change instant.
	/// </summary>
	public void RefreshIdle () {
		if ((int)flopState == (int)FlopAnimationManager.eFlopState.EFS_IDLE_M) {
			forcedStateIndex = 0;
			NextState(0);		//	immediate last sink forced
		}
	}

	public bool IsIdle() {
		return (int)flopState == (int)FlopAnimationManager.eFlopState.EFS_IDLE_M || flopState == FlopAnimationManager.eFlopState.EFS_TABLE_IDLE_M;
	}

	/// <summary>
	/// Returns false and does nothing outside the two idle states. The next idle pick from
	/// NextState can then replace the clip.
	/// </summary>
	public bool ForceIdleAnim(string animName) {
		if (IsIdle()) {
			ani.CrossFade(animName, crossDuration);
			return true;
		}
		return false;
	}
	
	public void ForceAnim(string animName) {
//	unity doesn't support same anim double cross (so the "EMPTY" test :(
		Global.DebugLog("Forcing Flop Anim: " + animName);

		// If the target is already current, the empty state is played and then the target is
		// played from its start, which restarts it. If the target is the empty state itself,
		// nothing happens.
		if (ani.GetCurrentAnimatorStateInfo(0).IsName(animName)) {
			if (animName != ("FlopEmptyExtra")) {		//	working around "Unity bug"
				ani.Play("FlopEmptyExtra", 0, 0);
				ani.Play(animName, 0, 0);
			}
		}
		else {
			ani.CrossFade("FlopEmptyExtra", crossDuration);
			ani.CrossFade(animName, crossDuration);
		}
	}

	public string AnimatorReport () {
		AnimatorStateInfo	animState = ani.GetCurrentAnimatorStateInfo(0);
		// The second line reports the current state of layer 1, not the next state on layer 0.
		AnimatorStateInfo	animNext = ani.GetCurrentAnimatorStateInfo(1);
	
		return ("Flop: " + Global.GetAnimName(ani, animState.nameHash) + "\nEX: " + Global.GetAnimName(ani, animNext.nameHash));
	}
}
