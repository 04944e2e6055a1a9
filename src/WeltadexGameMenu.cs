////////////////
// STATE CODE //
////////////////////////////////////////////////////////////////////////////////////////////////////

using System;
using UnityEngine;
using RAIN.Core;
using RAIN.Action;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the menu's UI controls that setSettings fills from PlayerPrefs; each slider or checkbox
/// mirrors the stored key of the same name.
/// </summary>
[Serializable]
public class MenuSettings
{	
	public UISlider leapSensitivity;
	public UISlider touchstickSensitivity;
	public UICheckbox gyro;
	public UISlider difficulty;
	public UICheckbox dynamicDifficulty;
	public UICheckbox autoAim;
	public UICheckbox debug;
	public UICheckbox godMode;
	public UICheckbox demo;
}

[Serializable]
public partial class WeltadexGameMenu : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake; loadLevel and the static helpers reach the menu through it, so Awake must have
	/// run before they are used.
	/// </summary>
	[NonSerialized]
	public static WeltadexGameMenu menu;
	[NonSerialized]
	public static bool mobileDevice = false;
	/// <summary>
	/// lastTime and deltaTime come from Time.realtimeSinceStartup, which Time.timeScale does not
	/// affect, so the hide countdown keeps running even at a time scale of zero.
	/// </summary>
	[NonSerialized]
	public static double lastTime = 0;
	[NonSerialized]
	public static float deltaTime = 0;
	/// <summary>
	/// Seconds left before a forced hide; zero or below means no hide is pending.
	/// </summary>
	[NonSerialized]
	public static float hideInCountdown;
	
	/// <summary>
	/// When set, Awake wipes all PlayerPrefs before setSettings reads them, so every setting falls
	/// back to its default.
	/// </summary>
	public bool setDefaultSettings;
	/// <summary>
	/// Gates debugLog output; it is loaded from the stored "debug" key, which also drives warnings.
	/// </summary>
	[NonSerialized]
	public static bool debug;
	public bool _debug;
	[NonSerialized]
	public static bool warnings;
	public bool _warnings;
	[NonSerialized]
	public static UIPanel[] panels;
	public UIPanel[] _panels;
	[NonSerialized]
	public static MenuSettings settings;
	public MenuSettings _settings;
	/// <summary>
	/// World position of each panel taken in setStaticVars, index-matched to panels, so resetPanels
	/// can put the panels back.
	/// </summary>
	[NonSerialized]
	static Vector3[] originPanelPositions;
	
	/// <summary>
	/// Root of the menu UI; toggle uses its active state to tell whether the menu is showing.
	/// </summary>
	public GameObject _interface;
	
	public Camera menuCam;
	
	public UIPanel mainPanel;	
	public UIPanel continuePanel;
		
	public WeltadexGameMenuWidget coopServerCheckBoxCheck;
	public WeltadexGameMenuWidget coopServerCheckBoxCross;
	public UILabel coopServerAddressAddress;
	public WeltadexGameMenuWidget newCoopGame;
	public WeltadexGameMenuWidget joinCoopGame;
	public WeltadexActivityIndicator checkCoopServerActivityIndicator;
	
	public UIButton mainMenuPlay;
	public UIButton mainMenuCredits;
	
	public UIPanel mainMenu;
	public UIPanel coopMode;
	public UIPanel coopModeCharChoice;
		
	public WeltadexLoading loading;
			
	//// WELTADEX.STATE_CODE_START ////

	public WeltadexGameMenu()
	{
    }

	public virtual void Awake()
	{	
		// Keeps this menu alive across the level loads that loadLevel starts, so the static menu
		// reference stays valid.
		DontDestroyOnLoad(this.gameObject);
	
		menu = this;
		
		if(setDefaultSettings)
			PlayerPrefs.DeleteAll();
		
		// An empty string means the key was never written; bool.ToString writes "True" or "False",
		// which Convert.ToBoolean reads back.
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("debug")))
		{
			debug = Convert.ToBoolean(PlayerPrefs.GetString("debug"));
		
			warnings = Convert.ToBoolean(PlayerPrefs.GetString("debug"));
		}
	
		if(this.gameObject.name.Contains("Clone"))
			this.gameObject.name = "_gameMenuController";
	
		// Order matters: setSettings reads the static settings, which setStaticVars assigns.
		setStaticVars();
		
		setSettings();
	}
		
	public virtual void Start()
	{
		// Seeds lastTime so the first Update measures one frame rather than the whole time since
		// startup.
		lastTime = Time.realtimeSinceStartup;
		
		// Start runs after Awake, so on a first run setSettings has already seen an empty
		// "settingsSet" and written the defaults before this flag is stored.
		PlayerPrefs.SetString("settingsSet", true.ToString());
	}

	public virtual void Update()
	{
		// Real seconds since the last frame, e.g. realtime 10.50 and lastTime 10.48 give 0.02.
		deltaTime = (float)(Time.realtimeSinceStartup - lastTime);
		lastTime = Time.realtimeSinceStartup;
	
		if(Input.GetKeyUp(KeyCode.Escape))
			toggle();
		
		// With hideForcedIn(0.5f) and 0.02 s frames the menu hides after about 25 frames; the
		// countdown then stays at or below 0, so hide(true) runs only once.
		if(hideInCountdown > 0)
		{
			hideInCountdown -= deltaTime;
			
			if(hideInCountdown <= 0)
			{
				hide(true);
			}
		}
	}	
	
	/// <summary>
	/// Copies the inspector fields into the statics and records each panel's starting world
	/// position; the position array is rebuilt with one slot per panel on each call.
	/// </summary>
	public virtual void setStaticVars()
	{
		panels = this._panels;
		settings = this._settings;
		
		originPanelPositions = new Vector3[panels.Length];
		
		for(int i = 0; i < panels.Length; i++)
		{
			originPanelPositions[i] = panels[i].transform.position;
		}
	}
	
	/// <summary>
	/// Applies each stored setting to its UI control and writes a default for any setting not yet
	/// stored, then scales the main panel.
	/// </summary>
	public virtual void setSettings()
	{
		string settingsSet = PlayerPrefs.GetString("settingsSet");
		
		// GetInt reads a missing key as 0; a value matching no known mode falls through to the
		// Default branch.
		int inputMode = PlayerPrefs.GetInt("inputMode");
		
		if(inputMode == (int)InputModes.Default)
			setInputMode(new string[]{"Default", "defaultCheckBoxCheck"});				
		else if(inputMode == (int)InputModes.Leap)
			setInputMode(new string[]{"Leap", "leapCheckBoxCheck"});
		else if(inputMode == (int)InputModes.Touches)
			setInputMode(new string[]{"Touches", "touchesCheckBoxCheck"});		
		else
			setInputMode(new string[]{"Default", "defaultCheckBoxCheck"});

		// GetFloat reads a missing key as 0, so the float settings test the settingsSet flag
		// instead of their own key to detect a first run.
		if(String.IsNullOrEmpty(settingsSet))
		{
			PlayerPrefs.SetFloat("leapSensitivity", 0.5f);
			
			settings.leapSensitivity.sliderValue = 0.5f;
		}
		else	
			if(PlayerPrefs.GetFloat("leapSensitivity") == 0.0f || PlayerPrefs.GetFloat("leapSensitivity") != 0.0f)
				settings.leapSensitivity.sliderValue = PlayerPrefs.GetFloat("leapSensitivity");
		
		if(String.IsNullOrEmpty(settingsSet))
		{
			PlayerPrefs.SetFloat("touchstickSensitivity", 0.5f);
			
			settings.touchstickSensitivity.sliderValue = 0.5f;
		}
		else	
			if(PlayerPrefs.GetFloat("touchstickSensitivity") == 0.0f || PlayerPrefs.GetFloat("touchstickSensitivity") != 0.0f)
				settings.touchstickSensitivity.sliderValue = PlayerPrefs.GetFloat("touchstickSensitivity");
							
		// Boolean settings are stored as bool.ToString text; a missing key stores and shows the
		// default.
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("gyro")))
			settings.gyro.isChecked = Convert.ToBoolean(PlayerPrefs.GetString("gyro"));
		else
		{
			PlayerPrefs.SetString("gyro", false.ToString());
			
			settings.gyro.isChecked = false;
		}
		
		if(String.IsNullOrEmpty(settingsSet))
		{
			PlayerPrefs.SetFloat("difficulty", 0.5f);
			
			settings.difficulty.sliderValue = 0.5f;
		}
		else	
			if(PlayerPrefs.GetFloat("difficulty") == 0.0f || PlayerPrefs.GetFloat("difficulty") != 0.0f)
				settings.difficulty.sliderValue = PlayerPrefs.GetFloat("difficulty");
				
		// dynamicDifficulty and autoAim default to on; gyro, debug, godMode and demo default to
		// off.
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("dynamicDifficulty")))
			settings.dynamicDifficulty.isChecked = Convert.ToBoolean(PlayerPrefs.GetString("dynamicDifficulty"));
		else
		{
			PlayerPrefs.SetString("dynamicDifficulty", true.ToString());
			
			settings.dynamicDifficulty.isChecked = true;
		}
		
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("autoAim")))
			settings.autoAim.isChecked = Convert.ToBoolean(PlayerPrefs.GetString("autoAim"));
		else
		{
			PlayerPrefs.SetString("autoAim", true.ToString());
			
			settings.autoAim.isChecked = true;
		}
		
		// The checkbox and both static log flags all follow the one "debug" key.
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("debug")))
		{
			settings.debug.isChecked = Convert.ToBoolean(PlayerPrefs.GetString("debug"));
			
			debug = Convert.ToBoolean(PlayerPrefs.GetString("debug"));
			warnings = Convert.ToBoolean(PlayerPrefs.GetString("debug"));
		}
		else
		{
			PlayerPrefs.SetString("debug", false.ToString());
			
			settings.debug.isChecked = false;
			
			debug = false;
			warnings = false;
		}
		
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("godMode")))
			settings.godMode.isChecked = Convert.ToBoolean(PlayerPrefs.GetString("godMode"));
		else
		{
			PlayerPrefs.SetString("godMode", false.ToString());
			
			settings.godMode.isChecked = false;
		}
		
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("demo")))
			settings.demo.isChecked = Convert.ToBoolean(PlayerPrefs.GetString("demo"));
		else
		{
			PlayerPrefs.SetString("demo", false.ToString());
			
			settings.demo.isChecked = false;
		}
		
		setPlatformSettings();
	}
	
	/// <summary>
	/// Width is derived from height at 4:3, so both axes scale almost equally whatever the real
	/// width; e.g. height 768 gives width 1024 and a scale of 1 on each axis, and height 1536 gives
	/// 2.
	/// </summary>
	public virtual void setPlatformSettings()
	{
		int screenHeight = Screen.height;
		int screenWidth = screenHeight * 4 / 3;
		float xScale = WeltadexUtils.map(screenWidth, 0, 2048, 0, 2);
		float yScale = WeltadexUtils.map(screenHeight, 0, 1536, 0, 2);
		
		mainPanel.transform.localScale = new Vector3(xScale, yScale, 1);
	}
		
	/// <summary>
	/// Coroutine that loads a level asynchronously and feeds its progress to the loading display
	/// each frame. After the load it turns off the menu listener and schedules a forced hide half a
	/// second later.
	/// </summary>
	public static IEnumerator loadLevel(string levelName)
	{
		AsyncOperation asyncLoadLevel = Application.LoadLevelAsync(levelName);
		
		while(!asyncLoadLevel.isDone)
		{
			menu.loading.progress = asyncLoadLevel.progress;

			yield return null;
		}
		
		menu.activateMenuAudioListener(false);
		// Forced, because hide(false) does nothing unless WeltadexGame.controller is set.
		menu.hideForcedIn(0.5f);
	}

	/// <summary>
	/// Reloads the current level by name; show() opens the menu and pauses the game before the
	/// loading panel is brought into view.
	/// </summary>
	public virtual void clickRestart()
	{
		string levelName = Application.loadedLevelName;

		debugLog("click Restart "+levelName);

		show();

		// Slides the main menu off to the left and moves the loading panel to the centre, the same
		// pattern the other click handlers use.
		mainMenu.transform.localPosition = new Vector3(-1294.312f, 0, 0);
		loading.transform.localPosition = new Vector3(0, 0, 0);
				
		StartCoroutine(loadLevel(levelName));
	}
	
	/// <summary>
	/// Starts single player. It resets the co-op mode and character in prefs, then loads level1, or
	/// the demo level when demo is on.
	/// </summary>
	public virtual void clickPlay()
	{	
		debugLog("click Play");

		mainMenu.transform.localPosition = new Vector3(-1294.312f, 0, 0);
		loading.transform.localPosition = new Vector3(0, 0, 0);

		PlayerPrefs.SetInt("coopMode", (int)CoopModes.Off);
		PlayerPrefs.SetInt("coopChar", (int)Chars.None);

		// Relies on setSettings having stored "demo"; that key always holds "True" or "False"
		// after Awake.
		if(!Convert.ToBoolean(PlayerPrefs.GetString("demo")))
			StartCoroutine(loadLevel(Levels.level1));
		else
			StartCoroutine(loadLevel(Levels.demo));
	}
	
	/// <summary>
	/// Hosts a co-op game: connects the socket, stores server mode and loads the same level as
	/// clickPlay, leaving the stored coopChar as it was.
	/// </summary>
	public virtual void clickNewCoopGame()
	{
		debugLog("click New Coop Game");
		
		coopMode.transform.localPosition = new Vector3(1294.312f, 0, 0);
		loading.transform.localPosition = new Vector3(0, 0, 0);

		WeltadexGameSocket.connect();
		
		PlayerPrefs.SetInt("coopMode", (int)CoopModes.Server);
		
		if(!Convert.ToBoolean(PlayerPrefs.GetString("demo")))
			StartCoroutine(loadLevel(Levels.level1));
		else
			StartCoroutine(loadLevel(Levels.demo));
	}
	
	/// <summary>
	/// Joins as a client playing Weltadex and loads the coopController level instead of a playable
	/// level.
	/// </summary>
	public virtual void clickJoinCoopGameAsWeltadex()
	{
		debugLog("click Join Coop Game as Weltadex");
		
		coopModeCharChoice.transform.localPosition = new Vector3(1294.312f, 0, 0);
		loading.transform.localPosition = new Vector3(0, 0, 0);
		
		WeltadexGameSocket.connect();
		
		PlayerPrefs.SetInt("coopMode", (int)CoopModes.Client);
		
		PlayerPrefs.SetInt("coopChar", (int)Chars.Weltadex);
		
		StartCoroutine(loadLevel(Levels.coopController));
	}
	
	/// <summary>
	/// Differs from the Weltadex join only in the stored coopChar.
	/// </summary>
	public virtual void clickJoinCoopGameAsEzzil()
	{
		debugLog("click Join Coop Game as Ezzil");
		
		coopModeCharChoice.transform.localPosition = new Vector3(1294.312f, 0, 0);
		loading.transform.localPosition = new Vector3(0, 0, 0);

		WeltadexGameSocket.connect();
		
		PlayerPrefs.SetInt("coopMode", (int)CoopModes.Client);
		
		PlayerPrefs.SetInt("coopChar", (int)Chars.Ezzil);
		
		StartCoroutine(loadLevel(Levels.coopController));
	}
	
	/// <summary>
	/// Opens the menu and sends OnClick to the credits button; DontRequireReceiver keeps it silent
	/// if nothing handles the message.
	/// </summary>
	public virtual void externalClickCredits()
	{
		show();
		
		mainMenuCredits.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
		
	/// <summary>
	/// Called by name from menu widgets with args {mode name, checkbox name}, e.g. {"Leap",
	/// "leapCheckBoxCheck"}. Enum.Parse throws for a name that is not an InputModes member.
	/// </summary>
	public virtual void setInputMode(string[] args)
	{		
		string[] checkBoxes = {"defaultCheckBoxCheck", "leapCheckBoxCheck", "touchesCheckBoxCheck"};
		
		string inputModeStr = args[0];
		string inputModeCheckStr = args[1];

		InputModes inputModeEnum = (InputModes)Enum.Parse(typeof(InputModes), inputModeStr);
		debugLog("set inputMode "+inputModeEnum);

		PlayerPrefs.SetInt("inputMode", (int)inputModeEnum);
		
		// The mode is applied live only when a game controller exists; otherwise only the stored
		// pref changes.
		if(WeltadexGame.controller)
		{
			WeltadexGame.inputMode = inputModeEnum;
			
			WeltadexGame.setupInterface();
		}
		
		if(inputModeEnum == InputModes.Leap)
			WeltadexTouchless.setActive(true);
		else
			WeltadexTouchless.setActive(false);

		// Shows the chosen mode's checkbox at alpha 1 and hides the others at alpha 0; checkboxes
		// missing from the scene are skipped.
		foreach(string checkBox in checkBoxes)
		{
			if(checkBox == inputModeCheckStr)
			{
				if(GameObject.Find(checkBox))
                {
					WeltadexGameMenuWidget widget = (WeltadexGameMenuWidget)GameObject.Find(checkBox).GetComponent(typeof(WeltadexGameMenuWidget));
					
					widget.alpha = 1;
				}
			}
			else
			{
				if(GameObject.Find(checkBox))
                {
					WeltadexGameMenuWidget widget = (WeltadexGameMenuWidget)GameObject.Find(checkBox).GetComponent(typeof(WeltadexGameMenuWidget));
					
					widget.alpha = 0;
				}
			}
		}
	}
		
	/// <summary>
	/// Stores the choice and applies it live to the left touchstick when a game interface exists.
	/// </summary>
	public virtual void clickGyro(bool isChecked)
	{	
		PlayerPrefs.SetString("gyro", isChecked.ToString());
		
		if(WeltadexGame.generalInterface != null)
			WeltadexGame.generalInterface.hud.touchsticks.touchstickL.gyro = isChecked;
	}
		
	public virtual void clickDynamicDifficulty(bool isChecked)
	{
		PlayerPrefs.SetString("dynamicDifficulty", isChecked.ToString());
	}
		
	public virtual void clickAutoAim(bool isChecked)
	{
		PlayerPrefs.SetString("autoAim", isChecked.ToString());
		
		// Applied live only when a player controller exists; otherwise only the pref changes.
		if(WeltadexGame.playerController)
			WeltadexThirdPersonController.autoAim = isChecked;
	}
	
	public virtual void clickDebug(bool isChecked)
	{
		PlayerPrefs.SetString("debug", isChecked.ToString());
		
		debug = isChecked;
		warnings = isChecked;
	}
	
	public virtual void clickGodMode(bool isChecked)
	{
		PlayerPrefs.SetString("godMode", isChecked.ToString());
	}
		
	public virtual void clickDemo(bool isChecked)
	{
		PlayerPrefs.SetString("demo", isChecked.ToString());
	}
	
	/// <summary>
	/// The clamp also changes the stored value, e.g. a slider at 0 stores 0.0001.
	/// </summary>
	public virtual void slideLeapSensitivity(float value)
	{
		value = Mathf.Clamp(value, 0.0001f, 1f);
		
		PlayerPrefs.SetFloat("leapSensitivity", value);
		
		if(WeltadexTouchlessActionBoard.controller)
			WeltadexTouchlessActionBoard.normalizedSensitivity = value;
	}
	
	public virtual void slideTouchstickSensitivity(float value)
	{
		PlayerPrefs.SetFloat("touchstickSensitivity", value);
		
		if(WeltadexGame.controller)
			WeltadexGame.generalInterface.hud.touchsticks.touchstickL.normalizedSensitivity = value;
	}
	
	public virtual void slideDifficulty(float value)
	{
		PlayerPrefs.SetFloat("difficulty", value);
		
		WeltadexGame.normalizedDifficulty = value;
	}
	
	/// <summary>
	/// For callers outside the menu: moves the slider as well, so the control and the stored value
	/// stay in step.
	/// </summary>
	public virtual void externalSlideDifficulty(float value)
	{
		settings.difficulty.sliderValue = value;
		
		slideDifficulty(value);
	}
	
	public virtual void clickExit()
	{		
		PlayerPrefs.Save();
		
		Application.Quit();
	}
				
	/// <summary>
	/// Opens the menu: restores the panel positions, shows the continue panel, switches touchless
	/// input to menu mode and pauses the game.
	/// </summary>
	public virtual void show()
	{
		_interface.SetActive(true);
		
		activateMenuAudioListener(true);
		
		resetPanels();
		
		continuePanel.alpha = 1;
		
		WeltadexTouchless.activateMenuTouchlessEffect(true);
		
		WeltadexTouchless.activateControllerInput(false);
		
		WeltadexGame.pause(true);
	}
	
	/// <summary>
	/// Without force, the menu hides only when a game controller exists; force skips that check. In
	/// Leap input mode the game stays paused after hiding.
	/// </summary>
	public virtual void hide(bool force)
	{	
		if(WeltadexGame.controller || force)
		{
			_interface.SetActive(false);	
			
			activateMenuAudioListener(false);
			
			WeltadexTouchless.activateMenuTouchlessEffect(false);
			
			WeltadexTouchless.activateControllerInput(true);
		
			if(WeltadexGame.inputMode != InputModes.Leap)
				WeltadexGame.pause(false);
		}
	}
	
	/// <summary>
	/// The menu camera's listener is on only while the menu is shown, so the level's listener takes
	/// over in play.
	/// </summary>
	public virtual void activateMenuAudioListener(bool activate)
	{
		((AudioListener)menuCam.GetComponent(typeof(AudioListener))).enabled = activate;
	}
	
	public virtual void hideUnforced()
	{
		hide(false);	
	}
	
	/// <summary>
	/// Update runs the countdown in real time and then calls hide(true); a later call replaces any
	/// pending countdown.
	/// </summary>
	public virtual void hideForcedIn(float time)
	{
		hideInCountdown = time;
	}
	
	public virtual void toggle()
	{
		if(_interface.activeSelf)
			hide(false);
		else
			show();
	}
			
	/// <summary>
	/// Puts each panel back at the world position captured in setStaticVars, undoing any moves made
	/// since then.
	/// </summary>
	public virtual void resetPanels()
	{
		for(int i = 0; i < panels.Length; i++)
		{
			UIPanel panel = panels[i];
			
			panel.transform.position = WeltadexGameMenu.originPanelPositions[i];
		}
	}
	
	/// <summary>
	/// Runs a check only when the socket is not connected or the address has changed. The 0.05 s
	/// wait gives the activity indicator a chance to appear before checkCoopServer is called.
	/// </summary>
	public virtual IEnumerator checkCoopServerAddress(string coopServerAddress)
	{
		if(!WeltadexGameSocket.connected || WeltadexGameSocket.coopServerAddress != coopServerAddress)
		{
			checkCoopServerActivityIndicator.show();
			
			yield return new WaitForSeconds(0.05f);

			WeltadexGameSocket.checkCoopServer(coopServerAddress);
		}
	}
	
	public virtual void checkCoopServerAddress()
	{
		// Reads the submitted text from UIInput.current, so this overload works only inside an
		// input callback.
		StartCoroutine(checkCoopServerAddress(UIInput.current.label.text));
	}
	
	/// <summary>
	/// On success, shows the tick, enables hosting and stores the checked address. On failure,
	/// shows the cross and disables both host and join; success does not re-enable join.
	/// </summary>
	public virtual void onCheckCoopServerAddress(bool success)
	{
		if(success)
		{
			coopServerCheckBoxCheck.alpha = 1;

			coopServerCheckBoxCross.alpha = 0;
			
			newCoopGame.setEnabled(true);
			
			PlayerPrefs.SetString("coopServerAddress", WeltadexGameSocket.coopServerAddress);
		}
		else
		{
			coopServerCheckBoxCheck.alpha = 0;
			
			coopServerCheckBoxCross.alpha = 1;
			
			newCoopGame.setEnabled(false);
			
			joinCoopGame.setEnabled(false);
		}
	}
	
	public static void debugLog(string str)
	{
		if(debug)
			print ("WeltadexGameMenu: "+str);
	}

	public static void warningLog(string str)
	{
		if(warnings)
			Debug.LogWarning("WeltadexGameMenu Warning: "+str);
	}
			
	/// <summary>
	/// The static wrappers do nothing until a menu instance has run Awake.
	/// </summary>
	public static void showMenu()
	{
		if(WeltadexGameMenu.menu)
			WeltadexGameMenu.menu.show();
	}
			
	public static void hideMenu(bool force)
	{
		if(WeltadexGameMenu.menu)
			WeltadexGameMenu.menu.hide(force);
	}
			
	public static void toggleMenu()
	{
		if(WeltadexGameMenu.menu)
			WeltadexGameMenu.menu.toggle();
	}
	
	//// WELTADEX.STATE_CODE_END ////
}
