using UnityEngine;

public class CollisionTester : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnCollisionStay(Collision colInfo)
	{
		// Draws one unit forward from the first contact point each physics step while contact
		// lasts.
		Debug.DrawLine(colInfo.contacts[0].point, colInfo.contacts[0].point+Vector3.forward, Color.red);
	}
	
	void OnTriggerStay(Collider colInfo)
	{
		// Draws a green line to each overlapping trigger.
		Debug.DrawLine(this.gameObject.transform.position, colInfo.gameObject.transform.position, Color.green);	
	}
}
