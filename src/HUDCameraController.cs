/*
 * Each frame fits this camera's pixel viewport to a UI element, using its anchorMax point, shifted
 * by anchoredPosition, as the viewport's top-right corner.
 */
using UnityEngine;

public class HUDCameraController : MonoBehaviour {

	public RectTransform UICopyTarget;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Rect newRect = new Rect();
		
		Vector2 AnchorMax = UICopyTarget.anchorMax;
		
		// With anchorMax (1,1) on a 1920x1080 screen, size (400,300) and no offset, the viewport
		// is (1520, 780, 400, 300).
		newRect.x = AnchorMax.x * Screen.width - UICopyTarget.sizeDelta.x + UICopyTarget.anchoredPosition.x;
		newRect.y = AnchorMax.y * Screen.height - UICopyTarget.sizeDelta.y + UICopyTarget.anchoredPosition.y;
		newRect.width = UICopyTarget.sizeDelta.x;
		newRect.height = UICopyTarget.sizeDelta.y;
		
		camera.pixelRect = newRect;
	}
}
