/*
 * Forwards intro milestones to the game manager: the fade start is sent as an event, and the
 * finish hides the intro frame.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour 
{
	public IntroManager()
	{
	}

	// Use this for initialization
	void Start () {
	
	}

	
	public void IntroFadeStart()
	{

		GameManager.sInst.Event_IntroFadeStart();
	}



	public void IntroFinished()
	{
		GameManager.sInst.introFrame.SetActive(false);
	}
	
}
