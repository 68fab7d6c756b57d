/*
 * Keeps a registry of character voice lines, each keyed by an animation or sound name and mapped
 * to a sound path, a lip-sync flag and repeat timing, and plays them through the Sounds and Delays
 * helpers. Awake builds the registry from name and path arrays paired by index, and AddToSounds
 * must run after it to register the sounds, groups and music tracks and to add the audio-only
 * entries. Play requests pass through a one-slot queue per character that Update drains in
 * UpdateVoices, so one character waits while the other speaks unless the queued line is minor.
 * Final plays start the lip-sync animation at once and the sound VOICE_DELAY seconds later.
 * Last-played sounds and per-line timestamps act as repeat guards for LockSelectVoice, a token
 * list drives scripted conversations, and a small state machine returns Flop to a smile after
 * speech.
 */
using UnityEngine;
using com.draritec.lib;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Single instance reached through sInst; Awake asserts that no other instance has set it first.
/// </summary>
public class VoiceData : MonoBehaviour {

	/// <summary>
	/// Seconds between starting a voice's lip-sync animation and starting its sound; also part of
	/// the 0.25 second window (VOICE_DELAY + 0.1) in which the Any...Active checks still report a
	/// voice after delayStartTime is stamped.
	/// </summary>
	const float VOICE_DELAY = 0.15f;
	/// <summary>
	/// Seconds a line stays locked after playing unless voiceIntervals overrides it; e.g. a line
	/// played at t=100 becomes selectable again in LockSelectVoice only once Time.time passes 160.
	/// </summary>
	const float DEFAULT_REPEAT_INTERVAL = 60f;
	const float INGAME_MUSIC_GAIN = 0.8f;

	/// <summary>
	/// One-slot queue for Flop: PlayFlopVoice overwrites these fields, so a newer request replaces
	/// an older one still waiting, and UpdateVoices empties the name once it hands the line to
	/// PlayFlopVoiceFinal.
	/// </summary>
	public string queuedFlopAnimName;
	public bool queuedFlopMinor;
	public float queuedFlopDelay;
	/// <summary>
	/// The same one-slot queue for Bing, filled by PlayBingVoice and drained by UpdateVoices.
	/// </summary>
	public string queuedBingAnimName;
	public bool queuedBingMinor;
	public float queuedBingDelay;

	/// <summary>
	/// Seconds accumulated by UpdateMusic while no music plays; SetMusic and SetNextMusic set it
	/// relative to musicInterval.
	/// </summary>
	float musicIdleTime;
	/// <summary>
	/// Time.time at which a final play last scheduled a sound; the Any...Active checks treat voices
	/// as active until 0.25 seconds after it.
	/// </summary>
	float delayStartTime;
	/// <summary>
	/// Delay read from a "Delay" token in the conversation list; it is passed to the next
	/// conversation voice and then reset to 0.
	/// </summary>
	float conversationDelay;
	/// <summary>
	/// Sound path last started for Bing, or the raw name for unregistered names; the repeat guard
	/// refuses a line whose path equals it, and minor sounds never update it.
	/// </summary>
	string lastBingSound;
	/// <summary>
	/// Same repeat-guard value for Flop, set only when a Flop sound actually starts.
	/// </summary>
	string lastFlopSound;
	/// <summary>
	/// Most recent voice sound passed to ConditionalLastSoundSet, minor or not and for either
	/// character; the important-sound checks test it against minorSounds.
	/// </summary>
	string refLastVoiceSound;

	/// <summary>
	/// Set in Awake; the static helpers and the conversation code reach the instance through it.
	/// </summary>
	public static VoiceData sInst;

	/// <summary>
	/// Bing final plays requested but not yet run: PlayBingVoiceFinal increments it and
	/// PlayBingVoiceFinalPlay decrements it, so it stays above zero only while a delayed Bing play
	/// waits in Delays. Flop final plays do not change it.
	/// </summary>
	int delayedFinalPlays;
	/// <summary>
	/// Voice sounds scheduled with VOICE_DELAY but not yet started, shared by both characters;
	/// PlayBingSound and PlayFlopSound decrement it when they fire.
	/// </summary>
	int delayedPlaySounds;
	/// <summary>
	/// Selected tab of the debug panel drawn in OnGUI.
	/// </summary>
	int debugListIdx;
	/// <summary>
	/// True from the moment the Flop group is heard playing until FlopSmileSystem plays the smile.
	/// </summary>
	bool waitingToSmile;
	/// <summary>
	/// Speaker chosen by the last "Bing" or "Flop" token; it persists across calls and starts
	/// false, so voices listed before any qualifier go to Flop.
	/// </summary>
	bool currentVoiceIsBing;

	/// <summary>
	/// When true, PlayFlopVoice queues Flop lines so UpdateVoices can hold them back while a Bing
	/// voice is active; when false they go straight to the final play.
	/// </summary>
	public bool waitForBing = true;
	/// <summary>
	/// When true, PlayBingVoice queues Bing lines so they wait for Flop; when false they go
	/// straight to the final play.
	/// </summary>
	public bool waitForFlop = true;

	/// <summary>
	/// Reference point for musicIdleTime: the music setters store musicInterval minus the requested
	/// time, e.g. 30 - 5 = 25.
	/// </summary>
	public float musicInterval = 30f;

	/// <summary>
	/// Registry entry for one playable name: the sound path it plays, whether a lip-sync animation
	/// state exists for it, and its repeat lock timing.
	/// </summary>
	public class AnimData
	{
		/// <summary>
		/// True for entries built from the animation arrays; audio-only entries set it false, so
		/// final plays skip the Animator for them.
		/// </summary>
		public bool isAnim;
		/// <summary>
		/// Registered sound path without the .wav extension, or empty when the line has an
		/// animation but no sound.
		/// </summary>
		public string wavName;
		/// <summary>
		/// Time.time of the last play; 0 means never played, which LockSelectVoice and
		/// IsVoiceLocked treat as unlocked.
		/// </summary>
		public float lastPlayedTime;
		/// <summary>
		/// Seconds after lastPlayedTime during which the line is locked; a value of 0 or less
		/// disables the lock in LockSelectVoice and IsVoiceLocked.
		/// </summary>
		public float repeatInterval;
	}

	// -------------------- Bing System --------------------

	string[] animNames_Bing = new string[] {"ls10YouDoItToo","ls11ICanShowYou","ls13OhThatsGood","ls14ILikeThat","ls15LookLook","ls16CleaningUpSF","ls17CleanUpNow","ls18ComeOnSF","ls19MopMop","ls1Hello","ls20OhFlour","ls22Everywhere","ls23DrawInIt","ls24MakeShapes","ls25ForMe","ls26ForYou","ls27LookWeDid","ls27OhDough","ls28Haha","bGiggle","ls29FeelsFunny","ls2HelloFlop","ls30AllGooey","ls30AllSquidgy","ls32LookDo","ls33PatACake","ls34BopBop","ls35HmmHmm","ls36MoreDough","ls37ComeOnRoller","ls38RollRoll","ls39GettingBigger","ls3LoveBaking","ls40BiggerAndBigger","ls41RolledMine","ls42AllBroken","ls43OhNo","ls44Oops","ls45FavBit","ls46PressDown","ls47OofWiggle","ls48PatPat","ls48PatPat2","ls49ThereShape","ls4Excited","ls52CantWait","lsReadyBaking","ls58CanWeSee","ls59LetsDecorate","ls5ComeOn","ls60LetsDecorate","ls61SmellsBurny","ls62SmokeComing","ls64SprinkleSprinkle","ls65ShakyShake","ls66Squeeze","ls67OneThere","ls6LookWeDid","ls74Yum","ls76SprinkleySprinkles","ls77PrettySilver","ls77SomeIcing","ls80IcingTube","ls81RGBY","ls84ThinkINeed","ls85NowNeed","ls86NowWant","ls87RollingPin","ls88Wheelie","ls89Spatular1","ls8LookWeDidFlop","ls90Spatular2","ls91CookieCutter","ls92YumMunch","ls93Lovely","ls94Delicious","ls95YummyFlop","ls9LookYouCanDo","lsbakingTime","lsChocDrops","lsEatThemUp","lsYumYumYum","bLSAllGone","bLSBakeAgain","bLSCanEatThemFlop","bLSDecorateThem","bLSEatThem","bLSTakePicture","bLSStrawberry","bSmile","bLSYummyDel","ls28HahaSilent", "ls52aYay", "bLSEating12", "bLSEating21", "bLSReadyForBakingFlop", "bLSHi8", "bLSOk", "bLSHi11", "bBing_Mmm_35", "bBing_Mmm_16", "bBing_Mmm_20", "bBing_Mmm_24", "bBing_Mmm_32", "bBing_HeeHee_2", "bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32",
		"bBNG_BakeApp_Walla_Bing_Giggle_50", "bBNG_BakeApp_BingVo_Giggles_7",  "bBNG_BakeApp_Walla_Bing_Giggle_52", "bBing_Erm_41", "bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_301", "bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_302", "bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_1067", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_10", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_11", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_12", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_15"};


	/// <summary>
	/// Paired by index with animNames_Bing: entry i is the file played for animation key i, so
	/// inserting or removing a name in one array shifts every later pairing. An empty entry gives
	/// an animation with no sound.
	/// </summary>
	string[] wavNames_Bing = new string[] {"Bing/10_You do it too!.wav","Bing/11_I can show you!.wav","Bing/13_Oh, that's good!.wav","Bing/14_Oh I like that!.wav","Bing/15_Look, look, look!.wav","Bing/16_I like cleaning up with soggy froggy.wav","Bing/17_We need to clean up now.wav","Bing/18_Come on Soggy Froggy. Let's clean up.wav","Bing/19_Mop, mop, mop.wav","Bing/1_Hello!.wav","Bing/20_Ooh flour!.wav","Bing/22_It's going everywhere!.wav","Bing/23_We can draw in it.wav","Bing/24_We can make shapes.wav","Bing/25_This one's for me.wav","Bing/26_This one's for you.wav","Bing/6_Look what we did!.wav","Bing/27_Ooh Dough!.wav","Bing/28_Ha ha ha.wav", "", "Bing/29_It feels funny, Flop!.wav","Bing/2_Hello Flop!.wav","Bing/31_It's all gooey.wav","Bing/30_It's all squidy!.wav","Bing/32_Look what you can do!.wav","Bing/33_Pat a cake, pat-a-cake, baker's man (adlib song).wav","Bing/34_Bop, bop, bop.wav","Bing/35_humming.wav","Bing/36_Let's get more dough!.wav","Bing/37_Oof, come on roller!.wav","Bing/38_Roll, roll, roll.wav","Bing/39_Look, it's getting bigger.wav","Bing/3_I love baking!.wav","Bing/40_It's getting bigger...and bigger... and bigger.wav","Bing/41_I've rolled mine out.wav","Bing/42_It's all broken!.wav","Bing/43_Oh no!.wav","Bing/44_Oops.wav","Bing/45_Oh this is my favourite bit.wav","Bing/46_There we go... you press down.wav","Bing/47_Oof...Wiggle, wiggle.wav","Bing/48_Pat...pat...pat_01.wav","Bing/48_Pat...pat...pat_02.wav","Bing/49_Look, there's the shape.wav","Bing/4_I'm excited!.wav","Bing/52_Yay! I can't wait.wav","Bing/50_All ready for baking_01.wav","Bing/58_Aah! Can we see them.wav","Bing/59_Let's Declarate.wav","Bing/5_Come on, let's do something!.wav","Bing/60_Let's Declarate.wav","Bing/61_Oh no! It smells all burny.wav","Bing/62_Oh no! There's smoke coming.wav","Bing/64_Sprinkle, sprinkle.wav","Bing/65_Shaky shake shake.wav","Bing/66_Squeeeeze.wav","Bing/67_One there...and one there.wav","Bing/6_Look what we did!.wav","Bing/74_Yum!.wav","Bing/76_Sprinkly sprinkles.wav","Bing/77_Pretty silver balls.wav","Bing/79_Some icing.wav","Bing/80_icing tube.wav","Bing/81_Red...Green...Blue...Yellow.wav","Bing/84_Umm...I think I need.wav","Bing/85_Now I need.wav","Bing/86_Now I want.wav","Bing/87_A rolling pin.wav","Bing/88_A wheelie cutter.wav","Bing/90_A splatular_01.wav","Bing/8_Look what I did Flop!.wav","Bing/90_A splatular_02.wav","Bing/91_A cookie cutter.wav","Bing/92_Yum (munch, munch).wav","Bing/93_These are lovely, Flop!.wav","Bing/94_Delicious!.wav","Bing/95_Oooh... Yummy Delicious! Thankyou Flop!.wav","Bing/9_Look what you can do!.wav","Bing/51_It's baking time.wav","Bing/75_Choclate drops! Ooh, yum.wav","Bing/2. BING Eat Them Up.wav","Bing/3. BING Yum Yum Yum.wav","Bing/17_BingBakeApp_BingPU_Aww All Gone.wav","Bing/30_BingBakeApp_BingPU_Lets Bake Again.wav","Bing/16 BING Can we eat them flop.wav","Bing/11_BingBakeApp_BingPU_Can We Decorate Them.wav","Bing/14_BingBakeApp_BingPU_Awh Can We Eat Them.wav","Bing/20_BingBakeApp_BingPU_Lets Take a Picture.wav","Bing/23_BingBakeApp_BingPU_Ooh Strawberries.wav","", "Bing/15_BingBakeApp_BingPU_Mmm Yummy Delicious.wav", "", "Bing/52a_Yay!.wav", "Bing/Bing_Eating_12.wav", "Bing/Bing_Eating_21.wav", "Bing/53_All ready for baking, Flop!.wav", "Bing/Bing_Hi_8.wav", "Bing/Bing_Accepting_Ok_27.wav", "Bing/Bing_Hi_11.wav" , "Bing/Bing_Mmm_35.wav", "Bing/Bing_Mmm_16.wav", "Bing/Bing_Mmm_20.wav", "Bing/Bing_Mmm_24.wav", "Bing/Bing_Mmm_32.wav", "Bing/Bing_HeeHee_2.wav", "Bing/Bing_Chuckle22.wav", "Bing/Bing_Chuckle24.wav", "Bing/Bing_Chuckle27.wav", "Bing/Bing_Chuckle32.wav",
		"Bing/BNG_BakeApp_Walla_Bing_Giggle_50.wav", "Bing/BNG_BakeApp_BingVo_Giggles_7.wav", "Bing/BNG_BakeApp_Walla_Bing_Giggle_52.wav", "Bing/Bing_Erm_41.wav","Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_301.wav", "Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_302.wav", "Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_1067.wav", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Giggle_10.wav", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Giggle_11.wav", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Giggle_12.wav", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Giggle_15.wav"};
		

	/// <summary>
	/// Bing sounds without lip-sync animations; they are listed without extensions and become
	/// registry entries keyed by their own path, with isAnim false.
	/// </summary>
	string[] wavNames_BingAudioOnly = new string[] {"Bing/63_Oh no! They're burnt!", "Bing/12 BING Don't forget to ring", "Bing/78_Oh! It's doing a poo", "Bing/82_What funny shapes can we make", 
		"Bing/Bing_Brrmm_11", "Bing/Bing_Brrmm_12", "Bing/UmmUmm01", "Bing/UmmUmm02", "Bing/12_BingBakeApp_BingPU_Awh Carrots", "Bing/20_BingBakeApp_BingPU_Ah Picture!", "Bing/Bing_Ding_1", "Bing/Bing_Playing_9",
		"Bing/BNG_BakeApp_BingVo_Humming", "Bing/BNG_BakeApp_BingVo_Effortwith Giggles", "Bing/13. BING And tell us when they're finished chicky timer", "Bing/BNG_BakeApp_Walla_Bing_Effort_20", "Bing/BNG_BakeApp_Walla_Bing_Effort_21", "Bing/BNG_BakeApp_Walla_Bing_Effort_22", "Bing/BNG_BakeApp_Walla_Bing_Effort_23",
		
		"Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_1", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_2", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_3", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_7", 
		"Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_1", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_2", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_3", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_5"};

	// -------------------- Flop System --------------------

	string[] animNames_Flop = new string[] { "fLS146CoolDown", "fLS14Burning", "fLS14HotBurny", "fLS18Decorate", "fLS19LookGood", "fLS1LookGood", "fLS2PutOven", "fLS3PutOven", "fLS6aHup", "fLS6Hup2", "fLS7Biscuits", "fLSAddIcing", "fLSAhISee", "fLSAskSoggyFroggy", "fLSBeautifulPic", "fLSBitLonger", "fLSCantEat", "fLSChikki", "fLSChuckle", "fLSCookies", "fLSCookiesBurning", "fLSCookiesOven", "fLSDecoFirst", "fLSDelicious", "fLSDelicious2", "fLSFlat", "fLSFollow", "fLSFoundDough", "fLSGoodForYou", "fLSGoodForYou2", "fLSGoodForYou3", "fLSGoodForYouB", "fLSHaveAGo", "fLSHello", "fLSHello1", "fLSHereIAm", "fLSHereIAm2", "fLSHeretry", "fLSHereYouAre", "fLSIndeed1", "fLSIndeed2", "fLSLetsTakeAPic", "fLSLookAround", "fLSlookTools", "fLSlookTools2", "fLSLots", "fLSLovebakingToo", "fLSLovely", "fLSLovely2", "fLSMakeAnother", "fLSMixedUp", "fLSMoreIcing", "fLSNearlyReady", "fLSNoBigThing", "fLSOh", "fLSOhHello", "fLSOutOfSprinkles", "fLSPush2", "fLSPutOvenThere", "fLSSmellGood", "fLSSmoke", "fLSSoggyFroggy", "fLSSure1", "fLSTakeALook", "flSTakePic", "fLSTapBiscuit", "fLSTapCamera", "fLSTapChikki", "fLSTapCookie", "fLSTapPlay", "fLSTapTools", "fLSYouDidIt", "fLSYupAfterDeco", "fLSYupThere", "fLSThatsAllDough", "fLSNvm", "fLSBroken", "fLSNoBigThing2", "fSmile", "flsSeeWhatUCanDo", "fLSTryItShort", "fLSNoBigThing3", "fLSRollItFlatb", "fLSTheMoreYouRoll", "fLSHereWeAreBing", "fLSAhhGood", "fLSOhGoodIdea", "fLSChuckle5", "fLSNotReally2", "fLSThick2", "fLSTooThick1", "flSoh2", "flSoh3", "fLSah1", "fLSah2", "fLSChuckle3", "fLSChuckle4", "fLSChuckle6", "fLSEffort3", "fLSOooh6", "fLSOh_C3", "fLSOh_C4", "fLSChuckle4a", "fLSChuckle6a", "fLSHup15", "fLSHup17"};


	/// <summary>
	/// Paired by index with animNames_Flop in the same way as the Bing arrays; empty entries give
	/// animation-only Flop lines.
	/// </summary>
	string[] wavNames_Flop = new string[] { "Flop/Baking/16LetsGiveThemAMomentToCoolDown.wav", "Flop/14aOhDearTheyreBurningLetMeJustGetThemOut.wav", "Flop/Baking/14IllGettHemOutOopsStandBackFromTheHotBurnyOven.wav", "Flop/Baking/18Mmm.NowTheyreReadyForYouToDecorate.wav", "Flop/19TheyDoLookGood.wav", 
		"Flop/1_They_Look_Good_Bing.wav", "Flop/2_Lets_Put_These_Into_The_Oven.wav", "Flop/4_Ill_Just_Put_These_Into_The_Oven_There.wav", "Flop/6HupThereWeGo.wav", "Flop/6aHupThereWeGo.wav", "Flop/5.Ok.LetsGetTheseGingerBunnyBiscuitsBaking.wav", 
		"Flop/Decorating/4AddSomeIcingIfYouLike.wav", "Flop/Generic/9AhYesISee.wav", "Flop/Generic/14LetsAskSoggyFroggytoHelpClearUp.wav", "Flop/Decorating/8OhTheyreBeautifulWhyNotTakeaPicture.wav", "Flop/10a.MmmGiveABitLongerTheyreNotReadyYet.wav", "Flop/20.Hmm.YouCan'tEatThemIfThey'reBurnt.wav", "Flop/Baking/8a.GiveMeaTapWhenYouHereChickyTimer.wav", "Flop/Playing/4Chuckling1.wav", "",
		"Flop/Baking/14bOhNoTheCookiesAreBurningllGetThemOut.wav", "Flop/Baking/5a.LetsgetTheseCOOKIESintheHotBurnyOven.wav", "Flop/23.YesLetsDecorateThemFirst.wav",
		"Flop/Baking/17.Mmm.TheyLookDelicious.wav", "Flop/Tools/1MmmDelicious.wav", "Flop/Rolling/6ThatsItNiceandFlat.wav", "", "Flop/Dough/2AhYouFoundTheDough.wav",
		"Flop/Generic/15GoodForYou.wav", "", "Flop/Generic/GFU.wav", "Flop/Generic/GFYb.wav", "Flop/Playing/7HaveAGo.wav", "Flop/Generic/3Hello.wav",
		"Flop/Generic/2HelloBing.wav", "Flop/Generic/8HereIAmBing.wav", "", "Flop/Playing/12HereTryOutDifferentThings.wav", "Flop/Dough/1HereYouAre.wav",
		"Flop/Generic/001BingBakeAppFlop_ScratchTrackGENERICIndeeda.wav", "Flop/Generic/001BingBakeAppFlopScratchTrackGENERICIndeedb.wav", "Flop/Decorating/7Let'sTakeAPicture.wav", "Flop/Generic/7TakeALookAround.wav", "Flop/Playing/13.LookAtAllTheToolsYouCanUse.wav", "Flop/Playing/13a.LookAtAllTheToolsYouCanUse.wav", "Flop/Playing/10.TheresLotsOfThingsToFind.wav", "Flop/Generic/5YupILoveBakingTooBing.wav", "Flop/Generic/10IndeedThatsLovely.wav",
		"Flop/Cutting/14.ThatsLovely.wav", "Flop/Generic/21DoYouWantToMakeAnother.wav", "Flop/FLOpmixedup.wav", "Flop/Decorating/3HowAboutMoreIcing.wav", "Flop/Baking/10b.MmmWaitABitLongerNearlyReady.wav", "Flop/21ItsNoBigThingYouCantEatthemButYouCanStillDecorate.wav", "Flop/Generic/11Oh.wav",
		"Flop/Generic/4OhHello.wav", "Flop/Decorating/2HmmIThinkWeveRunOutOfSprinkles.wav", "Flop/Dough/6.ThatsIts-GivetheDoughaGoodPush.wav", 
		"Flop/Baking/3aIllPutTheseIntoTheOven.wav", "Flop/10.dMmmTheyreSmellingGood.wav", "Flop/22OhDearLookAtTheSmoke.wav", "Flop/Generic/13SoggyFroggyCanHelp.wav", "Flop/Surea.wav",
		
		"Flop/Generic/6WelWhyDon'tYouTakeALookAround.wav", "Flop/Generic/20a.HowAboutTakingAPicture.wav",
		"Flop/Tools/2aTabTheBiscuitToEatItUp.wav", "Flop/Decorating/6TapTheCameraToTakeAPhoto.wav", "Flop/8c.TapMeWhenYouHearChickyTimer.wav", "Flop/Tools/2TapTheCookieToEatItUp.wav", "Flop/Playing/14TapThingsAndPlayWithTheDough.wav", "Flop/Generic/17TapToUseTheTools.wav", 
		"Flop/Generic/23YouDidIt.wav", "Flop/Baking/24YupAfterWeDecorateThem.wav", "Flop/Playing/9YupThereItIs.wav",
		"Flop/Dough/11.ThatsAllTheDoughThereIs.wav", "Flop/Rolling/7NeverMindHaveAnotherGo.wav", "Flop/Rolling/8YupItsBrokenHaveAnotherTry.wav", "Flop/Rolling/9ItsNoBigThingTheresPlentyMore.wav", "",
		
		"Flop/Generic/SeeWhatYouCanDo.wav", "Flop/Generic/TryItShort.wav", "Flop/21aItsNoBigThing.wav", "Flop/Rolling/1bWeNeedToRollItFlatWithTheRollingPin.wav", "Flop/Rolling/3.TheMoreYouRollTheThinnerItGets.wav",
		"Flop/Generic/Flop_HereWeAreBing_3.wav", "Flop/BNG_BakeApp_FlopVo_Aaah Good.wav", "Flop/BNG_BakeApp_FlopVo_Good Idea.wav", "Flop/Generic/BNG_BakeApp_FlopVo_Chuckle_5.wav", "Flop/Mmmnotreally.wav", "Flop/Cutting/9.ThatsABitThickTryRollingItThinner.wav", "Flop/Cutting/10.HmmABitTooThick.RollItSomeMore.wav",
		"Flop/Generic/BNG_BakeApp_Walla_Flop_Oooh_1.wav", "Flop/Generic/BNG_BakeApp_Walla_Flop_Oooh_3.wav", "Flop/Generic/BNG_BakeApp_FlopWalla_Ah_1.wav", "Flop/Generic/BNG_BakeApp_FlopWalla_Ah_2.wav",
		"Flop/Generic/BNG_BakeApp_FlopVo_Chuckle_3.wav", "Flop/Generic/BNG_BakeApp_FlopVo_Chuckle_4.wav", "Flop/Generic/BNG_BakeApp_FlopVo_Chuckle_6.wav",
		"Flop/Generic/Bing_BakeApp_Flop_WALLA_Effort_3.wav", "Flop/Generic/BNG_BakeApp_Walla_Flop_Oooh_6.wav", "Flop/Walla/BNG_BakeApp_Flop_VO_Oh_3.wav", "Flop/Walla/BNG_BakeApp_Flop_VO_Oh_4.wav", "Flop/Generic/BNG_BakeApp_FlopVo_Chuckle_4.wav", "Flop/Generic/BNG_BakeApp_FlopVo_Chuckle_6.wav", "Flop/Generic/Flop_Hup_15.wav", "Flop/Generic/Flop_Hup_17.wav"};
	

	/// <summary>
	/// Flop sounds without animations, registered and keyed by their own paths like the Bing
	/// audio-only list.
	/// </summary>
	string[] wavNames_FlopAudioOnly = new string[] { "Flop/Generic/1.RoundTheCorner", "Flop/Generic/Flop_Chuckle_133", "Flop/Generic/Flop_Chuckle_137", "Flop/Generic/Flop_Chuckle_145", "Flop/Generic/Flop_Chuckle_151", "Flop/Generic/Flop_Chuckle_154",
		"Flop/Baking/9.ChickyTimerWillTellUsWhenThey'reReady", "Flop/Baking/10a.MmmGiveABitLongerTheyreNotReadyYet", "Flop/Baking/12.CanYouKeepAnEyeonTheOvenTapMe", "Flop/Baking/13.MmmLetMeKnowWhenTheyrANiceBrownColour", "Flop/Baking/11.OhStepAwayFromTheHotOven", "Flop/Baking/8c.TapMeWhenYouHearChickyTimer",
		"Flop/Baking/15a.I'llJustPopeThemOntoThisrack", "Flop/Generic/Flop_MmmHmm_2", "Flop/Generic/Flop_MmmHmm_4", "Flop/Cutting/6ThatsIt", "Flop/Cutting/7.Mmm.HaveAnotherTry", "Flop/Cutting/8.IThinkWeNeedABitMore", "Flop/Cutting/11.I'llJustPopItOnTheTray", "Flop/Cutting/12.ThereWeGoGentlyDoesIt", "Flop/Cutting/13.ThatsAGoodStar", "Flop/Cutting/15.ThatsAGoodOne", "Flop/Cutting/15a.ThatsAGoodOne", "Flop/Cutting/16.AhAHeart", "Flop/Cutting/17.WhatANiceFlower", "Flop/Cutting/17a.WhatANiceFlower",
		"Flop/Dough/5.TryUsingYourFingerstoStretch", "Flop/Dough/7TheresMoreDoughInTheBowlIfYouNeedIt", "Flop/Dough/8.IfYouNeedMoreDoughCheckTheBowl", "Flop/Dough/4DoughIsSquidgy", "Flop/Decorating/9.WhatFunnyShapesCanYouMake", "Flop/Decorating/10.HowAboutDrawingAFace", "Flop/Decorating/11.WhatAnimalsCanYouDraw", "Flop/Decorating/12.WhatThingsCanYouDraw",
		"Flop/Generic/Flop_Aha_21", "Flop/Generic/Flop_Aha_47", "Flop/Generic/BNG_BakeApp_FlopVo_Oh-Ho", "Flop/BNG_BakeApp_FlopVo_Hmm_1", "Flop/BNG_BakeApp_FlopVo_Hmm_2", "Flop/Flop_Humming_6", "Flop/Flop_Humming_18",
		"Flop/BNG_BakeApp_FlopVo_Aaawh_1", "Flop/BNG_BakeApp_FlopVo_Ooooh_1", "Flop/BNG_BakeApp_FlopVo_Oh Yes", "Flop/BNG_BakeApp_FlopVo_Oh Yes_2", "Flop/Generic/Flop_Hup_15", "Flop/Generic/Flop_Hup_17", "Flop/Bing_BakeApp_Flop_WALLA_Humming_10", "Flop/Generic/Flop_Whistle_28", "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_3", "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_6",
		"Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_1", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_2", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_3", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_15",
		"Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_1", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_2", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_3", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_8", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_18", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_23", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_22", 
		"Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_10", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_11", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_12",
		"Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_1", "Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_2", "Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_3", "Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_5", "Flop/Generic/Flop_Hup_17loud"};

	/// <summary>
	/// Effect sounds that get no registry entries, so they are played by path and never pass
	/// through the voice queue or the repeat locks.
	/// </summary>
	string[] wavNames_SFX = new string[] { 
		"SFX/BNG_APP_BakeFX_MetalTray2", "SFX/BNG_APP_BakeFX_MetalTray3", "SFX/BNG_APP_BakeFX_OvenDoorClose", "SFX/BNG_APP_BakeFX_OvenDoorOpen", "SFX/BNG_APP_BakeFX_TimerAlarm", "SFX/BNG_APP_BakeFX_TimerTick", "SFX/BNG_APP_BakeFX_WindupTimer", 
		"SFX/BNG_APP_BakeFX_DoughDrop1", "SFX/BNG_APP_BakeFX_CutOutShape2", "SFX/BNG_APP_BakeFX_ScoopUpShape1", "SFX/IcingSqueeze_00", "SFX/IcingSqueeze_01", "SFX/IcingSqueeze_02", "SFX/IcingSqueeze_03", 
		"SFX/RollDough_00", "SFX/RollDough_01", "SFX/RollDough_02", "SFX/RollDough_03",
		"SFX/MetalTray_Hit", "SFX/Camera", "SFX/BingBakeApp_FlopJumpsOffTable.1", "Bing/BingBakeApp_Eating_CrunchyBiscuit_4a", 
		"Bing/BingBakeApp_Eating_CrunchyBiscuit_4aMuffled", "Bing/BingBakeApp_Eating_CrunchyBiscuit_2", "Bing/BingBakeApp_Eating_CrunchyBiscuit_2Dull", "Bing/BingBakeApp_Eating_CrunchyBiscuit_2SuperDull", "SFX/BingBakeApp_FX_Click_Forward_1","SFX/BingBakeApp_FX_Click_Backward_1",
		"SFX/BingBakeApp_FX_Shaker_Empty_3", "SFX/BingBakeApp_FX_Shaker_Empty_4", "SFX/BingBakeApp_FX_Shaker_Empty_5", "SFX/BingBakeApp_FX_Shaker_Full_1", "SFX/BingBakeApp_FX_Shaker_Full_3", "SFX/BingBakeApp_FX_Shaker_Full_5", "SFX/BingBakeApp_FX_Shaker_Full_1Quiet",
		"SFX/BING_BakeApp_Bing_FX_Claps_1", "SFX/BING_BakeApp_Bing_FX_Claps_2", "SFX/BING_BakeApp_Bing_FX_Claps_3", "SFX/BING_BakeApp_Bing_FX_Claps_4",
		"SFX/DoughDrop_01", "SFX/DoughDrop_02", "SFX/BNG_APP_SFX_Stool_Move_1", "SFX/PATS 1_01", "SFX/PATS 1_02", "SFX/PATS 1_03",
		"SFX/BNG_BakeApp_Foley_Footstep_Left_Louder_1", "SFX/BNG_BakeApp_Foley_Footstep_Left_Louder_2", "SFX/BNG_BakeApp_Foley_Footstep_Right_Louder_1", "SFX/BNG_BakeApp_Foley_Footstep_Right_Louder_2",
		"SFX/Bing_BakeApp_FLOP_FOLEY_Handpats_3", "SFX/Bing_BakeApp_FLOP_FOLEY_Handpats_4", "SFX/Bing_BakeApp_FLOP_FOLEY_Handpats_5", "SFX/BNG_BakeApp_FX_BingWipesTable_1", "SFX/BNG_BakeApp_FX_BingWipesTable_2", "SFX/BNG_BakeApp_FX_BingWipesTable_4",
		"Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Giggle_10_overlap", "Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_1067_overlap"
		};

	/// <summary>
	/// Lookup from animation key or audio-only path to its entry, filled by Awake and AddToSounds;
	/// keys must be unique because Dictionary.Add throws on a duplicate.
	/// </summary>
	public Dictionary<string, AnimData> audioAnimList = new Dictionary<string, AnimData>();

	/// <summary>
	/// Lines that may start over the other character and that never become the last sound. Matching
	/// is by exact string, and the list mixes animation keys with sound paths, so each name must be
	/// written in the form it is tested in.
	/// </summary>
	string[] minorSounds = new string[] {
		"ls35HmmHmm", "Bing/BNG_BakeApp_BingVo_Humming", "bBing_Chuckle22", "bBing_Chuckle24", "bBing_Chuckle27", "bBing_Chuckle32", "bBing_HeeHee_2", "Flop/Flop_Humming_6", "Flop/Flop_Humming_18",
		"bBing_Mmm_16", "bBing_Mmm_20", "bBing_Mmm_24", "bBing_Mmm_32", "Bing/Bing_Playing_9",
		"Bing/BNG_BakeApp_Walla_Bing_Effort_20", "Bing/BNG_BakeApp_Walla_Bing_Effort_21", "Bing/BNG_BakeApp_Walla_Bing_Effort_22", "Bing/BNG_BakeApp_Walla_Bing_Effort_23",
		"bBNG_BakeApp_Walla_Bing_Giggle_50", "bBNG_BakeApp_BingVo_Giggles_7", "bBNG_BakeApp_Walla_Bing_Giggle_52", "bBing_Erm_41",
		"Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_1", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_2", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_3", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_7",
		"Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_1", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_2", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_3", "Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_5",
		"bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_301", "bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_302", "bWallaBNG_BakeApp_VO_Walla_Bing_Giggle_1067", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_10", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_11", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_12", "bWallaBNG_BakeApp_Bing_VO_Walla_Giggle_15",
		"Flop/BNG_BakeApp_FlopVo_Hmm_1", "Flop/BNG_BakeApp_FlopVo_Hmm_2", "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_3", "Flop/Generic/BNG_BakeApp_FlopWalla_Mmm_6", "Flop/Generic/Flop_Hup_15", "Flop/Generic/Flop_Hup_17",
		"Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_1", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_2", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_3", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_13", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_14", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_15",
		"Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_1", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_2", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_3", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_7", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_8", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_9", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_6", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_18", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_23", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Hmm_22",
		"Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_10", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_11", "Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_12",
		"Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_1", "Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_2", "Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_3", "Flop/Walla/BNG_BakeApp_FlopWalla_Mmm_5",
		"fLSHup15", "fLSHup17"};

	/// <summary>
	/// Track chosen by SetMusic or SetNextMusic; SetMusic with an empty name replays this one.
	/// </summary>
	string lastMusicTrackName = string.Empty;

	/// <summary>
	/// Token queue for scripted conversations, consumed by UpdateConversationList; while it has
	/// entries, the random PlayXVoices helpers refuse to start lines.
	/// </summary>
	public List<string> conversationList = new List<string>();

	/// <summary>
	/// Builds the registry from the two animation arrays before any other script calls AddToSounds.
	/// </summary>
	void Awake()
	{
		// A second instance fails this assertion before it replaces sInst.
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		// Runs over the animation array and indexes the path array with the same i, so the path
		// array must be at least as long.
		for (int i=0; i<animNames_Bing.Length; i++)
		{
			string wavName = wavNames_Bing[i];
			// Drops the four-character extension, so "X.wav" becomes "X"; empty entries stay empty
			// and mark animation-only lines.
			if (wavName.Length > 4)
				wavName = wavName.Substring(0, wavName.Length - 4);
			
			AnimData anim = new AnimData();
			anim.wavName = wavName;
			anim.lastPlayedTime = 0;
			anim.repeatInterval = DEFAULT_REPEAT_INTERVAL;
			anim.isAnim = true;
			
			// Throws ArgumentException if an animation key appears twice.
			audioAnimList.Add(animNames_Bing[i], anim);
		}
		Global.DebugLog("Anims count: " + animNames_Flop.Length + "    wavs: " + wavNames_Flop.Length);
		for (int i=0; i<animNames_Flop.Length; i++)
		{
			string wavName = wavNames_Flop[i];
			if (wavName.Length > 4)
				wavName = wavName.Substring(0, wavName.Length - 4);
			
			AnimData anim = new AnimData();
			anim.wavName = wavName;
			anim.lastPlayedTime = 0;
			anim.repeatInterval = DEFAULT_REPEAT_INTERVAL;
			anim.isAnim = true;
			
			audioAnimList.Add(animNames_Flop[i], anim);
		}
		
		Global.DebugLog("Initialised " + audioAnimList.Count + " audio anims.");
	}
	
	/// <summary>
	/// Returns the voice system to its start state: stops voices and music, unlocks every line and
	/// zeroes the timers and pending counters, which StopAllVoices alone leaves as they are.
	/// </summary>
	public void Reset()
	{
		StopAllVoices(false);
		Sounds.StopAllMusic();

		// Sets every lastPlayedTime to 0, so all lines count as never played.
		ResetIntervals();

		musicIdleTime = 0;
		delayStartTime = 0;
		conversationDelay = 0;
		delayedPlaySounds = 0;
		delayedFinalPlays = 0;
	}

	/// <summary>
	/// Registers an audio-only path as its own registry key with isAnim false; a second call for
	/// the same path throws in Dictionary.Add.
	/// </summary>
	void AddSoundToAnimList(string snd)
	{
		AnimData anim = new AnimData();
		anim.wavName = snd;
		anim.lastPlayedTime = 0;
		anim.repeatInterval = DEFAULT_REPEAT_INTERVAL;
		anim.isAnim = false;

		audioAnimList.Add(snd, anim);
	}

	/// <summary>
	/// Registers the voice, effect and music files and their groups with Sounds. It relies on Awake
	/// having filled the registry and it adds the audio-only keys, so a second call throws on
	/// duplicate keys.
	/// </summary>
	public void AddToSounds()
	{
		// Only logs; registration continues even when Awake has not run.
		if (audioAnimList.Count == 0)
			Global.DebugLogError("Uninitialised audio data");

		// BING
		for (int i=0; i<wavNames_Bing.Length; i++)
		{
			// Empty path entries are skipped, since they mark animation-only lines.
			if (wavNames_Bing[i].Length > 4)
			{
				string wavName = wavNames_Bing[i];
				// A path without .wav is logged but still loses its last four characters.
				if (!wavName.Contains(".wav"))
					Global.DebugLogError("Bad WAV filename: " + wavName);
				wavName = wavName.Substring(0, wavName.Length - 4);
				// Registers the extension-less path, the same form stored in AnimData.wavName, so
				// the registry and Sounds use the same names.
				Sounds.Register(wavName, 0.9f);
			}
		}

		for (int i=0; i<wavNames_BingAudioOnly.Length; i++)
		{
			Sounds.Register(wavNames_BingAudioOnly[i], 0.9f);
			AddSoundToAnimList(wavNames_BingAudioOnly[i]);
		}
		
		// Creates the "Bing" group from the "Bing/" prefix; the voice checks below test this group
		// name with Sounds.IsPlaying and stop it with Sounds.Stop.
		Sounds.AutoRegisterGroup("Bing", "Bing/", Sounds.GroupSelfCutMode.cutIfPlaying);

		// FLOP
		for (int i=0; i<wavNames_Flop.Length; i++)
		{
			if (wavNames_Flop[i].Length > 4)
			{
				string wavName = wavNames_Flop[i];
				if (!wavName.Contains(".wav"))
					Global.DebugLogError("Bad WAV filename: " + wavName);
				wavName = wavName.Substring(0, wavName.Length - 4);
				Sounds.Register(wavName, 0.9f);
			}
		}
		
		for (int i=0; i<wavNames_FlopAudioOnly.Length; i++)
		{
			Sounds.Register(wavNames_FlopAudioOnly[i], 0.9f);
			AddSoundToAnimList(wavNames_FlopAudioOnly[i]);
		}

		// Applies the custom repeat intervals now that both animation and audio-only keys exist; a
		// key missing from the registry only logs a warning.
		SetVoiceIntervals();
		
		Sounds.AutoRegisterGroup("Flop", "Flop/", Sounds.GroupSelfCutMode.cutIfPlaying);

		// SFX
		for (int i=0; i<wavNames_SFX.Length; i++)
			Sounds.Register(wavNames_SFX[i], 0.9f);

		Sounds.AutoRegisterGroup("IcingSqueeze", "SFX/IcingSqueeze", Sounds.GroupSelfCutMode.cutIfPlaying);
		Sounds.AutoRegisterGroup("RollDough", "SFX/RollDough", Sounds.GroupSelfCutMode.cutIfPlaying);
		Sounds.AutoRegisterGroup("ShakerEmpty", "SFX/BingBakeApp_FX_Shaker_Empty", Sounds.GroupSelfCutMode.ignoreIfPlaying);
		Sounds.AutoRegisterGroup("ShakerFull", "SFX/BingBakeApp_FX_Shaker_Full", Sounds.GroupSelfCutMode.ignoreIfPlaying);

		// Special gain fixes
		Sounds.SetLevellingVolume("SFX/BNG_APP_BakeFX_OvenDoorOpen", 0.4f);
		// Levelling overrides name paths that are already registered above, so they run after
		// registration.
		Sounds.SetLevellingVolume("SFX/BNG_APP_BakeFX_OvenDoorClose", 0.4f);
		
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_1", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_2", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_3", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_SmallEffort_7", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_1", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_2", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_3", 0.5f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_Bing_VO_Walla_Effort_5", 0.5f);

		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_301", 0.65f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_302", 0.65f);
		Sounds.SetLevellingVolume("Bing/Walla/BNG_BakeApp_VO_Walla_Bing_Giggle_1067", 0.65f);

		Sounds.SetLevellingVolume("Bing/20_BingBakeApp_BingPU_Ah Picture!", 0.6f);
		Sounds.SetLevellingVolume("Bing/20_BingBakeApp_BingPU_Lets Take a Picture", 0.6f);
		
		// Music
		Sounds.RegisterMusic("Music/BB_054_EP150_DragonBrea_1", 0.4f, false);
		// Each track is registered with its own gain and a boolean flag; only the third passes
		// true.
		Sounds.RegisterMusic("Music/Bing_BakeApp_Intro Music_LowerVolume", 0.85f, false);
		Sounds.RegisterMusic("Music/BB_061_EP158_IceCream_MC6", 0.36f, true);                // Icecream song
		Sounds.RegisterMusic("Music/BingBakeApp_Music_Presentation", 0.16f, false);
		Sounds.RegisterMusic("Music/BingBakeApp_Music_PresentationTo Home_1", 0.448f, false);
		Sounds.RegisterMusic("Music/BingBakeApp_Music_PresentationTo Home_2", 0.448f, false);
		Sounds.RegisterMusic("Music/BingBakeApp_Music_Stings_Short_Various_3", 0.448f, false);
		Sounds.RegisterMusic("Music/BingBakeApp_Music_Stings_Short_Various_5_Sad", 0.448f, false);
		Sounds.RegisterMusic("Music/BingBakeApp_Music_DecorationtoPresentation_1a_Shorter", 0.448f, false);
	}

	/// <summary>
	/// Plays the group at full volume.
	/// </summary>
	public void GroupPlaySound(string soundGroup)
	{
		GroupPlaySound(soundGroup, 1f);
	}
	
	/// <summary>
	/// Starts the group only when nothing in it is playing, so repeated calls while it sounds are
	/// ignored.
	/// </summary>
	public void GroupPlaySound(string soundGroup, float vol)
	{
		if (!Sounds.IsPlaying(soundGroup))
			Sounds.Play(soundGroup, vol);
	}

	// Delayed event
	public IEnumerator PlayBingVoices(float preDelay, float delay, params string[] animNames)
	{
		// Wait before playing to allow for priority conversations.
		yield return new WaitForSeconds(preDelay);

		// Checked after the wait, so a conversation that starts during preDelay cancels this line.
		if (conversationList.Count > 0)
			yield break;
		
		// Picks a random index, then steps to the next name if the pick's sound equals
		// lastBingSound; e.g. with three names and pick 2 it moves to 0. With one name the step
		// lands on the same name, and the final play's repeat guard then refuses it.
		int idx = Random.Range(0, animNames.Length);

		AnimData animData;
		// Compares the path when the name is registered and the raw name otherwise, matching the
		// forms lastBingSound holds.
		if (lastBingSound == (audioAnimList.TryGetValue(animNames[idx], out animData) ? animData.wavName : animNames[idx]))
			idx = (idx + 1) % animNames.Length;

		PlayBingVoice(animNames[idx], delay);
	}

	// Delayed event
	public void PlayBingVoices(float delay, params string[] animNames)
	{
		// Blocked while a conversation is running, like the other random pickers.
		if (conversationList.Count > 0)
			return;

		// Drops the request while a Bing final play still waits in Delays, so delayed lines do not
		// stack.
		if (delayedFinalPlays > 0)
			return;

		// With an empty animNames array Random.Range returns 0 and animNames[0] throws, so callers
		// must pass at least one name.
		int idx = Random.Range(0, animNames.Length);

		AnimData animData;
		if (lastBingSound == (audioAnimList.TryGetValue(animNames[idx], out animData) ? animData.wavName : animNames[idx]))
			idx = (idx + 1) % animNames.Length;

		PlayBingVoice(animNames[idx], delay);
	}
	
	/// <summary>
	/// The two fields hold different forms: the queued slot holds an animation key, while
	/// lastBingSound holds a sound path for registered lines, so an animation key matches mainly
	/// while it is still queued.
	/// </summary>
	public bool IsBingVoicePlayingOrQueued(string testVoice)
	{
		return queuedBingAnimName == testVoice || lastBingSound == testVoice;
	}

	/// <summary>
	/// Picks through LockSelectVoice and plays without delay; it returns true once the line is
	/// handed over, whether or not it then plays, and false only when a conversation blocks it.
	/// </summary>
	public bool PlayBingVoices(params string[] animNames)
	{
		if (conversationList.Count > 0)
			return false;
		
		// A delay of -1 is not positive, so PlayBingVoiceFinal plays without going through Delays.
		PlayBingVoice(LockSelectVoice(lastBingSound, animNames), -1);
		return true;
	}

	// Play immediately (only prepares the animation)
	public void PlayBingVoice(string animName, float delay)
	{
		// An empty name, such as the blank entry LockSelectVoice can return, does nothing.
		if (animName.Length == 0) return;

		// Only logs when the name or its path is unknown to Sounds; playback goes ahead
		// regardless.
		TestSoundCanPlay(animName);

		if (waitForFlop)
		{
			// Overwrites any Bing line already waiting; UpdateVoices runs at once, so a line that
			// can start now does not wait for the next frame.
			queuedBingAnimName = animName;
			queuedBingMinor = IsMinorSound(animName);
			queuedBingDelay = delay;
			UpdateVoices();
		}
		else
			PlayBingVoiceFinal(animName, delay);
	}

	/// <summary>
	/// Immediate final play, with no queue and no delay.
	/// </summary>
	public void PlayBingVoiceFinal(string animName)
	{
		PlayBingVoiceFinal(animName, -1);
	}

	/// <summary>
	/// Both branches count the play in delayedFinalPlays; the immediate branch's
	/// PlayBingVoiceFinalPlay decrements it at once, so only the delayed branch leaves it raised
	/// until Delays fires. The delayed branch returns true before it is known whether the line will
	/// play.
	/// </summary>
	public bool PlayBingVoiceFinal(string animName, float delay)
	{
		if (delay > 0)
		{
			delayedFinalPlays ++;
			Delays.Invoke(PlayBingVoiceFinalPlayVoid, animName, delay);
			return true;
		}
		
		delayedFinalPlays ++;
		return PlayBingVoiceFinalPlay(animName);
	}

	/// <summary>
	/// Validation only: logs when a registered entry's path, or an unregistered name itself, is
	/// unknown to Sounds; entries with empty paths pass.
	/// </summary>
	public void TestSoundCanPlay(string testSnd)
	{
		AnimData animData;
		if (audioAnimList.TryGetValue(testSnd, out animData))
		{
			// Test correct sound exists
			if (animData.wavName != string.Empty && !Sounds.SoundExists(animData.wavName))
			{
				Global.DebugLogError("Sound not registered: " + testSnd + " (" + animData.wavName + ")");
			}
		}
		else if (!Sounds.SoundExists(testSnd))
		{
			Global.DebugLogError("Sound not registered: " + testSnd);
		}
	}
	
	/// <summary>
	/// Debug trace limited to three sound paths; other names log nothing.
	/// </summary>
	void LogVoices(string animName)
	{
		AnimData animData;
		if (audioAnimList.TryGetValue(animName, out animData))
		{
			if (animData.wavName == "Flop/Generic/BNG_BakeApp_FlopWalla_Ah_1" ||
			    animData.wavName == "Flop/Generic/BNG_BakeApp_FlopWalla_Ah_2" || 
			    animData.wavName == "Bing/37_Oof, come on roller!")
				Global.DebugLog("         >>> Voice Log: " + animName + "  [" + animData.wavName + "]");
		}
	}

	/// <summary>
	/// Void wrapper, so the bool-returning play can be scheduled through Delays.
	/// </summary>
	public void PlayBingVoiceFinalPlayVoid(string animName)
	{
		PlayBingVoiceFinalPlay(animName);
	}

	// Plays all voice-linked animations
	// returns FALSE if voice was interupted (or repeat)
	public bool PlayBingVoiceFinalPlay(string animName)
	{
		// Balances the increment in PlayBingVoiceFinal and runs before any early return, so no
		// refusal leaves the counter raised.
		delayedFinalPlays--;

		// A Bing line that arrives while the Bing group sounds is dropped, not queued.
		if (!Sounds.IsPlaying("Bing"))
		{
			// Stop replaying the previous sound
			AnimData animData;
			if (audioAnimList.TryGetValue(animName, out animData))
			{
				// Repeat guard: a sound equal to the last Bing sound returns false with no
				// animation and no sound.
				if (lastBingSound != animData.wavName)
				{
					// Play sound
					if (animData.wavName != string.Empty)
					{
						// Stamping delayStartTime and counting the pending sound keeps the
						// Any...Active checks true across the VOICE_DELAY gap before the sound
						// starts.
						delayStartTime = Time.time;
						delayedPlaySounds ++;
						Delays.Invoke(PlayBingSound, animData.wavName, VOICE_DELAY);
						// The lock starts at scheduling time, and only for lines with a sound;
						// lastBingSound is set later, when PlayBingSound fires.
						animData.lastPlayedTime = Time.time;
					}

					// Play anim
					if (animData.isAnim)
					{
						Global.DebugLog("Playing Bing AnimVoice: " + animName);
						// The switch to LipSyncEmpty is applied at once by Update(0) before the
						// voice state, named as the key plus "-anim_001", is requested, so the
						// voice state is entered from the empty state rather than asked for while
						// already current.
						BingAnimationManager.sInst.bing.GetComponent<Animator>().Play("LipSyncEmpty");
						BingAnimationManager.sInst.bing.GetComponent<Animator>().Update(0);
						BingAnimationManager.sInst.bing.GetComponent<Animator>().Play(animName + "-anim_001");
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				// Unregistered names are played directly as a sound or group name, with no
				// animation, no delay and no repeat lock; the raw name becomes the last sound
				// unless it is minor.
				Global.DebugLogWarning("Bing: No sound found in animName list!: " + animName);
				if (lastBingSound != animName)
				{
					ConditionalLastSoundSet(ref lastBingSound, animName);
					Sounds.Play(animName);
				}
				else
					return false;
			}
		}
		else
		{
			Global.DebugLogWarning("Bing voice - Tried to interrupt itself: " + animName);
			// Refusals return false, which UpdateVoices reports as a failed attempt.
			return false;
		}
		
		return true;
	}

	public bool IsFlopVoiceActive()
	{
		return Sounds.IsPlaying("Flop");
	}

	public bool IsBingVoiceActive()
	{
		return Sounds.IsPlaying("Bing");
	}

	/// <summary>
	/// Linear exact-match search of minorSounds.
	/// </summary>
	bool IsMinorSound(string sound)
	{
		foreach (string minSound in minorSounds)
		{
			if (minSound == sound)
				return true;
		}
		return false;
	}

	void ConditionalLastSoundSet(ref string lastSound, string newSound)
	{
		// Remembers the sound now played, minor ones too, so the "important sound" checks can tell
		// a minor one. Minor sounds never replace the last sound, which lets them repeat
		// freely and keeps the real line as the repeat guard.
		refLastVoiceSound = newSound;

		foreach (string minSound in minorSounds)
		{
			if (minSound == newSound)
				return;
		}
		lastSound = newSound;
	}

	// -------------------- Flop System --------------------

	public void PlayFlopVoices(float delay, params string[] animNames)
	{
		// Blocked during a conversation; otherwise it picks an unlocked line whose sound differs
		// from the last Flop sound.
		if (conversationList.Count > 0)
			return;

		// The delay reaches PlayFlopVoice, which queues it or passes it to PlayFlopVoiceFinal.
		PlayFlopVoice(LockSelectVoice(lastFlopSound, animNames), delay);
	}

	// Delayed event
	public IEnumerator PlayFlopVoices(float preDelay, float delay, params string[] animNames)
	{
		// Wait before playing to allow for priority conversations.
		yield return new WaitForSeconds(preDelay);
		
		// Checked after the wait, so a conversation that starts during preDelay cancels this line.
		if (conversationList.Count > 0)
			yield break;

		PlayFlopVoice(LockSelectVoice(lastFlopSound, animNames), -1);
	}

	/// <summary>
	/// Clearing the last sound lifts the repeat guard, so any Flop line can play next, and
	/// LockSelectVoice stops excluding one.
	/// </summary>
	public void ResetLastFlopVoice()
	{
		lastFlopSound = string.Empty;
	}

	/// <summary>
	/// Same as ResetLastFlopVoice, for Bing.
	/// </summary>
	public void ResetLastBingVoice()
	{
		lastBingSound = string.Empty;
	}
	
	/// <summary>
	/// Compares with the stored form: a sound path for registered lines, the raw name otherwise.
	/// </summary>
	public bool IsLastBingVoice(string testName)
	{
		return (lastBingSound == testName);
	}

	/// <summary>
	/// Unlike the Bing version, returns PlayFlopVoice's result, which is false for an empty pick or
	/// when an attempted final play is refused.
	/// </summary>
	public bool PlayFlopVoices(params string[] animNames)
	{
		if (conversationList.Count > 0)
			return false;
		
		return PlayFlopVoice(LockSelectVoice(lastFlopSound, animNames), -1);
	}

	/// <summary>
	/// Static helpers that use sInst, so they need an instance whose Awake has run; they only pick
	/// a name and do not play it.
	/// </summary>
	public static string GetRandomBingString(params string[] animNames)
	{
		return sInst.LockSelectVoice(sInst.lastBingSound, animNames);
	}

	public static string GetRandomFlopString(params string[] animNames)
	{
		return sInst.LockSelectVoice(sInst.lastFlopSound, animNames);
	}
	
	/// <summary>
	/// Locked means played before and still inside its interval; e.g. lastPlayedTime 100 with
	/// interval 60 gives true until Time.time reaches 160. Unregistered and never-played lines are
	/// unlocked.
	/// </summary>
	public bool IsVoiceLocked(string testVoice)
	{
		AnimData animData;
		if (audioAnimList.TryGetValue(testVoice, out animData))
		{
			// Has repeat and has played
			if (animData.repeatInterval > 0f && animData.lastPlayedTime > 0f)
				return (((animData.lastPlayedTime + animData.repeatInterval) > Time.time));
		}
		return false;
	}
	
	/// <summary>
	/// Returns a random name among those that are unlocked and whose path differs from
	/// excludeSound, falling back to the longest-idle name when none qualify; empty strings count
	/// as selectable blank lines, and unregistered non-empty names are never picked in the first
	/// pass.
	/// </summary>
	public string LockSelectVoice(string excludeSound, params string[] animNames)
	{
		// Select only available voices based on repeat intervals
		List<string> available = new List<string>();
		foreach (string voice in animNames)
		{
			AnimData animData;
			if (audioAnimList.TryGetValue(voice, out animData))
			{
				// A voice whose lastPlayedTime is 0 counts as never played, so ResetIntervals
				// makes every voice available again. The exclude check compares wav names, as the
				// last sounds hold them.
				if (animData.repeatInterval > 0f && animData.lastPlayedTime > 0f)
				{
					// Has repeat and has played
					if (animData.lastPlayedTime + animData.repeatInterval < Time.time)
					{
						if (excludeSound == string.Empty || animData.wavName != excludeSound)
							available.Add(voice);
					}
				}
				else
				{
					// Has no repeat or has not played at all
					if (excludeSound == string.Empty || animData.wavName != excludeSound)
						available.Add(voice);
				}
			}
			else if (voice == string.Empty)
			{
				// Add blank / empty voice 'line'
				available.Add(voice);
			}
		}
		
		if (available.Count > 0)
		{
			// Debug output only; the choice does not depend on it.
			string str = "[" + Time.frameCount + "] Pick: " + available.Count + " / " + animNames.Length + "  >>> ";
			foreach (string v in available)
			{
				str = str + v + ", ";
			}

			Global.DebugLogWarning(str);
			if (available.Count < animNames.Length)
			{
				Global.DebugLog("Picking less");
			}

			// Integer Random.Range excludes the upper bound, so indexes run from 0 to Count-1. For
			// example, with names A, B and C, where B is inside its interval and C's path equals
			// excludeSound, the result is A.
			return available[Random.Range(0, available.Count)];
		}
		
		// Nothing found, return least recently played
		float recentTime = 0f;
		// Fallback: keeps the registered name with the largest Time.time - lastPlayedTime that is
		// not the excluded sound, where >= lets later names win ties and never-played lines have
		// the largest gap. If no name qualifies, idx stays 0 and the first name is returned even
		// when excluded or unregistered.
		int idx = 0;
		Global.DebugLogWarning("Picking oldest");
		for (int i=0; i < animNames.Length; i++)
		{
			AnimData animData;
			if (audioAnimList.TryGetValue(animNames[i], out animData))
			{
				if ((Time.time - animData.lastPlayedTime) >= recentTime)
				{
					if (excludeSound == string.Empty || animData.wavName != excludeSound)
					{
						recentTime = (Time.time - animData.lastPlayedTime);
						idx = i;
					}
				}
			}
		}

		return animNames[idx];
	}

	// Play immediately (only prepares the animation)
	public bool PlayFlopVoice(string animName, float delay)
	{
		// Returns false for the blank line, so callers can tell that nothing started.
		if (animName.Length == 0) return false;
		
		TestSoundCanPlay(animName);

		// The returned value comes from UpdateVoices, which is false only when a final play
		// attempted during that call is refused; a line left waiting in the queue returns true.
		if (waitForBing)
		{
			queuedFlopAnimName = animName;
			queuedFlopMinor = IsMinorSound(animName);
			queuedFlopDelay = delay;

			return UpdateVoices();
		}
		else
			return PlayFlopVoiceFinal(animName, delay);
	}

	public bool PlayFlopVoiceFinal(string animName)
	{
		return PlayFlopVoiceFinal(animName, -1);
	}

	/// <summary>
	/// force reaches only the delayed path; an immediate call plays with force false. No pending
	/// counter is raised here, so the Any...Active checks do not see a delayed Flop line until it
	/// runs.
	/// </summary>
	public bool PlayFlopVoiceFinal(string animName, float delay, bool force = false)
	{
		if (delay > 0f)
		{
			Delays.Invoke(PlayFlopVoiceFinalPlayVoid, animName, force, delay);
			return true;
		}

		return PlayFlopVoiceFinalPlay(animName);
	}
		
	/// <summary>
	/// Delays passes the arguments as objects; a null force reads as false.
	/// </summary>
	public void PlayFlopVoiceFinalPlayVoid(object animName, object force)
	{
		PlayFlopVoiceFinalPlay((string)animName, force != null ? (bool)force : false);
	}

	public bool PlayFlopVoiceFinalPlay(string animName)
	{
		return PlayFlopVoiceFinalPlay(animName, false);
	}

	// Plays all voice-linked animations
	// returns FALSE if voice was interupted (or repeat)
	public bool PlayFlopVoiceFinalPlay(string animName, bool force)
	{
		AnimData animData;
		bool success = true;
		// force lets a line cut in while the Flop group is playing; the repeat guard below still
		// applies.
		if (!Sounds.IsPlaying("Flop") || force)
		{
			if (audioAnimList.TryGetValue(animName, out animData))
			{
				if (lastFlopSound != animData.wavName)
				{
					// Play sound
					if (animData.wavName != string.Empty)
					{
						delayStartTime = Time.time;
						delayedPlaySounds ++;
						Delays.Invoke(PlayFlopSound, animData.wavName, VOICE_DELAY);
						animData.lastPlayedTime = Time.time;

						// Multi-voice setter for lovely
						if (animName == "fLSLovely")
						{
							// Playing fLSLovely also stamps fLSLovely2, so both keys are locked
							// for their intervals and the random pickers avoid the pair.
							AnimData animData2;
							if (audioAnimList.TryGetValue("fLSLovely2", out animData2))
								animData2.lastPlayedTime = Time.time;
						}
					}

					// Play anim
					if (animData.isAnim)
					{
						Global.DebugLog("Playing Flop AnimVoice: " + animName);
						FlopAnimationManager.sInst.GetComponent<Animator>().Play("LipSyncEmpty");
						FlopAnimationManager.sInst.GetComponent<Animator>().Update(0);
						// Enters the state on layer 2 at normalized time 0, then passes the key to
						// FlopAnimationManager.BodyAnims.
						FlopAnimationManager.sInst.GetComponent<Animator>().Play(animName + "-anim_001", 2, 0f);
						FlopAnimationManager.sInst.BodyAnims(animName);
					}
				}
				else
					success = false;
			}
			else
			{
				Global.DebugLogWarning("Flop: No sound found in animName list!: " + animName);
				if (lastFlopSound != animName)
				{
					ConditionalLastSoundSet(ref lastFlopSound, animName);
					Sounds.Play(animName);
					// Unregistered Flop names still get the BodyAnims call, which the Bing path
					// has no counterpart for.
					FlopAnimationManager.sInst.BodyAnims(animName);
				}
				else
					success = false;
			}
		}
		else
		{
			Global.DebugLogWarning("Flop voice - Tried to interrupt itself: " + animName);
			success = false;
		}

		// Reset after success and after every refusal alike.
		queuedFlopDelay = -1f;
		
		return success;
	}
	
	/// <summary>
	/// Delays callback: the pending count drops first, then the repeat guard is checked again at
	/// start time, because another Bing sound may have started during VOICE_DELAY.
	/// </summary>
	void PlayBingSound(string snd)
	{
		delayedPlaySounds--;

		if (lastBingSound != snd)
		{
			ConditionalLastSoundSet(ref lastBingSound, snd);
			Sounds.Play(snd);
		}
	}
	
	/// <summary>
	/// Flop counterpart of PlayBingSound, with the same pending count and repeat check.
	/// </summary>
	void PlayFlopSound(string snd)
	{
		delayedPlaySounds--;

		if (lastFlopSound != snd)
		{
			ConditionalLastSoundSet(ref lastFlopSound, snd);
			Sounds.Play(snd);
		}
	}

	/// <summary>
	/// Accepts a registry key or a direct sound name; registry keys are mapped to their path before
	/// asking Sounds.
	/// </summary>
	public bool IsSoundPlaying(string snd)
	{		
		AnimData animData;
		string sName = snd; // Traverse in case its animName
		if (audioAnimList.TryGetValue(snd, out animData))
			sName = animData.wavName;

		return Sounds.IsPlaying(sName);
	}

	/// <summary>
	/// Fades both voice groups at the given rate; the queues and last sounds are left unchanged.
	/// </summary>
	public void FadeOutVoices(float rate)
	{
		Sounds.FadeOut("Bing", rate);
		Sounds.FadeOut("Flop", rate);
	}

	// -------------------- Voice management --------------------

	void OnGUI()
	{
		// Debug panel drawn only when DebugMenu.MenuSetup(5) allows it; each button stops all
		// voices and plays one entry through the final play path, bypassing the queue and the
		// conversation checks.
		if (!DebugMenu.MenuSetup(5))
			return;
		
		Global.OnGUIScale();

		int x = 0;
		int y = 0;
		int w = 90;
		int h = 18;

		// Five tabs in a bar sized for six; the SFX tab, index 4, falls to the default case and
		// draws no buttons.
		debugListIdx = GUI.Toolbar(new Rect(x, y, w * 6, h), debugListIdx, new string[] { "Bing1", "Bing2", "Flop1", "Flop2", "SFX" });
		y += h;

		switch (debugListIdx)
		{
		case 0:
			for (int i=0; i<animNames_Bing.Length; i++)
			{
				if (GUI.Button(new Rect(x, y, w, h), animNames_Bing[i]))
				{
					StopAllVoices(false);
					PlayBingVoiceFinal(animNames_Bing[i]);
					Global.DebugLog("Playing: " + animNames_Bing[i]);
				}
				// Buttons are 90 wide and wrap once x reaches 600; after the seventh button x is
				// 630, so each row holds seven buttons.
				x += w;
				if (x >= 600)
				{
					x = 0;
					y += h;
				}
			}
			break;
			
		case 1:
			for (int i=0; i<wavNames_BingAudioOnly.Length; i++)
			{
				if (GUI.Button(new Rect(x, y, w, h), wavNames_BingAudioOnly[i]))
				{
					StopAllVoices(false);
					PlayBingVoiceFinal(wavNames_BingAudioOnly[i]);
					Global.DebugLog("Playing: " + wavNames_BingAudioOnly[i]);
				}
				x += w;
				if (x >= 600)
				{
					x = 0;
					y += h;
				}
			}
			break;

		case 2:
			for (int i=0; i<animNames_Flop.Length; i++)
			{
				// Names longer than 20 characters show only their last 20; e.g. a 25-character
				// name is shown from index 5.
				if (GUI.Button(new Rect(x, y, w, h), animNames_Flop[i].Substring(animNames_Flop[i].Length > 20 ? animNames_Flop[i].Length - 20 : 0, animNames_Flop[i].Length > 20 ? 20 : animNames_Flop[i].Length)))
				{
					StopAllVoices(false);
					PlayFlopVoiceFinal(animNames_Flop[i]);
					Global.DebugLog("Playing: " + animNames_Flop[i]);
				}
				x += w;
				if (x >= 600)
				{
					x = 0;
					y += h;
				}
			}
			break;

		case 3:
			for (int i=0; i<wavNames_FlopAudioOnly.Length; i++)
			{
				if (GUI.Button(new Rect(x, y, w, h), wavNames_FlopAudioOnly[i].Substring(wavNames_FlopAudioOnly[i].Length > 20 ? wavNames_FlopAudioOnly[i].Length - 20 : 0, wavNames_FlopAudioOnly[i].Length > 20 ? 20 : wavNames_FlopAudioOnly[i].Length)))
				{
					StopAllVoices(false);
					PlayFlopVoiceFinal(wavNames_FlopAudioOnly[i]);
					Global.DebugLog("Playing: " + wavNames_FlopAudioOnly[i]);
				}
				x += w;
				if (x >= 600)
				{
					x = 0;
					y += h;
				}
			}
			break;
		default: 
			break;
		}
		
		Global.OnGUIScaleEnd();
	}

	/// <summary>
	/// Queued voices are started before the conversation list checks AnyVoicesActiveOrQueued, so a
	/// voice started this frame holds back the next conversation token.
	/// </summary>
	void Update()
	{
		UpdateVoices();
		UpdateConversationList();
		UpdateMusic();
	}

	// Returns TRUE if there are queued voices
	bool UpdateVoices()
	{
		// Set when a final play attempted here is refused; the method returns its inverse, so true
		// means nothing was refused, including the case where lines are still waiting.
		bool queued = false;

		if (queuedFlopAnimName.Length > 0)
		{
			// && binds tighter than ||: a Flop line starts when no voice is active and no Bing
			// line is queued, or when it is minor and Flop itself is silent. When both are queued
			// and idle, Bing goes first.
			if (!AnyVoicesActive() && queuedBingAnimName.Length == 0 || queuedFlopMinor && !IsFlopVoiceActive())
			{
				queued |= !PlayFlopVoiceFinal(queuedFlopAnimName, queuedFlopDelay);
				// The slot is cleared even when the play is refused, so a refused line is dropped,
				// not retried.
				queuedFlopAnimName = string.Empty;
			}
		}
		if (queuedBingAnimName.Length > 0)
		{
			// Bing needs only that no voice is active, or that it is minor and Bing is silent; a
			// Flop sound scheduled just above stamps delayStartTime, which blocks a non-minor Bing
			// line in the same call.
			if (!AnyVoicesActive() || queuedBingMinor && !IsBingVoiceActive())
			{
				queued |= !PlayBingVoiceFinal(queuedBingAnimName, queuedBingDelay);
				queuedBingAnimName = string.Empty;
			}
		}

		// Runs on every call, including the calls that PlayBingVoice and PlayFlopVoice make.
		FlopSmileSystem();
		
		return !queued;
	}

	/// <summary>
	/// Two states: hearing the Flop group arms waitingToSmile; once Flop has no non-minor sound
	/// playing and nothing is pending, it forces the smile animation and disarms. The pending
	/// checks include counters shared with Bing, so a pending Bing sound also postpones the smile.
	/// </summary>
	void FlopSmileSystem()
	{
		if (waitingToSmile)
		{
			if (!ImportantFlopSoundPlaying() && !AnyFlopVoiceActiveOrQueued())
			{
				FlopAnimationManager.sInst.GetComponent<Animator>().Play("LipSyncEmpty");
				FlopAnimationManager.sInst.GetComponent<Animator>().Update(0);
				FlopAnimationManager.sInst.GetComponent<Animator>().Play("fSmile-anim_001");

				waitingToSmile = false;
			}
		}
		else if (Sounds.IsPlaying("Flop"))
		{
			waitingToSmile = true;
		}
	}

	// True if any are queued or playing
	public bool AnyVoicesActiveOrQueued()
	{
		// The first term keeps the result true for 0.25 seconds after the last scheduled sound;
		// e.g. a sound scheduled at 10.00 counts until 10.25 even if it has not started.
		return ( delayStartTime + VOICE_DELAY + 0.1f >= Time.time ||
				 Sounds.IsPlaying("Bing") || Sounds.IsPlaying("Flop") ||
		         queuedBingAnimName.Length != 0 || queuedFlopAnimName.Length != 0 ||
		         delayedPlaySounds > 0 || delayedFinalPlays > 0);
	}

	// True if Bing is queued or playing
	public bool AnyBingVoiceActiveOrQueued()
	{
		// The time window and both counters are shared with Flop, so pending Flop sounds also make
		// this true.
		return ( delayStartTime + VOICE_DELAY + 0.1f >= Time.time ||
		        Sounds.IsPlaying("Bing") ||
		        queuedBingAnimName.Length != 0 ||
				delayedPlaySounds > 0 || delayedFinalPlays > 0);
	}

	// True if Flop is queued or playing
	public bool AnyFlopVoiceActiveOrQueued()
	{
		// Shares the same window and counters, so pending Bing plays also make this true.
		return ( delayStartTime + VOICE_DELAY + 0.1f >= Time.time ||
		        Sounds.IsPlaying("Flop") ||
		        queuedFlopAnimName.Length != 0 ||
				delayedPlaySounds > 0 || delayedFinalPlays > 0);
	}

	// True ONLY if voices are actually playing
	public bool AnyVoicesActive()
	{
		// Same as AnyVoicesActiveOrQueued without the two queue slots: a line waiting in the queue
		// does not count, which lets UpdateVoices start it.
		return ( delayStartTime + VOICE_DELAY + 0.1f >= Time.time ||
		        Sounds.IsPlaying("Bing") || Sounds.IsPlaying("Flop") ||
				delayedPlaySounds > 0 || delayedFinalPlays > 0);
	}

	/// <summary>
	/// Stops both groups, empties both queues and the conversation, and clears the last sounds so
	/// the repeat guard lets any line play next; the pending counters and delayStartTime are left
	/// for Reset. Both animation manager instances must exist.
	/// </summary>
	public void StopAllVoices(bool preserveAuxAnims = false)
	{
		Sounds.Stop("Bing");
		queuedBingAnimName = string.Empty;
		queuedBingMinor = false;
		ResetLastBingVoice();
		
		BingAnimationManager.sInst.bing.GetComponent<Animator>().Play("LipSyncEmpty");
		
		Sounds.Stop("Flop");
		queuedFlopAnimName = string.Empty;
		queuedFlopMinor = false;
		ResetLastFlopVoice();
		
		FlopAnimationManager.sInst.GetComponent<Animator>().Play("LipSyncEmpty");

		// With preserveAuxAnims true, Flop's auxiliary animations keep running.
		if (!preserveAuxAnims)
			FlopAnimationManager.sInst.FlopStopAuxAnims();

		conversationList.Clear();

		Global.DebugLog("STOP ALL VOICES: T " + Time.frameCount);
	}

	// -------------------- Music management --------------------

	void UpdateMusic()
	{
		// Counts idle seconds only while no music plays; it is not reset here when music resumes.
		if (!Sounds.IsMusicPlaying())
			musicIdleTime += Time.deltaTime;
	}

	/// <summary>
	/// Chooses the next track without playing it and sets the idle counter timeToPlay seconds below
	/// musicInterval; e.g. 30 and 5 give 25.
	/// </summary>
	public void SetNextMusic(string trackName, float timeToPlay)
	{
		lastMusicTrackName = trackName;
		musicIdleTime = musicInterval - timeToPlay;
	}
	
	/// <summary>
	/// Passes a timeToRepeat of 9e9, which leaves the idle counter near -9e9, about 9e9 idle
	/// seconds short of musicInterval.
	/// </summary>
	public void SetMusic(string trackName)
	{
		SetMusic(trackName, 9000000000f);
	}
	
	/// <summary>
	/// Schedules SetMusic(trackName) through Delays after delayTime seconds.
	/// </summary>
	public void SetMusicDelayed(float delayTime, string trackName)
	{
		Delays.Invoke(SetMusic, trackName, delayTime);
	}
	
	public void SetMusic(string trackName, float timeToRepeat)
	{
		// An empty name keeps and replays the previous track; if none has been set, nothing plays,
		// but the idle counter is still reset.
		if (trackName != string.Empty)
			lastMusicTrackName = trackName;
		
		musicIdleTime = musicInterval - timeToRepeat;

		if (lastMusicTrackName != string.Empty)
		{
			Global.DebugLog("Playing music: " + lastMusicTrackName);
			Sounds.Play(lastMusicTrackName);
		}
	}

	public void FadeOutMusic()
	{
		// Sets the cross-fade value before stopping, so the stop uses it.
		Sounds.musicCrossFadeOut = 0.9f;
		Sounds.StopAllMusic();
	}

	// -------------------- Conversation system --------------------

	public void AddConversation(params string[] messages)
	{
		Global.DebugLog("Adding conversation");
		// Refused when more than three tokens are already queued, counting qualifiers and delay
		// values as tokens; e.g. with four tokens left the whole new message is dropped.
		if (conversationList.Count > 3) return;

		foreach (string message in messages)
			conversationList.Add(message);
		
		// Tries to start the first voice at once, which happens only when no voice is active or
		// queued.
		UpdateConversationList();
	}

	// Return false if nothing found
	public bool UpdateConversationList()
	{		
		// Returns true whenever tokens remain, even if it waited this frame. Tokens are "Delay"
		// followed by a number, "Bing" or "Flop" to switch the speaker, or a voice name, and one
		// voice is dispatched per call.
		if (conversationList.Count > 0)
		{
			// Only pop next 'voice' after all voices have played
			if (!sInst.AnyVoicesActiveOrQueued())
			{
				// Conversation queuing
				bool added = false;
				// Example: ["Bing", A, "Delay", "0.5", "Flop", B] sends A to Bing with delay 0; a
				// later call, once voices are idle, reads 0.5, switches to Flop and sends B with a
				// 0.5 second delay.
				do {
					if (conversationList[0] == "Delay")
					{
						conversationList.RemoveAt(0);
						// float.Parse uses the current culture and throws on a non-numeric token,
						// so a "Delay" token must be followed by a number.
						conversationDelay = float.Parse(conversationList[0]);
						conversationList.RemoveAt(0);
					}
					else
					{
						// Bing/Flop qualifier
						if (conversationList[0] == "Bing")
						{
							currentVoiceIsBing = true;
							conversationList.RemoveAt(0);
						}
						// Both qualifiers are tested in turn, so "Bing" directly followed by
						// "Flop" leaves Flop speaking; a qualifier needs a token after it, since
						// indexing an empty list throws.
						if (conversationList[0] == "Flop")
						{
							currentVoiceIsBing = false;
							conversationList.RemoveAt(0);
						}
						
						if (conversationList.Count > 0)
						{
							// PlayBingVoice and PlayFlopVoice do not check the conversation list,
							// unlike the random pickers, so conversation lines are not blocked by
							// their own conversation.
							if (currentVoiceIsBing)
								sInst.PlayBingVoice(conversationList[0], conversationDelay);
							else
								sInst.PlayFlopVoice(conversationList[0], conversationDelay);
							
							conversationList.RemoveAt(0);
							conversationDelay = 0;
							added = true;
						}
					}
					// Fails when the list ends after a "Flop" qualifier or a delay pair, because
					// nothing was dispatched and no tokens remain.
					Global.Assert(added || conversationList.Count > 0, "Failed to parse list correctly");
				}
				while (!added && conversationList.Count > 0);
			}
			
			return true;
		}
		return false;
	}

	public bool AnyConversationActive()
	{
		return (conversationList.Count > 0);
	}
	
	/// <summary>
	/// Unlike IsVoiceLocked, it has no never-played case: a line with lastPlayedTime 0 and interval
	/// 60 is reported playable only once Time.time passes 60. Unregistered names give false.
	/// </summary>
	public bool CanPlayVoiceNow(string testVoice)
	{
		AnimData animData;
		if (audioAnimList.TryGetValue(testVoice, out animData))
		{
			return ((animData.lastPlayedTime + animData.repeatInterval) < Time.time);
		}
		return false;
	}
	
	// Feels a bit lame but its easy and it works
	public class VoiceIntervals
	{
		public string voice;
		public float interval;
		
		public VoiceIntervals(string v, float i)
		{
			voice = v;
			interval = i;
		}
	}
	
	/// <summary>
	/// Per-key repeat overrides applied by SetVoiceIntervals; keys must match registry keys
	/// exactly, including case, or only a warning is logged.
	/// </summary>
	VoiceIntervals[] voiceIntervals = new VoiceIntervals[] {
		new VoiceIntervals("flsSeeWhatUCanDo", 120f),
		new VoiceIntervals("fLSlookTools", 160f),
		new VoiceIntervals("fLSlookTools2", 160f),
		new VoiceIntervals("fLSLots", 80f),
		new VoiceIntervals("ls24MakeShapes", 120f),

	};
	
	void SetVoiceIntervals()
	{
		foreach (VoiceIntervals vInt in voiceIntervals)
		{
			AnimData animData;
			if (audioAnimList.TryGetValue(vInt.voice, out animData))
			{
				animData.repeatInterval = vInt.interval;
			}
			else
				Global.DebugLogWarning("Failed to find interval voice: " + vInt.voice);
		}
	}
	
	/// <summary>
	/// Unlocks every line by zeroing lastPlayedTime; the last sounds are kept, so the repeat guard
	/// still blocks an immediate replay of the same sound.
	/// </summary>
	public void ResetIntervals()
	{
		foreach (KeyValuePair<string, AnimData> anim in audioAnimList)
		{
			anim.Value.lastPlayedTime = 0f;
		}
	}
	
	/// <summary>
	/// Checks in order: any conversation token, a voice group playing while the latest sound is not
	/// minor, then any queued line. refLastVoiceSound is shared, so it describes whichever
	/// character started a sound last.
	/// </summary>
	public bool ImportantSoundPlaying()
	{
		bool found = false;
		string sName = string.Empty;
		if (conversationList.Count > 0)
		{
			sName = "<conv>";
			found = true;
	    }
		else if (Sounds.IsPlaying("Bing") && !IsMinorSound(refLastVoiceSound)) { sName = refLastVoiceSound; found = true; }
		else if (Sounds.IsPlaying("Flop") && !IsMinorSound(refLastVoiceSound)) { sName = refLastVoiceSound; found = true; }
		else found = ((queuedBingAnimName.Length != 0) || (queuedFlopAnimName.Length != 0));

		Global.DebugLogWarning("ImportantSoundPlaying: " + found + "   [" + sName + "]");

		return found;
	}

	// True if any important sounds are playing (e.g. Is the app useable?)
	public bool ImportantFlopSoundPlaying()
	{
		// refLastVoiceSound may belong to Bing if Bing spoke after Flop, so the minor test
		// reflects the latest sound of either character.
		return (Sounds.IsPlaying("Flop") && !IsMinorSound(refLastVoiceSound));
	}
}
