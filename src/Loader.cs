/*
 * Drives a loading screen while the Kitchen scene loads additively in the background: a cycling
 * fade across the step sprites, random dust effects, and a blur overlay that eases toward the
 * state set by Blur. Loading starts only after a fixed count of frames. CloseLoader waits for the
 * load to finish, then clears the singleton and sends the pre-change and complete events around
 * destroying this object.
 */
using UnityEngine;
using System.Collections;
using com.draritec.lib;

public class Loader : MonoBehaviour {

    public SpriteRenderer[] loaderSteps;
	public SpriteRenderer blurOverlay;
    public AnimationCurve stepAnim;

    public GameObject mainSet;
    public GameObject[] dust;
	
	public float blurSpeed = 4f;

    public bool useDust;

    private int frameStart = 40;

    private AsyncOperation async;
    private float step;
    private float stateTime;
    private int frames;
    private float dustTime;
    private float alpha;
	private bool showBlur;

    public static Loader sInst;

	private void Awake()
	{
		sInst = this;
        DevPanel.showOnHoldingFourFingers = false;
        DevPanel.showOnHoldingSettingsButton = false;
        DevPanel.showOnControlSlash = false;
		UnityAnalyticsIntegration.Init();
		dustTime = Time.unscaledTime + 2f;
	}

	void Update () {
		stateTime += Time.deltaTime;
		
		// Each frame adds at least 0.05 and at most 0.1 whatever the frame time, so one cycle
		// takes 10 to 20 frames.
		step = (step + Mathf.Clamp(Time.deltaTime, 0.05f, 0.1f)) % 1f;
		
		for(int i = 0; i < loaderSteps.Length; i++)
		{
			Color lpCol = loaderSteps[i].color;
			// Each sprite's curve input is offset by its share of the cycle: with 4 steps and step
			// 0.25, sprite 1 reads (0.75 + 0.25) % 1 = 0.
			lpCol.a = stepAnim.Evaluate((1-step + (float)i/(float)loaderSteps.Length) % 1);
			loaderSteps[i].color = lpCol;
		}

        if (frames < frameStart)
        {
            ++frames;
            if (frames == frameStart)
            {
                // Runs once, on the frame the counter reaches frameStart; after that frames stops
                // counting.
                async = Application.LoadLevelAdditiveAsync("Kitchen");
            }
        }
        if (dustTime < Time.unscaledTime && useDust)
        {
            // Starts at a random slot and scans circularly for the first inactive dust object; if
            // all of them are active, none is shown.
            int rng = Random.Range(0, dust.Length);
            for (int i = 0; i < dust.Length; i++)
            {
                if (!dust[rng].activeSelf)
                {
                    dust[rng].SetActive(true);
                    break;
                }
                rng = (rng + 1) % dust.Length;
            }
            dustTime = Time.unscaledTime + Random.Range(0.5f, 1.5f);
        }
		
		if(showBlur)
		{
			if(alpha < 1f)
			{
				alpha += Time.deltaTime*blurSpeed;
				if(alpha >= 1f)
					alpha = 1f;
				blurOverlay.color = new Color(blurOverlay.color.r, blurOverlay.color.g, blurOverlay.color.b, alpha);
			}
		}
		else
		{
			if(alpha > 0f)
			{
				alpha -= Time.deltaTime*blurSpeed;
				if(alpha <= 0f)
					alpha = 0f;
				blurOverlay.color = new Color(blurOverlay.color.r, blurOverlay.color.g, blurOverlay.color.b, alpha);
			}
		}
	}

	public void Blur(bool blur)
	{
		showBlur = blur;
	}

    public void StopLoader()
    {
        // Pushes the next dust time far into the future so no more dust appears.
        dustTime += 1E9f;
        for (int i = 0; i < loaderSteps.Length; i++)
        {
            loaderSteps[i].gameObject.SetActive(false);
        }
    }

    public IEnumerator CloseLoader()
    {
        while (async == null || !async.isDone)
        {
            yield return null;
        }
		sInst = null;
		Events.Send("transition_pre_scene_change");
		GameObject.Destroy(this.gameObject);
		Events.Send("transition_complete");
    }
}
