using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ConversationManager : MonoBehaviour 
{
	/// <summary>
	/// Seconds a tool has been held before help lines get a chance.
	/// </summary>
	private float IDLE_TOOL_TIME = 30f;
	public static float IDLE_MUTE_TIME
	{
		// Both branches give 30, so the tool makes no difference. The setter ignores any value.
		get { return GameManager.sInst.bingFingerAction == GameManager.eFingerTool.EFA_SPRINKLES ? 30 : 30; }
		set{ /* nothing to set */ }
	}

	//Values from the editor (in seconds)
	public float minIdleTime; //min time for idle conversations (needs player to stay idle)
	public float maxIdleTime; //max time for idle conversations (needs player to stay idle)


	public enum eConvStyleUp
	{
		ECSU_BING_COMMENT,
		ECSU_BING_TO_YOU,
		ECSU_FLOP_COMMENT,
		ECSU_FLOP_ADVICE_PLAYER,
		ECSU_FLOP_ADVICE_IDLE,

		ECSU_MAX,
	}
	public eConvStyleUp convStyleUp;
	/// <summary>
	/// ECSU_MAX means no up style has played yet, so any rolled style is accepted.
	/// </summary>
	private eConvStyleUp currCUState = eConvStyleUp.ECSU_MAX;

	//non-serializable data
	bool convActive; //is there a conversation in progress?
	float stateTime; //time during this state
	float stateProgress; //progress of the idle timer
	float idleDuration; //random duration until our next conversation (after we start counting idle)
	/// <summary>
	/// True after a down (level) conversation and false after an up one. The icing, sprinkles and
	/// pieces branches read it.
	/// </summary>
	bool lastConversationDown; //decides which conversativelon to play if we've played any
	float initDelay; //conversation delay

	bool fillerPlayed; //did we play the filler?


	//members
	public static ConversationManager sInst;

	void Awake()
	{
		//singleton
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		// Other managers reach this through sInst, so only one instance may exist.
		sInst = this;

		//don't start until we say so
		enabled = false;
	}
	// Use this for initialization
	void Start () 
	{
	}


	public void EnableConversations(bool enable, bool stopAudio = true)
	{
		// Three overloads: the default is to stop voices and use no extra delay.
		EnableConversations(enable, stopAudio, 0f);
	}
	public void EnableConversations(bool enable, float initialDelay)
	{
		EnableConversations(enable, true, initialDelay);
	}
	public void EnableConversations(bool enable, bool stopAudio, float initialDelay)
	{
		//can be called multiple times (once when enabling main menu, once when starting a level)
		bool turningOff = enabled && !enable; //did we just turn off?
		// Update runs only while enabled, and Awake keeps it off until this is called.
		enabled = enable; //update enable state

		initDelay = initialDelay;
		// Setting this to true even when disabling means that on the next enable the manager waits
		// for queued voices before it starts idle counting.
		convActive = true; //start/end conversation

		//stop playing (and play end conversation)
		if (turningOff && stopAudio)
			VoiceData.sInst.StopAllVoices(false);
	}

	/// <summary>
	/// Clears the timers and the last up style, so the next up roll has no repeat to avoid.
	/// idleDuration and fillerPlayed are set again when the waiting voices finish in Update.
	/// </summary>
	public void Reset()
	{
		convActive = true;
		stateTime = 0f;
		stateProgress = 0f;

		//for reset default value
		currCUState = eConvStyleUp.ECSU_MAX;
	}
	
	// Update is called once per frame
	void Update () 
	{
		//state timer
		stateTime += Time.deltaTime;
		// Idle progress runs at full speed while the main menu is active and at half speed in a
		// level. With minIdleTime 10, a level conversation then needs about 20 real seconds of
		// idling, while stateTime counts plain seconds.
		stateProgress += Time.deltaTime * (ToolHUDManager.sInst.IsMainMenuActive() ? 1f : 0.5f);
		

		// While false the idle timer runs; while true the manager waits for every voice to finish
		// and then starts a new idle wait. convActive is set to true on enable, on Reset and when
		// a conversation starts, so each of these first waits out any audio still playing.
		if (convActive == false) //CONV ON IDLE COUNTER
		{
			//start idle countdown only if we've pressed recently
			if (Time.time - FingerDrag.lastPressTime < ConversationManager.IDLE_MUTE_TIME)
			{
				//started conv, check progress
				if (stateProgress >= idleDuration)
				{
					//time to play a conversation! (as long as we're not in the middle of a bing moment)
					if (GameManager.sInst.IsBingMoment() == false && AnimBlocker() == false && VoiceData.sInst.AnyVoicesActiveOrQueued() == false)
					{
						// Up styles play only on the main menu and down styles only in a level.
						if (ToolHUDManager.sInst.IsMainMenuActive())
							StartConversationUp();
						else
							StartConversationDown();

					}
				}
				else if (!fillerPlayed && stateProgress > 7 && VoiceData.sInst.AnyVoicesActive() == false) //fire a filler after a few seconds
				{	
					//filler sound! small chance to avoid overkill (30%)
					if (Global.RandomPercentage(30) && AnimBlocker() == false)
					{
						// 25% Flop humming and 75% Bing sounds. Combined with the 30% roll above,
						// that is about 7.5% Flop and 22.5% Bing per idle period.
						if (Global.RandomPercentage(25))
						{
							//flop
							VoiceData.sInst.PlayFlopVoices("Flop/Flop_Humming_6", "Flop/Flop_Humming_18");
						}
						else
						{
							//bing
							VoiceData.sInst.PlayBingVoices("bBing_Mmm_16",
															"bBing_Mmm_20",
															"bBing_Mmm_24",
															"bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_301",
															"bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_302",
															"bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_1067");
						}
					}
					// Set even when the 30% roll fails, so each idle period tries for a filler
					// only once, after 7 progress seconds.
					fillerPlayed = true;
				}
			}
		}
		else //CONV ON CONVERSATION COUNTER
		{
			//no conversation going on, wait for voices to end
			if (VoiceData.sInst.AnyVoicesActiveOrQueued() == false)
			{
				//done
				convActive = false;
				
				//randomize idle duration
				idleDuration = UnityEngine.Random.Range(initDelay + minIdleTime, initDelay + maxIdleTime);
				
				//reset filler sound (after each conversation - fire a new filler)
				fillerPlayed = false;
				
				//restart timer
				stateTime = 0f;
				stateProgress = 0f;

				//reset initial delay if there was one
				initDelay = 0f;
			}
		}
	}

	public void AddIdleTime(float additionalTime)
	{
		idleDuration += additionalTime;
	}

	bool AnimBlocker()
	{
		return BingAnimationManager.sInst.IsAnimBlockerActive();
	}

	/// <summary>
	/// Chooses a level conversation. Tool help is tried first, then the memory moment, then idle
	/// advice, then the chatter for the current state. Only the first branch whose test passes
	/// runs, and each can still play nothing.
	/// </summary>
	void StartConversationDown()
	{
		//start
		convActive = true;

		//tool held for a while - 20% to play the tool help
		if (Time.time - ToolManager.sInst.timeToolPicked > IDLE_TOOL_TIME && Global.RandomPercentage(20))
		{
			HelpPhraseDown();
		}
		//memory moment
		else if (Global.RandomPercentage(30))
		{
			//lock
			if (VoiceData.sInst.IsVoiceLocked("ls8LookWeDidFlop") == false)
			{
				// Values 3 and 4 of the five fall to default, so the memory moment plays in only 3
				// of 5 rolls.
				switch (UnityEngine.Random.Range(0, 5))
				{
				case 0:
					if (Global.RandomPercentage(70))
					{
						VoiceData.sInst.AddConversation("Bing", "ls8LookWeDidFlop", "Flop", "fLSAhISee");
						FlopAnimationManager.sInst.FlopDoughPoint();
					}
					else
					{
						VoiceData.sInst.AddConversation("Bing", "ls8LookWeDidFlop", "Flop", "Flop/Generic/Flop_MmmHmm_4");
					}
					break;

				case 1:
					if (Global.RandomPercentage(50))
					{
						VoiceData.sInst.AddConversation("Bing", "ls8LookWeDidFlop", "Flop", "fLSLovely");
					}
					else
					{
						VoiceData.sInst.AddConversation("Bing", "ls8LookWeDidFlop", "Flop", "fLSLovely");
						FlopAnimationManager.sInst.FlopDoughPoint();
					}
					break;

				case 2:
					VoiceData.sInst.AddConversation("Bing", "ls8LookWeDidFlop", "Flop", "fLSAhhGood");
					break;
				default:
					break;
				}
			}
		}

		//idle advice - only if the player has been idle for most of IDLE_MUTE_TIME (conversations stop after all of it)
		else if (FingerDrag.IsMutingNearlyIdle())
		{
			// When the other 50% fails, nothing plays this round, but convActive is already true,
			// so the wait restarts once voices are quiet.
			if (Global.RandomPercentage(50))
			{
				FlopAdviceIdle();
			}
		}
		//commence the regular conversation flow:
		else
		{
			switch (BingAnimationManager.sInst.state)
			{

			case BingAnimationManager.eBingState.EBS_KNEADING_M:

				if (Global.RandomPercentage(60))
				{
					bool hmmmFlop = false, hmmmFlopAndHaha = false;				//similar convos to the ones flop makes
					// IsEndingIdle may set both flags by ref. The flags are read only when it
					// returns false.
					if (BingAnimationManager.sInst.IsEndingIdle(ref hmmmFlop, ref hmmmFlopAndHaha))	//the player just did the kneading (or similar convo) thing and now bing is chirping in
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls34BopBop", "Bing/BNG_BakeApp_BingVo_Humming", "ls35HmmHmm",
						                                                                "ls28Haha", "ls33PatACake", "bBing_Chuckle22", "bBing_Chuckle32"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
					else if (hmmmFlop)
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls28Haha", "bBing_HeeHee_2", "bBing_Chuckle22", "bBing_Chuckle32"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
					else if (hmmmFlopAndHaha)
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls34BopBop", "Bing/BNG_BakeApp_BingVo_Humming", "ls35HmmHmm",
						                                                                "ls28Haha", "ls33PatACake", "bBing_Chuckle22", "bBing_Chuckle32"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
					else
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls28Haha", "bBing_HeeHee_2", "bBing_Chuckle22", "bBing_Chuckle32"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
				}
				else if (GameManager.sInst.IsDoughLeft() && Global.RandomPercentage(20))
				{
					VoiceData.sInst.PlayFlopVoices("Flop/Dough/7TheresMoreDoughInTheBowlIfYouNeedIt", "Flop/Dough/8.IfYouNeedMoreDoughCheckTheBowl");
				}
				else if (!VoiceData.sInst.AnyVoicesActiveOrQueued())
				{
					VoiceData.sInst.PlayFlopVoices("Flop/Dough/4DoughIsSquidgy", "Flop/Dough/5.TryUsingYourFingerstoStretch","fLSOh");
				}
				
				break;

			case BingAnimationManager.eBingState.EBS_ROLLING_M: //BRRR BRRR

				if (Global.RandomPercentage(50))
				{
					bool hmmmFlop = false, hmmmFlopAndBrrr = false;
					if (BingAnimationManager.sInst.IsEndingIdle(ref hmmmFlop, ref hmmmFlopAndBrrr))	//the player just did the kneading (or similar convo) thing and now bing is chirping in
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
					else if (hmmmFlop)
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("bBing_HeeHee_2", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
					else if (hmmmFlopAndBrrr)
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32", 
						                                                                      "Bing/BNG_BakeApp_BingVo_Effortwith Giggles",
						                                                                      "Bing/BNG_BakeApp_BingVo_Effortwith Giggles"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
					else
					{
						VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls37ComeOnRoller", "ls38RollRoll", "ls38RollRoll", "Bing/Bing_Brrmm_11",
						                                                                "bBing_HeeHee_2", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32",
						                                                                "Bing/BNG_BakeApp_BingVo_Effortwith Giggles",
						                                                                "Bing/BNG_BakeApp_BingVo_Effortwith Giggles"),
						                      "Flop", VoiceData.GetRandomFlopString("Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13",
						                                                            "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14"));
					}
				}
				else if( GameManager.sInst.IsDoughLeft() && Global.RandomPercentage(40) )
				{
					VoiceData.sInst.PlayFlopVoices("Flop/Dough/7TheresMoreDoughInTheBowlIfYouNeedIt", "Flop/Dough/8.IfYouNeedMoreDoughCheckTheBowl");
				}
				
				break;

			case BingAnimationManager.eBingState.EBS_CUTTING_M:

				VoiceData.sInst.PlayBingVoices("ls48PatPat", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "ls38RollRoll", "ls38RollRoll", "Bing/Bing_Brrmm_11", "Bing/Bing_Brrmm_12");
				
				break;


			case BingAnimationManager.eBingState.EBS_COOKIE_CUTTER_M:
				
				break;

				
			case BingAnimationManager.eBingState.EBS_ICING_M:
				//bing attempt

				if (lastConversationDown && Global.RandomPercentage(60))
				{
					VoiceData.sInst.PlayFlopVoices("fLSLookAround", "fLSLots", "fLSLovely2", "fLSOh", "Flop/Decorating/9.WhatFunnyShapesCanYouMake", 
					                               "Flop/Decorating/10.HowAboutDrawingAFace", "Flop/Decorating/11.WhatAnimalsCanYouDraw", "Flop/Decorating/12.WhatThingsCanYouDraw");
				}
				else if (!lastConversationDown && Global.RandomPercentage(20))
				{
					// Cuts any current voice before Bing's icing line.
					VoiceData.sInst.StopAllVoices(false);

					if (Global.RandomPercentage(30))
					{
						VoiceData.sInst.PlayBingVoices("ls80IcingTube");
					}
					else
					{
						VoiceData.sInst.PlayBingVoices("ls80IcingTube");
					}
				}
				else
				{
					bool icingFlop = false, icingAndHaha = false;				//similar convos to the ones flop makes
					if (BingAnimationManager.sInst.IsEndingIdle(ref icingFlop, ref icingAndHaha))	//the player just did the kneading (or similar convo) thing and now bing is chirping in
					{
						VoiceData.sInst.PlayBingVoices("ls66Squeeze", "ls81RGBY", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming",
						                               "ls28Haha", "ls13OhThatsGood", "Bing/82_What funny shapes can we make");
					}
					else if (icingFlop)
					{
						VoiceData.sInst.PlayBingVoices("ls81RGBY", "ls28Haha", "ls13OhThatsGood", "Bing/82_What funny shapes can we make");
					}
					else if (icingAndHaha)
					{
						VoiceData.sInst.PlayBingVoices("ls81RGBY", "ls28Haha", "Bing/82_What funny shapes can we make");
					}
					else
					{
						VoiceData.sInst.PlayBingVoices("ls66Squeeze", "ls66Squeeze", "ls81RGBY", "ls28Haha", "Bing/82_What funny shapes can we make");
					}
				}
				break;
				

			case BingAnimationManager.eBingState.EBS_SPRINKLES_M:

				if (lastConversationDown && Global.RandomPercentage(10))
				{
					if (BingAnimationManager.sInst.BingUsedIcing())
					{
						VoiceData.sInst.PlayFlopVoices("fLSMoreIcing", "fLSLovely2");
					}
					else
					{
						VoiceData.sInst.PlayFlopVoices("fLSLovely2");
					}
				}
				else if (Global.RandomPercentage(90))
				{
					bool sprinklesFlop = false, sprinklesAndHaha = false;
					if (BingAnimationManager.sInst.IsEndingIdle(ref sprinklesFlop, ref sprinklesAndHaha))	//the player just did the kneading (or similar convo) thing and now bing is chirping in
					{
						VoiceData.sInst.PlayBingVoices("ls76SprinkleySprinkles", "ls77PrettySilver", "ls35HmmHmm", "ls28Haha", "ls13OhThatsGood",
						                  "bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
					}
					else if (sprinklesFlop)
					{
						VoiceData.sInst.PlayBingVoices("ls28Haha", "ls13OhThatsGood",
						                  "bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
					}
					else if (sprinklesAndHaha)
					{
						VoiceData.sInst.PlayBingVoices("ls28Haha", "bBing_HeeHee_2",
						                  "bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");

					}
					else
					{
						VoiceData.sInst.PlayBingVoices("ls76SprinkleySprinkles", "ls77PrettySilver", "ls64SprinkleSprinkle", "ls65ShakyShake", "ls28Haha",
						                  "bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
					}
				}
				else
				{
					VoiceData.sInst.PlayFlopVoices("fLSAddIcing", "fLSMoreIcing");
				}
				break;
				
			case BingAnimationManager.eBingState.EBS_PIECES_M:

				if (lastConversationDown && Global.RandomPercentage(10))
				{
					if (BingAnimationManager.sInst.BingUsedIcing())
					{
						VoiceData.sInst.PlayFlopVoices("fLSMoreIcing", "fLSLovely2");
					}
					else
					{
						VoiceData.sInst.PlayFlopVoices("fLSLovely2");
					}
				}
				else if (Global.RandomPercentage(50))
				{
					bool piecesFlop = false, piecesAndHaha = false;
					if (BingAnimationManager.sInst.IsEndingIdle(ref piecesFlop, ref piecesAndHaha))	//the player just did the kneading (or similar convo) thing and now bing is chirping in
					{
						VoiceData.sInst.PlayBingVoices("ls34BopBop", "ls35HmmHmm", "ls28Haha", "ls13OhThatsGood", "Bing/BNG_BakeApp_BingVo_Humming",
						                  "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
					}
					else if (piecesFlop)
					{
						VoiceData.sInst.PlayBingVoices("ls28Haha", "ls13OhThatsGood", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
					}
					else
					{
						VoiceData.sInst.PlayBingVoices("ls28Haha", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32");
					}
				}
				else
				{
					VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("Bing/12_BingBakeApp_BingPU_Awh Carrots", "lsChocDrops", 
					                                                              "bLSStrawberry"),
					                      "Flop", VoiceData.GetRandomFlopString("Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_3",
					                                                            "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_6"));
				}
				break;

			// Any state without a case logs a warning and plays nothing. lastConversationDown is
			// still set to true below.
			default:
				Global.DebugLogWarning("No DOWN conversation for state: " + BingAnimationManager.sInst.state);
				break;
			}
		}

		//remember played conversation type
		lastConversationDown = true;
	}

	//new conversation style, AKA helpful convo
	void HelpPhraseDown()
	{
		//tool specific help
		switch (GameManager.sInst.fingerAction)
		{
		case GameManager.eFingerTool.EFA_FINGERS:

			if (GameManager.sInst.IsDoughLeft())
			{
				// Lines listed more than once are drawn more often. Three copies out of five make
				// the stretch hint 60% likely when dough is left.
				VoiceData.sInst.PlayFlopVoices("Flop/Dough/7TheresMoreDoughInTheBowlIfYouNeedIt", "Flop/Dough/8.IfYouNeedMoreDoughCheckTheBowl", 
				                               "Flop/Dough/5.TryUsingYourFingerstoStretch", //3x capacity for more common help since this one is the most general, no tool attached
				                               "Flop/Dough/5.TryUsingYourFingerstoStretch",
				                               "Flop/Dough/5.TryUsingYourFingerstoStretch");
			}
			else
			{
				VoiceData.sInst.PlayFlopVoices("Flop/Dough/5.TryUsingYourFingerstoStretch", //3x capacity for more common help since this one is the most general, no tool attached
				                               "Flop/Dough/5.TryUsingYourFingerstoStretch",
				                               "Flop/Dough/5.TryUsingYourFingerstoStretch");
			}

			break;

		case GameManager.eFingerTool.EFA_ROLLING_PIN:

			VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "fLSLots", "flsSeeWhatUCanDo", //2x capacity for fLSHaveAGo, could be a bit more repetitive
			                               "fLSHaveAGo", "flsSeeWhatUCanDo");

			break;

		case GameManager.eFingerTool.EFA_COOKIE_CUTTER:

			VoiceData.sInst.PlayFlopVoices("fLSLots", "fLSHeretry", "flsSeeWhatUCanDo");

			break;

		case GameManager.eFingerTool.EFA_SPRINKLES:

			if (Global.RandomPercentage(50) )
			{

				if (Shaker.sInst.OutOfSprinkles())
				{
					//sytle down with no human action to follow
					VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls76SprinkleySprinkles", "ls77PrettySilver", 
					                                                              "ls64SprinkleSprinkle", "ls65ShakyShake"),
					                      "Flop", VoiceData.GetRandomFlopString("Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_3",
					                                                            "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_6"),
					                      VoiceData.GetRandomFlopString("fLSHaveAGo", "fSmile", "fSmile", "fSmile"));
				}
				else
				{
					//long addition followed by human action
					VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls76SprinkleySprinkles", "ls77PrettySilver",
					                                                              "ls64SprinkleSprinkle", "ls65ShakyShake"), //style down regular shale
					                      "ls10YouDoItToo", //the only down one
					                      "Flop", VoiceData.GetRandomFlopString("Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_3",
					                                                            "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_6"), //style down regular
					                      VoiceData.GetRandomFlopString("fLSHaveAGo", "fSmile", "fSmile", "fSmile"));
				}

			}
			else
			{
				VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "fLSLots", "flsSeeWhatUCanDo", "flsSeeWhatUCanDo"); //2x capacity of "flsSeeWhatUCanDo" since it's a common help phrase
			}

			break;

		case GameManager.eFingerTool.EFA_HEALTHY:
		case GameManager.eFingerTool.EFA_SWEETS:

			if (Global.RandomPercentage(50) )
			{
					
				// When nothing can be shaken, this half of the roll stays silent.
				if (Shaker.sInst.CanShakeAnything()) //won't show if we can't shake anything
				{
					//sytle down with no human action to follow 
					//(there's only one tool style down for the healthy ones which means 50% chance Bing to follow up and 50% NOT following up)
					VoiceData.sInst.AddConversation("Bing", "ls10YouDoItToo");
				}

			}
			else //50-50
			{
				VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "fLSLots", "flsSeeWhatUCanDo", "Flop/Decorating/9.WhatFunnyShapesCanYouMake");
			}
			break;

		case GameManager.eFingerTool.EFA_ICING:

			//There are no style downs for icing!!! use style up iolus with help dialogues?
			if (Global.RandomPercentage(25))
				VoiceData.sInst.PlayBingVoices("ls14ILikeThat");
			else
				VoiceData.sInst.PlayFlopVoices("fLSLookAround", "fLSLots", "Flop/Decorating/9.WhatFunnyShapesCanYouMake", 
				                               "Flop/Decorating/10.HowAboutDrawingAFace",
				                               "Flop/Decorating/11.WhatAnimalsCanYouDraw", "Flop/Decorating/12.WhatThingsCanYouDraw");
			break;
		}
		
	}
	
	/// <summary>
	/// Chooses a main menu conversation. The roll gives 20% Bing comment, 30% Bing to you, 20% Flop
	/// advice and 30% Flop comment. After that come the repeat rule and then the idle override.
	/// </summary>
	void StartConversationUp()
	{
		//start
		convActive = true;
		
		//get random style
		eConvStyleUp randomStyle;
		int rnd = UnityEngine.Random.Range(0, 100);
		if (rnd < 20)
			randomStyle = eConvStyleUp.ECSU_BING_COMMENT;
		else if (rnd < 50)
			randomStyle = eConvStyleUp.ECSU_BING_TO_YOU;
		else if (rnd < 70)
			randomStyle = eConvStyleUp.ECSU_FLOP_ADVICE_PLAYER;
		else
			randomStyle = eConvStyleUp.ECSU_FLOP_COMMENT;
		
		//don't start the same kind of conversation we've just had
		if (randomStyle == currCUState)
			randomStyle = (eConvStyleUp)(((int)randomStyle + 1) % (int)eConvStyleUp.ECSU_MAX);

		//help
		if (FingerDrag.IsMutingNearlyIdle() && Global.RandomPercentage(70))
		{
			randomStyle = eConvStyleUp.ECSU_FLOP_ADVICE_IDLE;
		}
		
		Global.DebugLog("Conversation UP: " + randomStyle);

		
		//call corresponding idle method
		switch (randomStyle)
		{
		case eConvStyleUp.ECSU_BING_COMMENT: BingCommentUp(); break;
		case eConvStyleUp.ECSU_BING_TO_YOU: BingToYouUp(); break;
		case eConvStyleUp.ECSU_FLOP_ADVICE_PLAYER: FlopAdvicePlayerUp(); break;
		case eConvStyleUp.ECSU_FLOP_ADVICE_IDLE: FlopAdviceIdle(); break;
		case eConvStyleUp.ECSU_FLOP_COMMENT: FlopCommentUp(); break;
		}
		
		//remember played convo type
		currCUState = randomStyle;
		lastConversationDown = false;
	}

	void BingCommentUp()
	{
		switch (BingAnimationManager.sInst.state)
		{
			
		case BingAnimationManager.eBingState.EBS_KNEADING_M:
			
			VoiceData.sInst.PlayBingVoices("ls29FeelsFunny", "ls30AllGooey", "ls30AllSquidgy", "ls32LookDo", "ls28Haha");
			
			break;

		case BingAnimationManager.eBingState.EBS_ROLLING_M:

			VoiceData.sInst.PlayBingVoices("ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming");
				
			break;
			
		case BingAnimationManager.eBingState.EBS_CUTTING_M:
			
			VoiceData.sInst.PlayBingVoices("ls38RollRoll", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming");
			
			break;

		case BingAnimationManager.eBingState.EBS_COOKIE_CUTTER_M:
			
			VoiceData.sInst.PlayBingVoices("ls24MakeShapes", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming");
			
			break;
			
			
		case BingAnimationManager.eBingState.EBS_ICING_M:
			
			VoiceData.sInst.PlayBingVoices("ls66Squeeze", "ls81RGBY", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "ls28Haha");
			
			break;
			
			
		case BingAnimationManager.eBingState.EBS_SPRINKLES_M:
			
			VoiceData.sInst.PlayBingVoices("ls76SprinkleySprinkles", "ls64SprinkleSprinkle", "ls65ShakyShake", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "ls28Haha");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_PIECES_M:
			
			VoiceData.sInst.PlayBingVoices("ls34BopBop", "ls35HmmHmm", "ls28Haha", "Bing/BNG_BakeApp_BingVo_Humming");
			
			break;

		default:
			Global.DebugLogWarning("BING COMMENT: No UP conversation for state: " + BingAnimationManager.sInst.state);
			break;
		}
	}

	//"hey, look at me!"
	void BingToYouUp()
	{
		switch (BingAnimationManager.sInst.state)
		{
			
		case BingAnimationManager.eBingState.EBS_KNEADING_M:
			
			VoiceData.sInst.PlayBingVoices("ls30AllGooey", "ls30AllSquidgy", "ls32LookDo", "ls28Haha", "ls15LookLook");
			
			break;
			
		// No lines for rolling or the cookie cutter, so this style is silent in those states.
		case BingAnimationManager.eBingState.EBS_ROLLING_M:
			
			break;
			
		case BingAnimationManager.eBingState.EBS_CUTTING_M:
			
			VoiceData.sInst.PlayBingVoices("ls38RollRoll", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_COOKIE_CUTTER_M:
			
			break;
			
			
		case BingAnimationManager.eBingState.EBS_ICING_M:
			
			VoiceData.sInst.PlayBingVoices("ls66Squeeze", "ls81RGBY", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "ls28Haha");
			
			break;
			
			
		case BingAnimationManager.eBingState.EBS_SPRINKLES_M:

			//shapes shale sound - don't play it if we're out of shapes - that dialog with Flop will be more appropriate
			if (Global.RandomPercentage(25))
			{
				// When out of sprinkles, Bing leaves off "ls10YouDoItToo".
				if (Shaker.sInst.OutOfSprinkles())
				{
					VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls76SprinkleySprinkles", "ls64SprinkleSprinkle", "ls65ShakyShake"));
				}
				else
				{
					VoiceData.sInst.AddConversation("Bing", VoiceData.GetRandomBingString("ls76SprinkleySprinkles", "ls64SprinkleSprinkle", "ls65ShakyShake"), "ls10YouDoItToo");
				}
			}
			else
			{
				VoiceData.sInst.PlayBingVoices("ls76SprinkleySprinkles", "ls64SprinkleSprinkle", "ls65ShakyShake", "ls35HmmHmm", "ls28Haha", "Bing/BNG_BakeApp_BingVo_Humming");
			}
			
			break;
			
		case BingAnimationManager.eBingState.EBS_PIECES_M:
			
			VoiceData.sInst.PlayBingVoices("ls14ILikeThat", "ls13OhThatsGood", "ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming");
			
			break;
			
		default:
			Global.DebugLogWarning("BING COMMENT: No UP conversation for state: " + BingAnimationManager.sInst.state);
			break;

		}
	}

	void FlopAdvicePlayerUp()
	{
		switch (BingAnimationManager.sInst.state)
		{
			
		case BingAnimationManager.eBingState.EBS_KNEADING_M:
			
			VoiceData.sInst.PlayFlopVoices("fLSLookAround", "fLSlookTools", "fLSLots", "fLSHeretry", "fLSTapPlay", "flsSeeWhatUCanDo",//double capacity to be a bit more common
			                               "fLSLookAround", "fLSLots", "fLSHeretry", "fLSTapPlay", "flsSeeWhatUCanDo");

			break;
			
		case BingAnimationManager.eBingState.EBS_ROLLING_M:

			VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "flsSeeWhatUCanDo");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_CUTTING_M:

			//no dedicated style up lines for the cutter, play she-patting-bing-talks
			VoiceData.sInst.PlayFlopVoices("fLSLookAround", "fLSLots");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_COOKIE_CUTTER_M:
			
			//no advice for this state, use conversativelon for flop passing the tool to bing using EBS_COOKIE_CUTTER_F
			
			break;
			
			
		case BingAnimationManager.eBingState.EBS_ICING_M:

			//PLAYER HAS SOLD IT AND ICING LINE:
			if (BingAnimationManager.sInst.BingUsedIcing())
			{
				VoiceData.sInst.PlayFlopVoices("fLSMoreIcing", "fLSLots", "flsSeeWhatUCanDo");
			}
			else
			{
				VoiceData.sInst.PlayFlopVoices("fLSLots", "flsSeeWhatUCanDo");
			}
			break;
			
		case BingAnimationManager.eBingState.EBS_SPRINKLES_M:
			
			VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "fLSLots", "flsSeeWhatUCanDo");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_PIECES_M:
			
			//PLAYER HAS SOLD IT AND ICING LINE:
			if (BingAnimationManager.sInst.BingUsedIcing())
			{
				VoiceData.sInst.PlayFlopVoices("fLSMoreIcing", "fLSLookAround", "flsSeeWhatUCanDo");
			}
			else
			{
				VoiceData.sInst.PlayFlopVoices("fLSLookAround", "flsSeeWhatUCanDo");
			}
			break;
			
			
		default:
			Global.DebugLogWarning("FLOP ADVICE: No UP conversation for state: " + BingAnimationManager.sInst.state);
			break;
			
		}
	}

	void FlopAdviceIdle()
	{
		switch (BingAnimationManager.sInst.state)
		{
			
		case BingAnimationManager.eBingState.EBS_KNEADING_M:
			
			VoiceData.sInst.PlayFlopVoices("fLSLookAround", "fLSLots", "fLSHeretry", "fLSTapPlay", "flsSeeWhatUCanDo",//double capacity to be a bit more common
			                               "fLSLookAround", "fLSLots", "fLSHeretry", "fLSTapPlay", "flsSeeWhatUCanDo");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_ROLLING_M:
			
			VoiceData.sInst.PlayFlopVoices("fLSLookAround", "fLSHaveAGo", "flsSeeWhatUCanDo");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_CUTTING_M:

			//around 8 seconds conversation, now 10 seconds, need to triple the lines
			VoiceData.sInst.PlayFlopVoices("fLSlookTools", "fLSLookAround", "fLSLots",
			                               "fLSLookAround", "fLSLots", 
			                               "fLSLookAround", "fLSLots");
			
			break;

		case BingAnimationManager.eBingState.EBS_COOKIE_CUTTER_M:

			break;
			
			
		case BingAnimationManager.eBingState.EBS_ICING_M:
			
			//PLAYER HAS SOLD IT AND ICING LINE:
			if (BingAnimationManager.sInst.BingUsedIcing())
			{
				VoiceData.sInst.PlayFlopVoices("fLSMoreIcing", "fLSLots", "flsSeeWhatUCanDo");
			}
			else
			{
				VoiceData.sInst.PlayFlopVoices("fLSLots", "flsSeeWhatUCanDo");
			}
			break;
			
		case BingAnimationManager.eBingState.EBS_SPRINKLES_M:
			
			VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "fLSLots", "flsSeeWhatUCanDo");
			
			break;
			
		case BingAnimationManager.eBingState.EBS_PIECES_M:
			
			//PLAYER HAS SOLD IT AND ICING LINE:
			if (BingAnimationManager.sInst.BingUsedIcing())
			{
				VoiceData.sInst.PlayFlopVoices("fLSMoreIcing", "fLSLots", "flsSeeWhatUCanDo");
			}
			else
			{
				VoiceData.sInst.PlayFlopVoices("fLSLots", "flsSeeWhatUCanDo");
			}
			break;
			
			
		default:
			Global.DebugLogWarning("FLOP ADVICE IDLE: No UP conversation for state: " + BingAnimationManager.sInst.state);
			break;
		}
	}

	/// <summary>
	/// Plays 35% of the time with Flop pointing at the dough, and 65% × 25% ≈ 16% of the time as
	/// voice only. About 49% of calls play nothing.
	/// </summary>
	public void FlopPositiveComment()
	{
		//!!! give a little randomness
		if (Global.RandomPercentage(35))
		{
			FlopAnimationManager.sInst.FlopDoughPoint();
			VoiceData.sInst.PlayFlopVoices("fLSLovely2", "Flop/Generic/Flop_MmmHmm_4");
		}
		else if (Global.RandomPercentage(25))
		{
			VoiceData.sInst.PlayFlopVoices("fLSLovely2", "Flop/Generic/Flop_MmmHmm_4");
		}
	}

	public void PlayerPlacedADecoration()
	{
		//only 10% of the time and only if there's no voices currently playing or in the queue
		if (Global.RandomPercentage(10) && !VoiceData.sInst.AnyVoicesActiveOrQueued())
		{
			// The first argument is a random value between 0 and 1 passed to PlayFlopVoices. The
			// lines follow it.
			VoiceData.sInst.PlayFlopVoices(UnityEngine.Random.Range(0f, 1f),
			                               "Flop/BNG_BakeApp_FlopVo_Oh Yes_2", "fLSAhhGood", "Flop/BNG_BakeApp_FlopVo_Aaawh_1",
			                               "Flop/BNG_BakeApp_FlopVo_Ooooh_1");
		}
	}

	public void FlopCommentUp()
	{		
		switch (BingAnimationManager.sInst.state)
		{
		case BingAnimationManager.eBingState.EBS_ROLLING_M:
			
			VoiceData.sInst.PlayFlopVoices("fLSHaveAGo", "fLSlookTools"); //FLOP: Have a go at rolling the doughf.
			
			break;
			
		case BingAnimationManager.eBingState.EBS_KNEADING_M:
			
			VoiceData.sInst.PlayFlopVoices("Flop/Generic/Flop_MmmHmm_4", "Flop/Generic/Flop_MmmHmm_4", "fLSLovely2");
			// The point animation is set together with the kneading comment. The other states
			// reach FlopPositiveComment, which adds the point animation only at random.
			FlopAnimationManager.sInst.SetState(FlopAnimationManager.eFlopState.EFS_BING_MOMENT_POINT_DOUGH);
			
			break;
			
		// The cutting and icing cases fall through to the same positive comment as sprinkles and
		// pieces. Cookie cutter has no case and says nothing.
		case BingAnimationManager.eBingState.EBS_CUTTING_M:
		case BingAnimationManager.eBingState.EBS_ICING_M:
			

		case BingAnimationManager.eBingState.EBS_SPRINKLES_M:
			
		case BingAnimationManager.eBingState.EBS_PIECES_M:
			
			FlopPositiveComment();

			break;
		}
	}

	/// <summary>
	/// Returns true only when the push line was actually played, so the caller can tell whether
	/// Flop spoke.
	/// </summary>
	public bool PlayerPushedSomeDough()
	{
		if (!enabled)
			return false;

		if (Global.RandomPercentage(60))
		{
			VoiceData.sInst.PlayFlopVoices("fLSPush2");
			return true;
		}

		return false;
	}

	public void PlayerRolledSomeDough()
	{
		//only if enabled
		if (enabled == false)
			return;
		
		//only in the right game level
		if (GameManager.sInst.state != GameManager.eGameState.EGS_DOUGH)
			return;
		
		//90% to have this phrase
		if (Global.RandomPercentage(90))
		{
			VoiceData.sInst.PlayFlopVoices("fLSTheMoreYouRoll", "fLSFlat");
		}
	}
	
	//"I think I need a rolling pin"
	public void PlayNeedPhrase(GameManager.eFingerTool neededTool)
	{
		string startPhrase = string.Empty;
		string toolPhrase = string.Empty;

		switch (UnityEngine.Random.Range(0,3))
		{
		    case 0:
				startPhrase = "ls84ThinkINeed";
				break;
            case 1:
				startPhrase = "ls85NowNeed";
				break;
			default:
				startPhrase = "ls86NowWant";
				break;
		 }

		// Only icing, rolling pin and pastry cutter have a tool phrase. For other tools toolPhrase
		// stays empty and nothing plays.
		switch (neededTool)
		{
		case GameManager.eFingerTool.EFA_ICING:
			toolPhrase = "ls77SomeIcing"; break;
		case GameManager.eFingerTool.EFA_ROLLING_PIN:
			toolPhrase = "ls87RollingPin"; break;
		case GameManager.eFingerTool.EFA_CUT: //pastry cutter
			toolPhrase = "ls88Wheelie"; break;
		default: break;
		}


		if (startPhrase.Length > 0 && toolPhrase.Length > 0)
		{
			// 40% Bing alone, and 60% with a Flop reply after her.
			if (Global.RandomPercentage(40))
			{
				VoiceData.sInst.AddConversation("Bing", startPhrase, toolPhrase);
			}
			else
			{
				VoiceData.sInst.AddConversation("Bing", startPhrase, toolPhrase,
				                      "Flop", VoiceData.GetRandomFlopString("Flop/BNG_BakeApp_FlopVo_Hmm_1", "Flop/BNG_BakeApp_FlopVo_Hmm_2", "Flop/Generic/Flop_MmmHmm_4"));
			}
		}
	}
}
