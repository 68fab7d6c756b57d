/*
 * Forwards decorating steps to the BingCookieManager singleton and plays the sprinkle particles.
 * DecoSetVoice plays its Bing line only when no Bing voice is already active.
 */
using UnityEngine;

public class DecoratingEvents : MonoBehaviour
{
	public ParticleSystem sprinkler;

	public void AddIcing()
	{
		BingCookieManager.sInst.AddIcing ();
	}

	public void ShakeSprinkles()
	{
		sprinkler.Play ();
	}

	public void AddSprinkles()
	{
		BingCookieManager.sInst.AddSprinkles ();
	}

	public void AddDecorations()
	{
		BingCookieManager.sInst.AddDecorations ();
	}

	public void DecoSetResponse(int step)
	{
		BingCookieManager.sInst.DecoSetResponse (step);
	}

	public void DecoSetVoice()
	{
		if (!VoiceData.sInst.IsBingVoiceActive())
		{
			VoiceData.sInst.PlayBingVoices (new string[]{"ls67OneThere"});
		}
	}
}
