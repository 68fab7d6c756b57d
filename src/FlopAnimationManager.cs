/*
 * Drives Flop's character from one scene object, holding a singleton reference that other code
 * reaches through sInst. Public calls and parameterless handler methods either change the state
 * and hand it to the FlopAnimationController on the same object, or play Flop or Bing voice lines
 * through VoiceData. Reaction requests are gated by the main-menu check, idle muting and a minimum
 * interval. They are then answered at once with a voice line when TryInstantResponse allows, or
 * else stored on the controller as a pending request. Awake must run before any other member,
 * since every call goes through the cached controller.
 */
using UnityEngine;

public class FlopAnimationManager : MonoBehaviour {

    /// <summary>
    /// Seconds that must remain on the current animation before TryInstantResponse will talk over
    /// it.
    /// </summary>
    private const float instantResponseMinTime = 0.5f;

	public static FlopAnimationManager sInst = null;
	Animator __anim;
    
    FlopAnimationController animController;
	
	/// <summary>
	/// Values run in order from 0, so EFS_BING_MOMENT_POINT_DOUGH is 23 and the explicit EFS_OFF =
	/// 24 follows straight on without a gap.
	/// </summary>
	public enum eFlopState
	{
		EFS_IDLE_M,
		EFS_INTRO_PRE_ROLL_M,
		EFS_INTRO_STEP_UP_M,
		EFS_TABLE_IDLE_M,

		EFS_SINKING_M,
		EFS_COMFORTING_M,
		EFS_ROLL_DEMO_M,		
		
		EFS_OVEN_PREROLL_M,
		EFS_OVEN_LOADING_M,
		EFS_OVEN_TIMER_M,
        EFS_OVEN_TIMER_WAIT_M,
        EFS_OVEN_TIMER_RESPONSE_M,
        EFS_OVEN_TIMER_RESPONSE_RETURN_M,
        EFS_OVEN_TIMER_RESPONSE_PROCEED_M,
		EFS_COOKIE_RESULT_M,
		EFS_COOKIE_TO_RACK_M,		

		EFS_COOKIES_DELIVER_M,
		EFS_COOKIES_PRESENTATION_M,
		EFS_COOKIES_PRESENTATION_PHOTO_M,
		EFS_COOKIES_PRESENTATION_EAT_M,		

		EFS_COOKIE_CUTTER_M,		

		EFS_BING_MOMENT_BREAK_DOUGH,
		EFS_BING_MOMENT_ROLLING_ADVICE,
		EFS_BING_MOMENT_POINT_DOUGH,		
		
		EFS_OFF = 24		
	}
		
	public eFlopState state;
	public float stateTime = 0.0f;
    /// <summary>
    /// Chooses between the sinking and table idle states in StartIdle; it starts true and is
    /// cleared by Reset or by a forced table idle.
    /// </summary>
    public bool atSink = true;

	void Awake() 
	{
		
		// The assert fires if a second instance wakes up, but sInst is still reassigned to this
		// one on the next line.
		Global.Assert( sInst == null, "Singleton fail. Instance already exists: " + sInst);		
		sInst = this;			

		// Both components are looked up on this same GameObject; every later call that goes
		// through animController depends on this lookup.
		__anim = GetComponent<Animator>();
        animController = GetComponent<FlopAnimationController>();
	}
	
	void Start () 
	{		
		// Start runs after Awake, so the controller is already cached when the off state is sent
		// to it.
		SetState( eFlopState.EFS_OFF);		
	}	

	public void Reset() 
	{
        // After this, StartIdle picks EFS_IDLE_M rather than EFS_SINKING_M until atSink is set
        // true again.
        atSink = false;
        animController.Reset();
	}

	public void SetState( eFlopState newState) 
	{  
		SetState(newState, 0);
	}		

    public void SetState( eFlopState newState, int startingIndex)
    {
        // The controller is updated first, so the state field still holds the previous state while
        // UpdateController runs.
        animController.UpdateController(newState, startingIndex);        
        state = newState;        
    }

	void DeliverBingsDough()
    {
        // The false flag sets this delivery apart from DeliverBingsDoughFinal, which sends true.
        GameManager.sInst.Event_DeliverBingsDough(false);
    }

    void DeliverBingsDoughFinal()
    {
        GameManager.sInst.Event_DeliverBingsDough(true);
    }

    void FlopBlinkDouble()
    {
        animController.FlopBlinkTwice();
    }

	void FlopDeliverComment()
	{
		// Bing's current phrase index picks the line set: index 0 gets the hum set, and any other
		// index gets the second list.
		if (BingAnimationManager.sInst.GetPhraseIndex() == 0)
		{
			VoiceData.sInst.PlayFlopVoices( new string[]{ 	
				"Flop/BNG_BakeApp_FlopVo_Hmm_1", 
				"Flop/BNG_BakeApp_FlopVo_Hmm_2",
				"Flop/Generic/Flop_MmmHmm_4" }
			);
		} else {
			VoiceData.sInst.PlayFlopVoices( new string[]{ 
				"fLS6Hup2",
				"fLS6aHup",
				"Flop/Cutting/6ThatsIt",
				"fLSHereYouAre"
			} );
		}
	}

	void FlopLeanComment()
	{
		// One name is drawn from the list by GetRandomFlopString and handed to
		// PlayFlopVoiceFinalPlay as a single line.
		VoiceData.sInst.PlayFlopVoiceFinalPlay( VoiceData.GetRandomFlopString( new string[]{ 
			"Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_1",
			"Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_2",
			"Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_3",
			"Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_5"
		} ) );		
	}

    public void FlopStopAuxAnims()
	{   
        animController.ForceAnim("FlopEmptyExtra");		
	}

	void FlopTakingOutCookies()
	{
		// Unlike FlopDeliverComment, there is no other branch, so any phrase index but 0 plays
		// nothing.
		if (BingAnimationManager.sInst.GetPhraseIndex() == 0)
		{
			VoiceData.sInst.PlayFlopVoices( new string[]{ 	
				"Flop/BNG_BakeApp_FlopVo_Hmm_1", 
				"Flop/BNG_BakeApp_FlopVo_Hmm_2",
				"Flop/Generic/Flop_MmmHmm_4" }
			);
		}
	}

	void FlopOpensOvenDoorPostBake()
	{
		GameManager.sInst.SetOvenSmokeOpenDoor();
	}

    public void FlopDoughPoint()
    {
        animController.FlopDoughPoint();
    }

	void FlopEarlyCommentPostBake()
	{
		// Both conditions must hold: for example, with howBurnt at 0.5 the line plays on about
		// half the calls, and at 0.8 or above it never plays. The line is played on Bing's voice,
		// not Flop's.
		if (GameManager.sInst.howBurnt < 0.8f  && Global.RandomPercentage( 50))
		{
			VoiceData.sInst.PlayBingVoices( new string [] {
				"ls58CanWeSee",		
			} );
		}

	}

	void SetCookiesInFlopsCoolingRack()
	{
		//Final plate to rack event
		GameManager.sInst.Event_SetCookiesInFlopsCoolingRack();
	}

    public void StartIdle()
    {
        StartIdle(false);
    }

    public void StartIdle(bool forceToTable)
    {
        // A forced table idle clears atSink for good, so later plain StartIdle calls also go to
        // the table idle.
        if (forceToTable)
            atSink = false;

        if (atSink)
            SetState(eFlopState.EFS_SINKING_M);
        else
            SetState(eFlopState.EFS_IDLE_M);
    }
    
    public void LookAtPlayer()
    {
        animController.LookAtPlayer();
    }

    public void Wave()
    {
        animController.Wave();
    }

    public void PointDough()
    {
        animController.PointDough();
    }

    public void RefreshIdle()
    {
        animController.RefreshIdle();
    }

    public void ResetTableTime()
    {
        // Zeroes the controller's last table hop timestamp, so any interval the controller
        // measures against it counts from time zero.
        animController.lastTableHopTime   = 0;      
    }

    public void ForceIdleAnim(string animName)
    {
        // The request is ignored, not queued, when the controller is not idle.
        if (animController.IsIdle())
            animController.ForceIdleAnim(animName);
    }

	public void FlopEffort() {
		VoiceData.sInst.PlayFlopVoiceFinalPlay("fLSEffort3");
	}

    public void RequestFlopInterest(BingAnimationManager.eBingAction bingsAction, bool boldReaction = false)
    {
        // While the main menu is not active, only a bold request gets past this check, and it
        // carries on as a non-bold request.
        if (!ToolHUDManager.sInst.IsMainMenuActive())
        {
            //Special case for flop response to bing surfacing after cut out.
            if (boldReaction)
                boldReaction = false;
            else
                return;
        }

        //Don't request responses while the idle chatter is muted
        if (FingerDrag.IsMutingIdle())
            return;

        // Rate limit: for example, with a minimum interval of 2 and the last stored request at
        // 10.0, a call at 11.5 is skipped because 1.5 < 2.
        if (Time.time - animController.requestFlopInterestTime <   animController.minimumRequestInterval)
        {
            Global.DebugLogWarning("Requested flop interest too often. Skipped: " + (Time.time - animController.requestFlopInterestTime));
            return;
        }

        // An instant response returns before requestFlopInterestTime is written, so it does not
        // restart the interval that the rate limit above checks.
        if (TryInstantResponse(bingsAction))
        {
            return;
        }

        Global.DebugLogWarning("RequestingFlopInterest");
        // Stores the pending request and its details on the controller, which answers it later.
        animController.requestFlopInterest = true;
        animController.requestFlopInterestTime = Time.time;
        animController.boldReaction = boldReaction;
        animController.bingsRequestInterestAction = bingsAction;
    }

    bool TryInstantResponse(BingAnimationManager.eBingAction bingsRequestAction)
    {
        //Timing check, between idle lines and repsonse to main anim time
        if (animController.TimeRemainingOnCurrentAnim() < instantResponseMinTime)
            return false;

        //If there is an active Flop voice, now voice response, let the Anim channel do that natural transition.
        if (VoiceData.sInst.IsFlopVoiceActive())
            return false;

        // Each handled action plays its own set of Flop lines, passing its own float as the first
        // argument, and returns true. Some actions share the same list.
        switch (bingsRequestAction)
        {
            case BingAnimationManager.eBingAction.EBA_KNEAD_HARD_THUMP :
                VoiceData.sInst.PlayFlopVoices(1.25f ,new string[] {
                    "fLSOh",
                    "fLSOh_C3",
                    "fLSOh_C4",                  
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_1",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_2",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_3",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_15"                
                                         });
                return true;

            case BingAnimationManager.eBingAction.EBA_KNEAD_KNEADING :
                VoiceData.sInst.PlayFlopVoices(1.5f, new string[] {                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_1",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_2",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_3"                    
                                         });
                return true;

            case BingAnimationManager.eBingAction.EBA_KNEAD_DABBING :
                VoiceData.sInst.PlayFlopVoices(1.5f, new string[] {                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_8",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9"                    
                                         });
                return true;

            case BingAnimationManager.eBingAction.EBA_ROLLING_TRIPLE :
                VoiceData.sInst.PlayFlopVoices(2.25f, new string[] {                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_6",                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_18",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_23",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_22"                    
                                         });
                    return true;

            case BingAnimationManager.eBingAction.EBA_ICING_ICING :
                VoiceData.sInst.PlayFlopVoices(2.50f, new string[] {                                        
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_10",                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_11",                                        
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_12",                      
                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_8",                                        
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9"                    
                                         });
                    return true;

            case BingAnimationManager.eBingAction.EBA_DECORATING_SHAKE:
                VoiceData.sInst.PlayFlopVoices(1.3f, new string[] {                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_6",                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_18",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_23",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_22"                    
                                         });
                    return true;

            case BingAnimationManager.eBingAction.EBA_DECORATING_PIECE:
                VoiceData.sInst.PlayFlopVoices(2.50f, new string[] {                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_6",                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_1",                    
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_2",
                    "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_3"                    
                                         });
                return true;

                default:  
                    // Actions not listed return false, so RequestFlopInterest falls back to
                    // queuing them.
                    Global.DebugLogWarning("Unhandled instant response");          
                    return false;
        }


    }

    //Anymation to be kicked off on each phrase index, should trigger actually on the body layer instead of the walla layer, used to watch
    //for specific events like the open mouth shock phrase and kick off the OH body layer
    public void BodyAnims(string animName)
    {
        // Names are compared exactly and case-sensitively, so a name must match one of these
        // strings character for character; an unmatched name leaves the body layer untouched.
        if (animName == "fLSOh" || animName == "fLSOh_C3" || animName == "fLSOh_C4")
        {            
            animController.ForceAnim("OHbody1");  
        }
        else if (animName == "flSoh2")
        {
            animController.ForceAnim("OHbody2");
        }
        else if (animName == "flSoh3")
        {
            animController.ForceAnim("OHbody3");
        }
        else if (animName == "Flop/Bing_BakeApp_Flop_WALLA_Humming_10")
        {
            animController.ForceAnim("HummingAtCounter");
        }
        else if (animName == "fLSah1")
        {
            animController.ForceAnim("AH1Body");
        }
        else if (animName == "fLSah2")
        {
            animController.ForceAnim("AH2Body");
        }
        else if (animName == "flSTakePic")
        {
            animController.ForceAnim("TakePictureBody");
        }
        else if (animName == "fLSChuckle3")
        {
            animController.ForceAnim("Chuckle3");
        }
        else if (animName == "fLSChuckle4")
        {
            animController.ForceAnim("Chuckle4");
        }
        else if (animName == "fLSChuckle6")
        {
            animController.ForceAnim("Chuckle6");
        }
        else if (animName == "fLSOooh6")
        {
            animController.ForceAnim("Oooh6Body");
        }
    }

    void OnGUI()
    {
        // Nothing past this line runs unless DebugMenu.MenuSetup(3) returns true.
        if (!DebugMenu.MenuSetup(3))
            return;

		Global.OnGUIScale();

		Global.OnGUIScaleEnd();
    }

    public string GetAnimReport()
    {
        return animController.AnimatorReport();
    }
}
