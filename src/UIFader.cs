/*
 * Drives a full-screen image from a fade value between 0 and 1. SetFader sets the direction,
 * colour and duration, and wakes the component. Update then moves the value each frame, and
 * UpdateVal paints the chosen colour with an alpha read from a curve. IsFinished turns true once
 * Update disables the component at either end.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasRenderer))]
public class UIFader : MonoBehaviour 
{
	public float 		fadeTime;
	private float		currFadeTime;
	private int			fadeDir;
	public AnimationCurve[] fadeStyle;
	public Color[]		colours;
	public int			colourIndex;
	private float		fadeValue;

	public static UIFader 	sInst;

	// Use this for initialization
	void Awake () 
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);

		sInst = this;
		GetComponent<UnityEngine.UI.Image>().color = Color.black;
		fadeValue = 1;
	}

	void Start () 
	{


	}
	
	// Update is called once per frame
	void Update () 
	{
		float dt = Time.deltaTime;
		// The step is capped at 1/15 s, so a 0.5 s hitch during a 1 s fade advances the value by
		// only about 0.067.
		if (dt > 1f/15)
		{
			dt = 1f/15;
		}
		if (fadeDir > 0)
		{
			// Both directions use the time given to the last SetFader call.
			fadeValue += dt/currFadeTime;
			if (fadeValue >= 1)
			{
				fadeValue = 1;
				fadeDir = 0;
				enabled = false;
			}

			UpdateVal();
		}
		else if (fadeDir < 0)
		{
			fadeValue -= dt/currFadeTime;
			if (fadeValue <= 0)
			{
				fadeValue = 0;
				fadeDir = 0;
				enabled = false;
				gameObject.SetActive (false);
			}

			UpdateVal();
		}
		else
		{
			enabled = false;
			gameObject.SetActive (fadeValue != 0);
		}
	
	}

	public static void SetFader (bool fadeOut, int colourIndex, float fadeTime, bool force = false)
	{
		sInst.FullSetFader (fadeOut, colourIndex, fadeTime, force);
	}

	public static void SetFader (bool fadeOut)
	{
		sInst.FullSetFader (fadeOut, 0, sInst.fadeTime, false);
	}

	public void FullSetFader (bool fadeOut, int newColourIndex, float newFadeTime, bool force)
	{
		fadeDir = fadeOut ? 1 : -1;
		colourIndex = newColourIndex;
		currFadeTime = newFadeTime;
		if (force)
		{
			// Without force the fade carries on from the current value, so a reversal mid-fade
			// stays smooth.
			fadeValue = (fadeOut ? 0 : 1);
		}

		gameObject.SetActive (true);
		enabled = true;
	}

	public static bool IsFinished ()
	{
		return !sInst.enabled;
	}

	private void UpdateVal ()
	{
		Color c = colours[colourIndex];
		// A single curve is shared by every colour; otherwise colourIndex must also be valid for
		// fadeStyle.
		c.a = fadeStyle[fadeStyle.Length > 1 ? colourIndex : 0].Evaluate(fadeValue);
		GetComponent<UnityEngine.UI.Image>().color = c;
	}
}
