/*
 * On start, moves this object to the chosen screen corner as seen by refCamera, placed zDepth
 * units in front of the camera.
 */
using UnityEngine;

public class PositionHUD : MonoBehaviour
{
	public const float zDepth = 10f;

	public enum eAnchorPosition
	{
		EAP_TOP_LEFT,
		EAP_TOP_RIGHT,
		EAP_BOTTOM_LEFT,
		EAP_BOTTOM_RIGHT,
	}

	public Camera refCamera;

	public eAnchorPosition anchorPosition;

	// Use this for initialization
	void Start () {
		Vector3 camPos = Vector3.zero;
		switch(anchorPosition)
		{
			case eAnchorPosition.EAP_TOP_LEFT:
			camPos = new Vector3(0,Screen.height,zDepth);
			break;
			
			case eAnchorPosition.EAP_TOP_RIGHT:
			camPos = new Vector3(Screen.width,Screen.height,zDepth);
			break;
			
			case eAnchorPosition.EAP_BOTTOM_LEFT:
			camPos = new Vector3(0,0,zDepth);
			break;
			
			case eAnchorPosition.EAP_BOTTOM_RIGHT:
			default:
			camPos = new Vector3(Screen.width,0,zDepth);
			break;
		}
		
		// Screen coordinates start at the bottom-left, so top corners use Screen.height; z is the
		// distance from the camera.
		transform.position = refCamera.ScreenToWorldPoint(camPos);
	}
}
