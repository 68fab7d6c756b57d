/*
 * Holds intro sequence handlers: pulling the camera back to the full view with 0.25, putting Bing
 * into its startup state, and stopping all voices before a greeting.
 */
using UnityEngine;

public class FlourIntroManager : MonoBehaviour {

	#region EventCallBacks

	public void Event_PullBackCamera()
	{
		CameraSystem.sInst.SetCameraTarget( CameraSystem.eCameraTarget.ECT_FULL, 0.25f);	
	}

	public void IntroFlourDot()
	{
		BingAnimationManager.sInst.SetState( BingAnimationManager.eBingState.EBS_STARTUP_M);
	}

	public void IntroWelcomeVoice()
	{
		VoiceData.sInst.StopAllVoices(false);
		// Range with int arguments excludes the upper bound, so it yields 0 or 1, which gives Bing
		// or Flop the greeting with even odds.
		if (UnityEngine.Random.Range( 0, 2) == 0)        
			VoiceData.sInst.PlayBingVoices( new string [] { "ls1Hello" });	
        else
            VoiceData.sInst.PlayFlopVoices(new string[] { "fLSHello", "fLSHello1" });

	}


	#endregion
}
