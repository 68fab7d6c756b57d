/*
 * Switches an object between an unselected and a selected look using its child objects
 * mainSelection and shadowOverlay. Init finds both children, puts the shadow at a fixed offset,
 * sets the sorting layers of both children and starts unselected. Selected runs Init again if
 * mainSelection is still null, so a call that comes before Awake still has the children.
 */
using UnityEngine;
using com.draritec.lib;

public class Wub : MonoBehaviour {
	GameObject mainSelection;
	GameObject shadowOverlay;
	
	public Material[] mainSelectionStates;
	public Material[] mainSelectionGlowStates;
	public Material[] borderSelectionStates;
	
	readonly Vector3 shadowOffset = new Vector3(0.04f, 0.04f, 0.002f);
	
	void Awake() {
		Init();
	}
	
	void Init() {
		mainSelection = gameObject.FindChild("mainSelection");
		Global.Assert(mainSelection != null, "No mainSelection");
		
		shadowOverlay = gameObject.FindChild("shadowOverlay");
		Global.Assert(shadowOverlay != null, "No shadowOverlay");
		
		shadowOverlay.transform.localPosition = shadowOffset;
		
		shadowOverlay.transform.localPosition = shadowOffset;
		
		mainSelection.renderer.sortingLayerName = "Wub";
		shadowOverlay.renderer.sortingLayerName = "WubShadow";
		
		Selected(false);
	}
	
	public void Selected(bool selected) {
		if(mainSelection == null) {
			Init();
		}
		
		if(selected) {
			// When selected, x and y double to 0.08 while z stays at 0.002.
			shadowOverlay.transform.localPosition = new Vector3(shadowOffset.x * 2, shadowOffset.y * 2, shadowOffset.z);
		} else {
			shadowOverlay.transform.localPosition = shadowOffset;
		}
		
	    // Copies the material array, fills slots 0 to 2 from index 1 when selected or index 0
	    // otherwise, then assigns it back. Each state array needs two entries and the renderer
	    // needs three materials.
	    Material[] materials = mainSelection.renderer.materials;
	    materials[0] = borderSelectionStates[selected? 1 : 0];
		materials[1] = mainSelectionStates[selected? 1 : 0];
	    materials[2] = mainSelectionGlowStates[selected? 1 : 0];
		mainSelection.renderer.materials = materials;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
