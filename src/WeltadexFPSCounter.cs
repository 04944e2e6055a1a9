using System;

[Serializable]
public class WeltadexFPSCounter : UnityEngine.MonoBehaviour
{
	public bool debug = true;
	public float updateInterval = 0.5f;
	
	private float accum; // FPS accumulated over the interval
	private int frames; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private string fps = string.Empty;
	
	private WeltadexGame gameController;

	public virtual void Awake()
	{
		// A non-empty "debug" preference overrides the inspector value. It must parse as a boolean
		// string, or Convert throws.
		if (!String.IsNullOrEmpty(UnityEngine.PlayerPrefs.GetString("debug"))) debug = Convert.ToBoolean(UnityEngine.PlayerPrefs.GetString("debug"));
	}

	public virtual void Start()
	{
		timeleft = updateInterval;
		gameController = (WeltadexGame) GetComponent(typeof(WeltadexGame));
	}
	
	public virtual void Update()
	{
		if (debug)
		{
			timeleft -= UnityEngine.Time.deltaTime;
			// Each frame adds its instantaneous FPS, scaled by timeScale. The average over frames
			// is shown, so 30 frames summing to 1800 gives "60.00".
			accum += UnityEngine.Time.timeScale/UnityEngine.Time.deltaTime;
			++frames;
			
			// Interval ended - update displayed value and start new interval
			if( timeleft <= 0.0 )
			{
				// display two fractional digits (f2 format)
				fps = string.Empty + (accum/frames).ToString("f2");
				timeleft = updateInterval;
				accum = 0f;
				frames = 0;
			}
		}
	}
	
    public virtual void OnGUI()
    {
        if (debug)
        {
			UnityEngine.GUI.Box(new UnityEngine.Rect(220,10,100,20), "FPS: " + fps);
        }
        else
        {
        	// This branch runs only when debug is false, so its && debug condition is never true
        	// and nothing is drawn.
        	if (gameController == null && debug) UnityEngine.GUI.Box(new UnityEngine.Rect(10,10,100,20), "FPS: " + fps);
        }
    }
    
	public virtual void Main()
	{}
}
