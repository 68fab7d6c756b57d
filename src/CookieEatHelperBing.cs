/*
 * Drives Bing eating a cookie: each bite hides one cookie part and plays crumbs, and Reset
 * reactivates every part for the next cookie. The voice methods play lines through VoiceData, some
 * of them only by random chance.
 */
using UnityEngine;

public class CookieEatHelperBing : MonoBehaviour
{
	public ParticleSystem bingCrumbs;

	public GameObject[] bingCookieParts;

	public void Reset()
	{
		foreach (GameObject bingPart in bingCookieParts)
		{
			bingPart.SetActive(true);
		}
	}

	public void BingBite(int index)
	{
		// The index must lie within bingCookieParts, and a hidden part stays hidden until Reset.
		bingCookieParts[index].SetActive(false);
		bingCrumbs.Play ();
	}

	public void BingYum()
	{
		if (Global.RandomPercentage (60))
		{
			VoiceData.sInst.PlayBingVoices (new string[]{"bLSYummyDel", "ls95YummyFlop", "bLSEating12","bLSEating21"});
		}
	}

	public void BingFinishedEating()
	{
		VoiceData.sInst.PlayBingVoices (new string[]{"lsYumYumYum"});
	}

	/// <summary>
	/// Stage 0 plays a line half the time; any other stage always chuckles.
	/// </summary>
	public void FlopEatReaction(int stage)
	{
		if (stage == 0)
		{
			if (Global.RandomPercentage (50))
			{
				VoiceData.sInst.PlayFlopVoiceFinal ("fLSOh");
			}
		}
		else
		{
			VoiceData.sInst.PlayFlopVoiceFinal ("fLSChuckle5");
		}
	}
}
