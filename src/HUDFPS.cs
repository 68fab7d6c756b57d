using UnityEngine;
	
/// <summary>
/// Shows the average FPS over each updateInterval, coloured red below 10, yellow below 30 and green
/// otherwise.
/// </summary>
public class HUDFPS: MonoBehaviour {
    public float updateInterval = 0.5f;

    private float accum = 0;
    // FPS accumulated over the interval
    private int frames = 0;
    // Frames drawn over the interval
    private float timeleft;
    // Left time for current interval
    private string fpsText;
    private Color fpsColor;
	
    // Use this for initialization
    void Start () {
        timeleft = updateInterval;
    }
	
    // Update is called once per frame
    void Update () {
        timeleft -= Time.deltaTime;
        // Adds the per-frame rate scaled by timeScale, so a paused or slowed game reads lower; the
        // interval average is accum/frames.
        accum += Time.timeScale / Time.deltaTime;
        ++frames; 
		
        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0) {
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			fpsText = string.Format("{0:F2} FPS", fps);
            
			//Set the color
			if(fps < 10)
				fpsColor = Color.red;
			else if(fps < 30)
				fpsColor = Color.yellow;
			else
				fpsColor = Color.green;
			 
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
	
	void OnGUI()
	{
		GUI.color = fpsColor;
		
		// The label rect is in 1920x1080 layout units, scaled by Global.OnGUIScale.
		Global.OnGUIScale();
		
		GUI.Label(new Rect(400, 0, 100, 50), fpsText);
        
		Global.OnGUIScaleEnd();
	}
}
