/*
 * Each method forwards one step of the take-cookie sequence to the GameManager singleton and holds
 * no state of its own.
 */
using UnityEngine;

public class CookieCutterEvents : MonoBehaviour
{
	public void TakeCookie()
	{
		GameManager.sInst.TakeCookieOut ();
	}

	public void TakeCookieLookAtTray()
	{
		GameManager.sInst.TakeCookieLookAtTarget ();
	}

	public void TakeCookieLookAtTable()
	{
		GameManager.sInst.TakeCookieFinishedViewing ();
	}

	public void TakeCookieOnTray()
	{
		GameManager.sInst.TakeCookieOnTarget ();
	}

	public void TakeCookieFinished()
	{
		GameManager.sInst.TakeCookieFinished ();
	}

	public void TakeCookieRemoved()
	{
		GameManager.sInst.TakeCookieRemoved ();
	}
}
