/*
 * A component whose public methods forward an animation name to the shared VoiceData instance,
 * adding fixed second arguments.
 */
using UnityEngine;

public class VoiceDataHelper : MonoBehaviour {
	public void PlayBingVoice(string animName) {
		VoiceData.sInst.PlayBingVoice(animName, -1);
	}
	
	public void PlayFlopVoice(string animName) {
		VoiceData.sInst.PlayFlopVoice(animName, -1);
	}
	
	public void PlayFlopVoiceFinal(string animName) {
		VoiceData.sInst.PlayFlopVoiceFinalPlay(animName, true);
	}
}
