using UnityEngine;

public class ObjectTracker : MonoBehaviour
{
	public GameObject trackedObject;
	
	// Use this for initialization
	void Start ()
	{


	}
	
	/// <summary>
	/// Follows the object without reparenting. The tracker's local position is cleared first only
	/// when asked.
	/// </summary>
	public void SetFakeParent(GameObject fakeParent, bool zeroLocalPosition = true)
	{
		if(zeroLocalPosition)
		{
			transform.localPosition = Vector3.zero;
		}
		trackedObject = fakeParent;
	}
	
	// Update is called once per frame
	//Was update but now late update.
	void LateUpdate ()
	{
		// This runs in LateUpdate so it copies the target after that frame's movement.
		if ((trackedObject != null))
		{
			transform.position = trackedObject.transform.position;
			transform.rotation = trackedObject.transform.rotation;
		}
		
	}
}
