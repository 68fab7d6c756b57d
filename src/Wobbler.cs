/*
 * Rocks the object around its starting rotation, with each axis following its own sine wave of
 * given rate and amplitude.
 */
using UnityEngine;


public class Wobbler : MonoBehaviour {

	public Vector3 wobbleScale;
	public Vector3 wobbleRate;
	public bool randomWobble = false;
	
	Quaternion baseRotation;

	// Use this for initialization
	void Start () {
		baseRotation = transform.rotation;
		if( randomWobble ) {
			// With randomWobble, both vectors are replaced, so only z wobbles, with amplitude and
			// rate each between 1.5 and 3.
			wobbleScale = new Vector3( 0f, 0f, UnityEngine.Random.Range( 1.5f, 3f ));		
			wobbleRate = new Vector3( 0f, 0f, UnityEngine.Random.Range( 1.5f, 3f ));			
		}
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 euler = Vector3.zero;
		for( int i=0; i<3; i++ ) {
			// With rate 2, scale 3 and a time of 0.5, this gives sin(1)*3, about 2.52 degrees.
			euler[i] = Mathf.Sin( wobbleRate[i] * Time.time ) * wobbleScale[i];
		}
		
		transform.rotation = baseRotation * Quaternion.Euler( euler );	
	}
}
