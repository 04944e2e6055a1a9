using UnityEngine;

/// <summary>
/// Class for the touchless controller.
/// We are just dealing with Weltadex and Ezzi here.
/// All the static variables works as global variables.
/// </summary>
[System.Serializable]
public class WeltadexTouchless : MonoBehaviour
{
	/// <summary>
	/// if set to <c>true</c>(mobile platform) the touchless controller is set off.
	/// if set to <c>false</c>(not mobile platform) the touchless controller will be on.
	/// </summary>
	[System.NonSerialized]
	public static bool mobilePlatform;
	/// <summary>
	/// The controller.
	/// Creates an instance for the game controller when the controller doesn't exist.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexTouchless controller;
	/// <summary>
	/// if set to <c>true</c>(debug) all debug logs will show up in the console.
	/// if set to <c>false</c>(not debug) the debug logs will be muted.
	/// </summary>
	[System.NonSerialized]
	public static bool debug;
	/// <summary>
	/// This is used only when the "debug" PlayerPrefs key is empty or missing.
	/// </summary>
	public bool _debug;
	/// <summary>
	/// if set to <c>true</c>(warnings) the warnings logs will show.
	/// </summary>
	[System.NonSerialized]
	public static bool warnings;
	/// <summary>
	/// The warnings bool will be set automatically if debug is turned on.
	/// </summary>
	public bool _warnings;
	/// <summary>
	/// The action board.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexTouchlessActionBoard actionBoard;
	public WeltadexTouchlessActionBoard _actionBoard;
	/// <summary>
	/// The interface.
	/// </summary>
	[System.NonSerialized]
	public static GameObject _interface;
	public GameObject __interface;
	/// <summary>
	/// The calibration precedure is shown only once when this bool is set to true.
	/// </summary>
	[System.NonSerialized]
	public static bool calibratedOnce;
	/// <summary>
	/// if set to <c>true</c>(active) the touchless controller is active.
	/// if set to <c>false</c>(not active) the touchless controller is inactive.
	/// </summary>
	[System.NonSerialized]
	private static bool _active;

	
	/// <summary>
	/// Awake mod to setup the static variables.
	/// </summary>
	public void Awake()
		{ setStaticVars(); }

	/// <summary>
	/// Setup the static variables once Awake is called.
	/// </summary>
	public void setStaticVars()
	{
		WeltadexTouchless.controller = this;

		// A stored preference overrides the inspector values and turns on both debug and warnings.
		// Convert.ToBoolean throws FormatException on text other than "true" or "false".
		if(!string.IsNullOrEmpty(PlayerPrefs.GetString("debug")))
		{
			WeltadexTouchless.debug = System.Convert.ToBoolean(PlayerPrefs.GetString("debug"));
			WeltadexTouchless.warnings = System.Convert.ToBoolean(PlayerPrefs.GetString("debug"));
		}
		else
		{
			WeltadexTouchless.debug = _debug;
			WeltadexTouchless.warnings = _warnings;
		}
		
		WeltadexTouchless.actionBoard = _actionBoard;
		WeltadexTouchless._interface = __interface;	
		 
		// This runs in Awake, so controller is already set here, and setActive does not load a
		// second copy. The state asked for before the load is kept.
		setActive(_active);
	}

	// Important while switching between scenes.
	public void Start()
		{ DontDestroyOnLoad(transform.gameObject); }
		
	// Called each frame.
	public void Update()
	{	
	}

	/// <summary>
	/// Sets the touchless controller active or inactive.
	/// Creates an instance of WeltadexTouchless when none exists.
	/// Does nothing on a mobile platform.
	/// </summary>
	/// <param name="value">Active</param>
	public static void setActive(bool value)
	{
		// On mobile nothing happens, and _active keeps its previous value.
		if(!mobilePlatform)
		{
			_active = value;
				
			if(!controller)
			{	
				// When no instance exists yet, the prefab is loaded from Resources, and the load
				// must find a WeltadexTouchless there. The prefab's own Awake then assigns controller
				// again to its instance.
				controller = (WeltadexTouchless)Instantiate(Resources.Load("_gameTouchlessController", typeof(WeltadexTouchless)));
				controller.gameObject.name = "_gameTouchlessController";
			}	

			// Deactivating the object stops its Update, but the static fields and methods stay
			// usable.
			controller.gameObject.SetActive(_active);
		}
	}
	
	/// <summary>
	/// Gets whether the touchless controller is active. 
	/// Readonly.
	/// </summary>
	/// <value>Is active</value>
	public static bool isActive { get { return _active; } }
	
	/// <summary>
	/// Sets the menu touchless effect active if not syetem is mobile and if action board is not null.
	/// </summary>
	/// <param name="value">Active</param>
	public static void activateMenuTouchlessEffect(bool value)
	{
		// Beyond being non-null, the actionBoard instance is not used; only a static field is set.
		if(!mobilePlatform && actionBoard)
			WeltadexTouchlessActionBoard.useMenuTouchless = value;
	}
	
	/// <summary>
	/// Activates the controller input if not system is mobile and action board not is null.
	/// </summary>
	/// <param name="value">Active</param>
	public static void activateControllerInput(bool value)
	{
		if(!mobilePlatform && actionBoard)
		{
			// One value drives both gestures and left-hand use together.
			WeltadexTouchlessActionBoard.useGestures = value;
			WeltadexTouchlessActionBoard.useLeftHand = value;
			actionBoard.resetShowMenuIn();
		}
	}
	
	/// <summary>
	/// Debug a log.
	/// Only once if debug is set to true make it to call the Debug.Log function.
	/// </summary>
	/// <param name="str">String</param>
	public static void debugLog(string str)
	{
		// Because this uses print, the output goes through Debug.Log.
		if(debug)
			print("WeltadexTouchless: " + str);
	}
	
	/// <summary>
	/// Warnings the log.
	/// Only once if debug is set to true make it to call the Warning.Log function.
	/// </summary>
	/// <param name="str">String</param>
	public static void warningLog(string str)
	{
		if(warnings)
			Debug.LogWarning("WeltadexTouchless Warning: " + str);
	}
}
