/*
 * Repeatedly pulses this object's scale: after waiting timeIntervalBefore it plays scaleAnim over
 * duration, then restores the base scale and starts the wait again.
 */
using UnityEngine;

public class PeriodicFX : MonoBehaviour 
{

	public AnimationCurve scaleAnim;
	
	public float scale;
	public float duration;
    public float timeIntervalBefore;

	private float time;
	
	private Vector3 baseScale;

	private void Awake()
	{
		time = 0f;
		baseScale = transform.localScale;
	}
	
    private void Update()
    {
        time += Time.deltaTime;
        if (time >= timeIntervalBefore)
        {
            float fraction = (time - timeIntervalBefore) / duration;
            if (fraction <= 1f)
            {
                // scale stretches the curve's deviation from 1: a curve value of 1.2 with scale
                // 0.5 gives 1 + 0.2 * 0.5 = 1.1.
                float scaleFrac = (scaleAnim.Evaluate(fraction) - 1f) * scale + 1f;
                transform.localScale = new Vector3(scaleFrac * baseScale.x, scaleFrac * baseScale.y, scaleFrac * baseScale.z);
            }
            else
            {
                transform.localScale = baseScale;
                // Subtracts one period instead of zeroing, so any overshoot carries into the next
                // wait.
                time -= (timeIntervalBefore + duration);
            }
        }
    }

    public void Enable(bool enable)
    {
        if (!enable)
        {
            DisableFX();
        }
        else
        {
            this.enabled = true;
        }
    }

    public void DisableFX()
    {
        time = 0f;
        transform.localScale = baseScale;
        this.enabled = false;
    }
}
