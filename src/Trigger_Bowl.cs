/*
 * Passes two calls on to the GameManager singleton and adds no logic of its own.
 */
using UnityEngine;

public class Trigger_Bowl : MonoBehaviour {
	public void Event_DoughAdded() {
		GameManager.sInst.Event_DoughAdded();
	}

	public void Event_DoughReadyToPlay() {
		GameManager.sInst.DoughReadyToPlay();
	}
}
