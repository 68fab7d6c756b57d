/*
 * Forwards start and stop calls to the Shaker singleton.
 */
using UnityEngine;

public class ShakerTrigger : MonoBehaviour 
{
	public void StartShaking()
	{
		Shaker.sInst.ShakeStart();
	}

	public void StopShake()
	{
		Shaker.sInst.ShakeStop();
	}
}
