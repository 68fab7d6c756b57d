using UnityEngine;

/// <summary>
/// Shows a HUD button as picked or not, with the selected and unselected looks of its Wub.
/// </summary>
public class ButtonSelectorController : Wub {

	public void Set(bool selected) {
		Selected(selected);
	}

	/// <summary>
	/// Picked when it is this button.
	/// </summary>
	public void Set(GameObject picked) {
		Set(picked == gameObject);
	}
}
