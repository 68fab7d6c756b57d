using UnityEngine;

public class StartParticles : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {

		// Playback restarts each time the object is enabled, and a ParticleSystem must be present.
		GetComponent<ParticleSystem>().Play();
	}
}
