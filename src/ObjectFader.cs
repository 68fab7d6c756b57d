/*
 * Fades the alpha of the materials on the target objects, or on this object when none are given,
 * between hidden and shown. It scales each material's original alpha by a shared 0-to-1 value.
 * Fade sets a direction, and Update steps the value by deltaTime over fadeTime. On reaching 0 or
 * 1, FinishFade deactivates a hidden object, fires d_onFadeOut and disables this component. When
 * materialSwap is set, index 1 is used during fades and index 0 once the object is fully shown.
 */
using UnityEngine;

public class ObjectFader : MonoBehaviour 
{
    public Material[] materialSwap;
    public GameObject[] targetObject;
	
	public float fadeTime = 0.2f;
	
	private bool initialised = false;
	
	private float[][] baseFade;
	
	private int fadeDir;
	private float fadeVal;
	
	public delegate void OnFadeOut();
	public OnFadeOut d_onFadeOut;
	
	void Awake()
	{
		if(!initialised)
			Init();
	}
	
	private void Init()
	{
		// Init runs on the first Awake and leaves the object inactive, so it starts hidden with
		// fadeVal 0.
		gameObject.SetActive(false);//The first time gets initialised...
		
		if(targetObject.Length == 0)//Use current gameob
		{
			targetObject = new GameObject[1];
			targetObject[0] = this.gameObject;
		}
		if(targetObject.Length > 0)
		{
			baseFade = new float[targetObject.Length][];
			for(int i = 0; i < targetObject.Length; i++)
			{
				baseFade[i] = new float[targetObject[i].renderer.materials.Length];
				for(int j = 0; j < targetObject[i].renderer.materials.Length; j++)
				{
					if(targetObject[i].renderer.materials[j].HasProperty("_Color"))//Requires colour property
					{
						// Materials without _Color keep 0 here and are skipped when colours are
						// updated.
						baseFade[i][j] = targetObject[i].renderer.materials[j].color.a;
					}
				}
			}
		}
		
		if(materialSwap.Length > 0)
		{
			foreach(GameObject targ in targetObject)
			{
				targ.renderer.material = materialSwap[1];//FadeIn mode
				Color col = targ.renderer.material.color;
				col.a = fadeVal;
				targ.renderer.material.color = col;
			}
		}
		
		initialised = true;
	}

	// Update is called once per frame
	void Update () 
	{
		UpdateFade();
	}
	
	private void UpdateColour()
	{
		if(!initialised)
			Init();
		
		for(int i = 0; i < targetObject.Length; i++)
		{
			for(int j = 0; j < targetObject[i].renderer.materials.Length; j++)
			{
				if(targetObject[i].renderer.materials[j].HasProperty("_Color"))
				{
					Color col = targetObject[i].renderer.materials[j].color;
					// Scales the alpha recorded at Init, so a material that started at 0.5 reaches
					// 0.5, not 1, when fully shown.
					col.a = fadeVal*baseFade[i][j];
					targetObject[i].renderer.materials[j].color = col;
				}
			}
		}
	}
		
	private void UpdateFade()
	{
		if(fadeDir != 0)
		{
			// With fadeTime 0.2 at 60 frames a second, each step adds about 0.083, so a full fade
			// takes about 12 frames.
			fadeVal += fadeDir*Time.deltaTime/fadeTime;
			UpdateColour();
		
			if(fadeDir < 0 && fadeVal <= 0)
			{
				fadeVal = 0f;
				FinishFade();
			}
			
			if(fadeDir > 0 && fadeVal >= 1)
			{
				fadeVal = 1f;
				FinishFade();
			}
		}
	}
	
    private void FinishFade()
    {
        // Runs for both fade directions despite the callback's name; only a fully hidden object is
        // deactivated.
        gameObject.SetActive(fadeVal > 0);
        UpdateColour();
		
		if(materialSwap.Length > 0)
		{
			if(fadeVal >= 1)
			{
				foreach(GameObject targ in targetObject)
				{
					targ.renderer.material = materialSwap[0];//Show mode, faster but not transparent...
				}
			}
		}
        
        fadeDir = 0;
        if (d_onFadeOut != null)
        {
            d_onFadeOut();
        }
        this.enabled = false;
    }
	
	public void ForceVisible(bool visible)
	{
		fadeVal = visible ? 1 : 0;
		fadeDir = 0;//Skip fading
		this.enabled = visible;
		gameObject.SetActive(visible);
		UpdateColour();
	}
	public void Fade(bool fadeIn, bool force)
	{
		if(force)
			ForceVisible(!fadeIn);
		
		Fade(fadeIn);
	}
	
	public void FadeInstant(bool fadeIn, bool instant)
	{
		if(instant)
		{
			// A shown object must still finish, even once its own fade has completed.
			if(fadeVal > 0)
				this.enabled = true;
			// Jumps straight to the end value, so the following Fade call can finish without
			// stepping.
			fadeVal = fadeIn ? 1 : 0;
		}
		
		Fade(fadeIn);
	}
	
	public void Fade(bool fadeIn)
	{
        if (fadeIn)
        {
            if (fadeVal == 1)
            {
                FinishFade();
                return;
            }
            else
            {
				Global.DebugLog("    >>> FADE: "+fadeIn);
                if (materialSwap.Length > 0)//Swap early, need shadows etc to be correct
                {
                    foreach (GameObject targ in targetObject)
                    {
                        targ.renderer.material = materialSwap[1];//FadeIn mode
                    }
                }

                fadeDir = 1;
                // Applies the first step immediately, before the object is activated.
                UpdateFade();
                if (!gameObject.activeSelf)
                    gameObject.SetActive(true);
            }
        }
        else
        {
            if (fadeVal == 0)
            {
                // Already invisible: finishes only if a fade was still running or an instant fade
                // has just hidden it, so the callback is not sent again.
                if (this.enabled)
                {
                    FinishFade();
                }
                return;
            }
            else
            {
				Global.DebugLog("    >>> FADE: "+fadeIn);
                if (materialSwap.Length > 0)
                {
                    foreach (GameObject targ in targetObject)
                    {
                        targ.renderer.material = materialSwap[1];//Swap later so it fades out before becoming transparent
                    }
                }                
                fadeDir = -1;
            }
        }
		
		// Reached only when a fade has started; re-enables Update so it can step the fade.
		this.enabled = true;
	}
	
	public bool IsFading()
	{
        return fadeDir != 0;
	}
}
