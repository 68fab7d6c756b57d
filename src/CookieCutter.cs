/*
 * Fades a cookie-cutter button, its shadow and its icon in or out through their ObjectFader
 * components. When the button is shown it also recolours the button's second and third materials.
 * SetVisibility also raises or clears a rolling-pin alert on the tool HUD. The two-argument
 * SetVisibility forces everything hidden whenever thinCuttable is false, so the alert and the
 * hidden button always go together.
 */
using UnityEngine;

public class CookieCutter : MonoBehaviour
{
	public GameObject buttonCol;
	public GameObject buttonIcon;
	public GameObject buttonIconAux;
	public GameObject shadow;
	public Vector3 offset;

	readonly Color baseMainCol = new Color32 (255, 255, 255, 255);
	readonly Color baseEdgeCol = new Color32 (240, 240, 240, 255);

	/// <summary>
	/// This orange pair is used only by SetVisibilityOld, when the dough is not thin enough to cut.
	/// </summary>
	readonly Color auxMainCol = new Color32 (241, 145, 0, 255);
	readonly Color auxEdgeCol = new Color32 (195, 118, 0, 255);

	public void SetVisibility(bool visible)
	{
		SetVisibility (visible, true);
	}

	public void SetVisibility(bool visible, bool thinCuttable)
	{
		// A call with visible true and thinCuttable false still fades everything out and shows the
		// rolling-pin alert.
		if (!thinCuttable)
		{
			visible = false;
		}

		buttonCol.GetComponent<ObjectFader>().Fade(visible);
		shadow.GetComponent<ObjectFader>().Fade(visible);

		if (visible)
		{
			// The tint is applied only when showing, so a button that is fading out keeps whatever
			// colours it had.
			Global.SetColourKeepAlpha(buttonCol.renderer.materials[1], baseMainCol);
			Global.SetColourKeepAlpha(buttonCol.renderer.materials[2], baseEdgeCol);
		}

		buttonIcon.GetComponent<ObjectFader>().Fade(visible);

		ToolHUDManager.sInst.ShowAlert_RollingPin(!thinCuttable);
	}

	public void SetVisibilityOld(bool visible, bool thinCuttable)
	{
		buttonCol.GetComponent<ObjectFader>().Fade(visible);
		shadow.GetComponent<ObjectFader>().Fade(visible);

		// This is read after the Fade calls above, so it reflects the fade they just started.
		bool cutterActive = buttonCol.GetComponent<ObjectFader>().IsFading();

		if (thinCuttable)
		{
			if (visible)
			{
				Global.SetColourKeepAlpha(buttonCol.renderer.materials[1], baseMainCol);
				Global.SetColourKeepAlpha(buttonCol.renderer.materials[2], baseEdgeCol);
			}

			buttonIcon.GetComponent<ObjectFader>().FadeInstant(visible, !cutterActive);
			buttonIconAux.GetComponent<ObjectFader>().FadeInstant(false, !cutterActive);
		}
		else
		{
			if (visible)
			{
				Global.SetColourKeepAlpha(buttonCol.renderer.materials[1], auxMainCol);
				Global.SetColourKeepAlpha(buttonCol.renderer.materials[2],  auxEdgeCol);
			}
			
			buttonIconAux.GetComponent<ObjectFader>().FadeInstant(visible, !cutterActive);
			buttonIcon.GetComponent<ObjectFader>().FadeInstant(false, !cutterActive);
		}
	}
}
