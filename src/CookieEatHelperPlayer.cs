/*
 * Plays crumbs on each bite and has Bing comment half the time. FinishEating reports the end of
 * eating to GameManager.
 */
using UnityEngine;

public class CookieEatHelperPlayer : MonoBehaviour
{
	public ParticleSystem crumbs;

	public void Bite()
	{
		crumbs.Play ();
	}

	public void BingEatComment()
	{
		if (Global.RandomPercentage (50))
		{
			VoiceData.sInst.PlayBingVoices (new string[]{"lsYumYumYum"});
		}
	}

	public void FinishEating()
	{
		GameManager.sInst.Event_FinishEating ();
	}
}
