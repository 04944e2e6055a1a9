/*
 * Holds global game state in static fields, most copied from paired inspector fields, and runs the
 * per-frame loop for healing, the co-op heartbeat, time-scale ramps and the game-over countdown.
 * Awake must run first. It loads PlayerPrefs overrides, prepares co-op master or slave behaviour,
 * copies inspector values into the statics and then sets up the HUD, because each later step reads
 * coopMode, inputMode or generalInterface set by an earlier one. Health changes go through
 * changePlayerHealth into the per-character setters, which clamp the value, resize the HUD bars
 * and drive the damage overlay; the changes may also be sent over WeltadexGameSocket or start game
 * over. Enemy records collected by setEnemy feed the dynamic difficulty computed when a level
 * ends.
 */
using UnityEngine;
using UnityScript.Lang;
using AnimationOrTween;
using RAIN.Core;

[System.Serializable]
public class WeltadexGame : MonoBehaviour
{
	public static WeltadexGame controller;
	
    /// <summary>
    /// Static and underscore fields come in pairs. The underscore field is the inspector value, and
    /// setStaticVars or usePlayerPrefVars copies it into the static that the rest of the code
    /// reads.
    /// </summary>
    public static bool debug;
    public bool _debug = true;
    
    public static bool warnings;
    public bool _warnings = true;
    
    public static bool godMode;
    public bool _godMode;
    
    public static bool updateAllVars;
    public bool _updateAllVars;
    
    public static InputModes inputMode;
    public InputModes _inputMode = InputModes.Default;
    
    public static FloatMinMax difficultyDamageFactor;
    public FloatMinMax _difficultyDamageFactor;
    
    public static FloatMinMax difficultyHealthFactor;
    public FloatMinMax _difficultyHealthFactor;
    
    public static float dynamicDifficultyDeltaMax;
    public float _dynamicDifficultyDeltaMax = 0.075f;
    
    /// <summary>
    /// Difficulty on a 0..1 scale, starting at the middle. calculateDynamicDifficulty adds its
    /// delta to this value and passes the result to the menu slider rather than assigning it here.
    /// </summary>
    public static float normalizedDifficulty = 0.5f;
    /// <summary>
    /// Upper bound used when clamping each character's health, and the full-length reference for
    /// the health bars.
    /// </summary>
    public static WeltadexEzzilHealth origHealth = new WeltadexEzzilHealth();
    /// <summary>
    /// Holds WeltadexEnemy records added by setEnemy. Records are only flagged dead and are never
    /// removed, so a level's full damage history stays available.
    /// </summary>
    public static Array enemies;
    
    public static GeneralInterface generalInterface;
    public GeneralInterface _generalInterface;
    
    public static GameAudioClips audioClips;
    public GameAudioClips _audioClips;
    
    public static CoopModes coopMode;
    public CoopModes _coopMode = CoopModes.Master;
    
    public static Chars coopChar;
    public Chars _coopChar = Chars.Ezzil;
    
    /// <summary>
    /// Character requested through coopPlayerSwitchTo and still waiting for the peer's
    /// confirmation. None means no switch is pending.
    /// </summary>
    public static Chars coopPlayerSwitchToChar = Chars.None;
    public static Chars currentChar;
    public Chars _currentChar = Chars.Weltadex;
    
    public static LightOfDreams lightOfDreams;
    public LightOfDreams _lightOfDreams;
    
    public static WeltadexEzzilHealth health;
    public WeltadexEzzilHealth _health;
    
    public static HealingProperties healing;
    public HealingProperties _healing;
    
    public static Reloadables reloadables;
    public Reloadables _reloadables;
		
	public static GameObject player;
	public static WeltadexThirdPersonController playerController;
	
    public static GameObject[] gameItemTypes;
    public GameObject[] _gameItemTypes;
    
    public static float socketHealthUpdateInterval;
    public float _socketHealthUpdateInterval = 0.5f;
    
    public static bool sendCoopMasterTrue = false;
    /// <summary>
    /// Seconds until the next coopGameMaster heartbeat. It starts at 0, so the first heartbeat goes
    /// out on the first Update frame.
    /// </summary>
    public static float sendCoopMasterTrueCountdown;    
    public static float sendCoopMasterTrueInterval;
    public float _sendCoopMasterTrueInterval = 1;    
    
    /// <summary>
    /// Set when damage is taken and cleared once healing replays the damage overlay tween. This
    /// lets checkCriticalHealth fade the overlay back only after real damage.
    /// </summary>
    public static bool recentDamage;
    /// <summary>
    /// Countdown that throttles health messages in changePlayerHealth. A value of 0 or less lets
    /// the next change be sent.
    /// </summary>
    public static float nextSocketHealthUpdate;
    
    public static GameOverStates gameOverState;
    public GameOverStates _gameOverState = GameOverStates.None;   
    
    public static float gameOverRestartOverlayIn;
    public float _gameOverRestartOverlayIn = 3;
    
    /// <summary>
    /// Length in seconds of an active ramp of Time.timeScale toward 0 (pauseOver) or toward 1
    /// (startOver). Zero means no ramp; pauseOverTime keeps at most one of the two active.
    /// </summary>
    public static float pauseOver;
    public static float startOver;
    
	public virtual void Awake () 
	{	
		// Most members are static and refer to this single instance; a second WeltadexGame in the
		// scene would overwrite them.
		controller = this;	
        
        // Reset on every Awake, so enemy records from a previous scene load do not leak into the
        // difficulty calculation.
        enemies = new Array();
        // Runs first because setupCoopMode and setupInterface branch on the coopMode and inputMode
        // values chosen here.
        usePlayerPrefVars();
	    setupCoopMode();
	    // The true argument makes setStaticVars also apply the current character and health.
	    // setupInterface relies on the generalInterface that this call assigns.
	    setStaticVars(true);
	    setupInterface();
	    
        // The menu is made last: its Awake sets the input mode, which sets up the interface.
        if (!WeltadexGameMenu.menu)
        {
	        Instantiate(_generalInterface.mainMenu, Vector3.zero, Quaternion.identity);	 
	        WeltadexGameMenu.hideMenu(false);
	    }
	}

    public virtual void usePlayerPrefVars()
    {	    
	    // PlayerPrefs.GetInt returns 0 for a missing key, so 0 doubles as "not set". An enum
	    // member whose value is 0 can therefore never be chosen through prefs and always falls
	    // back to the inspector value.
	    if (PlayerPrefs.GetInt("inputMode") != 0)
	        inputMode = (InputModes) PlayerPrefs.GetInt("inputMode");
	    else
	        inputMode = _inputMode;

	    if (PlayerPrefs.GetInt("coopMode") != 0)
	        coopMode = (CoopModes) PlayerPrefs.GetInt("coopMode");
	    else
	        coopMode = _coopMode;

	    if (PlayerPrefs.GetInt("coopChar") != 0)
	        coopChar = (Chars) PlayerPrefs.GetInt("coopChar");
	    else
	        coopChar = _coopChar;

        // The preference is stored as text and parsed with Convert.ToBoolean, which accepts "True"
        // or "False" in any case and throws FormatException on any other non-empty text. Both
        // debug and warnings follow this same "debug" key.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("debug")))
        {
            debug = System.Convert.ToBoolean(PlayerPrefs.GetString("debug"));
            warnings = System.Convert.ToBoolean(PlayerPrefs.GetString("debug"));
        }
        else
        {
            debug = _debug;
            warnings = _warnings;
        }   
        
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("godMode")))
            godMode = System.Convert.ToBoolean(PlayerPrefs.GetString("godMode"));
        else   
            godMode = _godMode;
    }

    public virtual void setupCoopMode()
    {
     	// Only the master sends the periodic coopGameMaster heartbeat from Update.
     	if (coopMode == CoopModes.Master)
	    	sendCoopMasterTrue = true;
     
        if (coopMode == CoopModes.Slave)
	    {
	        //delete A*, for cpu limits, since target handled via network
	    	Destroy(GameObject.Find("A*"));
            // Only WeltadexReloadable components on this GameObject are found, not those on children.
            Component[] childScripts = GetComponents(typeof(WeltadexReloadable));

            for (int counter=0; counter < childScripts.Length; counter++)
            {
                ((WeltadexReloadable) childScripts[counter]).enabled = false; //disable scripts
            }
				    
		    WeltadexGameSocket.sendImportant("coopCharSlave", coopChar); //tell the master that this is the slave instance wich is telling
		    WeltadexGameSocket.sendImportant("require", "initData"); //ask the master for its health, lights and reloads
		    debugLog("Setup for Coop Slave, removed A* for performance.");
	    }   
     }

    /// <summary>
    /// Re-copies the inspector values into the statics. Update calls it every frame in debug mode
    /// so that inspector edits take effect live. updateAll additionally re-applies the current
    /// character, which replays the HUD animations, and re-assigns health.
    /// </summary>
    public virtual void setStaticVars(bool updateAll)
    {
        //assigned constantly (in editor mode)
        updateAllVars = _updateAllVars;
        generalInterface = _generalInterface;
        audioClips = _audioClips;
        lightOfDreams = _lightOfDreams;
        healing = _healing;
        reloadables = _reloadables;       
        gameItemTypes = _gameItemTypes;   
        sendCoopMasterTrueInterval = _sendCoopMasterTrueInterval;
        socketHealthUpdateInterval = _socketHealthUpdateInterval;
        gameOverState = _gameOverState;
        gameOverRestartOverlayIn = _gameOverRestartOverlayIn;
        difficultyDamageFactor = _difficultyDamageFactor;
        difficultyHealthFactor = _difficultyHealthFactor;
        dynamicDifficultyDeltaMax = _dynamicDifficultyDeltaMax;
        
        if (updateAll)
        {
            setCurrentChar(_currentChar); //update gui
            health = _health; //update gui
        }
        
		// The player is looked up by hierarchy path only while the static is null.
		// "/gameChars/player" is tried first and "/gameChars/playerCoop" second, and the
		// controller component is taken from whichever object was found.
		if (!player)
		{
			player = GameObject.Find("/gameChars/player");
			if (!player)
				player = GameObject.Find("/gameChars/playerCoop");
			playerController = (WeltadexThirdPersonController) player.GetComponent(typeof(WeltadexThirdPersonController));
		}
    }
    
    /// <summary>
    /// Makes sure only the HUD elements of the active input mode are visible. Default hides both
    /// the Leap and the touch elements, and each other mode shows its own set and hides the
    /// remaining one.
    /// </summary>
    public static void setupInterface()
    {
       switch (inputMode)
        {
            case InputModes.Default:
            {
                hideInputInterface(InputModes.Leap);
                hideInputInterface(InputModes.Touches);
                break;
            }
            case InputModes.Leap:
            {
                showInputInterface(InputModes.Leap);
                hideInputInterface(InputModes.Touches);
                break;
            }
            case InputModes.Touches:
            {
                showInputInterface(InputModes.Touches);
                hideInputInterface(InputModes.Leap);
                break;
            }
        }
        
        // The co-op master starts with the wait-for-co-op overlay shown.
        if (coopMode == CoopModes.Master)
            generalInterface.hud.waitForCoopOverlay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Default has no dedicated HUD elements, so hiding or showing it returns immediately.
    /// </summary>
    public static void hideInputInterface (InputModes inputM)
    {
        switch (inputM)
        {
            case InputModes.Default:
            {
                return;
            }
            case InputModes.Leap:
            {
                generalInterface.hud.waitForLeapCalibrationOverlay.gameObject.SetActive(false);
                generalInterface.hud.leapCalibrating.gameObject.SetActive(false);
                break;
            }
            case InputModes.Touches:
            {
                generalInterface.hud.touchsticks.touchstickL.gameObject.SetActive(false);
                generalInterface.hud.switchDial.gameObject.SetActive(false);
                break;
            }
        }
    }
    
    public static void showInputInterface (InputModes inputM)
    {
        switch (inputM)
        {
            case InputModes.Default:
            {
                return;
            }
            case InputModes.Leap:
            {
                // Showing the Leap interface clears the calibration flag and sets the calibrating
                // indicator's alpha to 0. This restarts calibration from an invisible indicator
                // every time the mode is shown.
                WeltadexTouchless.calibratedOnce = false;
                generalInterface.hud.waitForLeapCalibrationOverlay.gameObject.SetActive(true);
                generalInterface.hud.leapCalibrating.gameObject.SetActive(true);
                Color leapCalibratingColor = generalInterface.hud.leapCalibrating.color;
                leapCalibratingColor.a = 0;
                generalInterface.hud.leapCalibrating.color = leapCalibratingColor;
                break;
            }
            case InputModes.Touches:
            {
                generalInterface.hud.touchsticks.touchstickL.gameObject.SetActive(true);
                generalInterface.hud.switchDial.gameObject.SetActive(true);
                break;
            }
        }
    }  
    
    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        // All regular gameplay work runs only while no game over is in progress. After
        // gameOverStart, healing, the heartbeat and the pause ramps all stop.
        if (gameOverState == GameOverStates.None)
        {
            // A slave neither heals locally nor re-reads the inspector, because its health values
            // come from the master over the socket.
            if (coopMode != CoopModes.Slave)
            {
                if (debug)
                    setStaticVars(updateAllVars);
                    
                healPlayer();
            }
            
            if (sendCoopMasterTrue)
            {
                // Heartbeat timing: with an interval of 1 the message goes out on the first frame,
                // the countdown is then reset to 1 and drained by Time.deltaTime, and the next
                // message goes out once it reaches 0, about once per second.
                if (sendCoopMasterTrueCountdown <= 0)
                {
                    sendCoopMasterTrueCountdown = sendCoopMasterTrueInterval;
                    WeltadexGameSocket.send("coopGameMaster",true);
                }
                else
                    sendCoopMasterTrueCountdown -= Time.deltaTime;            
            }
            
            //pause
            if (pauseOver > 0)
            {
                // WeltadexGameMenu.deltaTime is used instead of Time.deltaTime, which Unity scales
                // by timeScale and which would shrink as the ramp proceeds. Example: with
                // pauseOver 0.5 and a step of 0.1 s, each frame removes 0.2, so timeScale reaches
                // 0 after five frames and the ramp ends.
                Time.timeScale = Mathf.Clamp(Time.timeScale - (WeltadexGameMenu.deltaTime / pauseOver), 0 ,1);
                if (Time.timeScale == 0)
                    pauseOver = 0;
            }
            if (startOver > 0)
            {
                // Mirrors the pause ramp. timeScale rises by step/startOver per frame and the ramp
                // ends once it is clamped to exactly 1.
                Time.timeScale = Mathf.Clamp(Time.timeScale + (WeltadexGameMenu.deltaTime / startOver), 0 ,1);
                if (Time.timeScale == 1)
                    startOver = 0;            
            }
        }
        
        else if (gameOverState == GameOverStates.Started)
        {
            // After gameOverStart, the game waits this many seconds, which are scaled by
            // timeScale, before showing the restart overlay. gameOverComplete then moves the state
            // to Completed, so it runs only once.
            if (gameOverRestartOverlayIn > 0)
                gameOverRestartOverlayIn -= Time.deltaTime;
            else
            {
                gameOverComplete();
            }
        }
    }
    
    public virtual void OnGUI()
    {

        if (debug)
        {
        }
    }

    #region classMethods

    /// <summary>
    /// Adds a record wrapping the controller, or, when removeController is true, flags every record
    /// holding that controller as dead and drops its reference. Dead records stay in the list and
    /// still count toward dynamic difficulty.
    /// </summary>
    public static void setEnemy (WeltadexEnemyController enemyController, bool removeController)
    {    
        if (!removeController)
            enemies.push(WeltadexEnemy.create(enemyController));
        else
        {
            foreach (WeltadexEnemy enemy in enemies)
            {
                if (enemy.controller == enemyController) 
                {
                    enemy.controller = null;
                    enemy.dead = true;
                }
            }
        }    
    }
    
    /// <summary>
    /// Dynamic difficulty runs only when the "dynamicDifficulty" preference exists and parses as
    /// true.
    /// </summary>
    public static void levelCleared (bool cleared)
    {
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("dynamicDifficulty")) && System.Convert.ToBoolean(PlayerPrefs.GetString("dynamicDifficulty")))
            calculateDynamicDifficulty(cleared);
    }
    
    /// <summary>
    /// Computes one delta per enemy type from the damage that type's enemies did to the player,
    /// averages the deltas over the types that took part, and limits the sign by the outcome. A
    /// cleared level can only raise difficulty and a lost level can only lower it.
    /// </summary>
    public static void calculateDynamicDifficulty (bool cleared)
    {
        float delta = 0;
        Array types = (Array) System.Enum.GetValues(typeof(WeltadexEnemyType));
        int usedEnemyTypes = 0;

        //calculate new delta for every enemytype
        float[] deltas = new float[types.length];
        for (int typeI = 0; typeI < deltas.Length; typeI++)
        {
            // Casting the loop index assumes WeltadexEnemyType values run 0,1,2,... without gaps,
            // because the index is used as the enum value.
            WeltadexEnemyType type = (WeltadexEnemyType) typeI;
            //get number enemies amount enemies of that type and total damage done to player of those enemies
            int numberOfEnemies = 0;
            int numberOfHits = 0;
            float totalDamage = 0;
            WeltadexEnemy averageEnemy = null;
            // Only enemies that dealt or took damage count. The first one of a type supplies
            // averageDamage as the reference and counts its type once in usedEnemyTypes.
            foreach (WeltadexEnemy enemy in enemies)
            {
                if (enemy.type == type)
                {
                    if (enemy.playerDamage != 0 || enemy.enemyDamage != 0)
                    {
                        numberOfEnemies++;
                        numberOfHits += enemy.playerHits;
                        totalDamage += enemy.playerDamage;
                        if (!averageEnemy)
                        {
                            averageEnemy = enemy;
                            usedEnemyTypes++;
                        }
                    }
                }
            }
            
            //summarize up to new normalized difficutly...
            float damage = totalDamage / numberOfEnemies;           
            // The average damage is passed to WeltadexUtils.map with an input range of 0 to twice
            // the reference enemy's averageDamage and an output range running from
            // +dynamicDifficultyDeltaMax down to −dynamicDifficultyDeltaMax. The result is then
            // clamped to that range.
            if (averageEnemy)
                deltas[typeI] = Mathf.Clamp(WeltadexUtils.map(damage, 0, averageEnemy.averageDamage*2, dynamicDifficultyDeltaMax, -dynamicDifficultyDeltaMax), -dynamicDifficultyDeltaMax, dynamicDifficultyDeltaMax);
            else
                deltas[typeI] = 0;
        }
        
                
        //get average of all deltas of eachs enemy type
        float total = 0;
        // Types without data add 0 to the total but are not counted in the divisor. Example:
        // deltas 0.05, −0.03 and 0 with two used types give 0.02 / 2 = 0.01.
        foreach (float dataEntry in deltas) total += dataEntry;
        if (usedEnemyTypes > 0) //otherwise game won
            delta = total / usedEnemyTypes;
        else
            delta = 0;
            
        //calculate new difficultylevel, when cleared up increase otherwise decrease
        if (cleared)
            delta = Mathf.Clamp01(delta);
        else
            delta = Mathf.Clamp(delta, -1, 0);
            
       
        float newDifficulty = normalizedDifficulty + delta;
        newDifficulty = Mathf.Clamp01(newDifficulty);
        
        debugLog("Dynamic Difficulty: delta "+delta+"  old difficulty "+normalizedDifficulty+"  new difficulty "+newDifficulty);
        WeltadexGameMenu.menu.externalSlideDifficulty(newDifficulty);   
    }

    /// <summary>
    /// Reparents the object under the root object "/temp", which is found by path on each call.
    /// </summary>
    public static void addToTemp (GameObject gameObj)
    {
        GameObject temp = GameObject.Find("/temp");
        gameObj.transform.parent = temp.transform;
    }

    public static void addToGameItems (GameObject gameObj)
    {
        GameObject temp = GameObject.Find("/gameItems");
        gameObj.transform.parent = temp.transform;
    }
    
    public static void addToGameplayPanel (GameObject gameObj)
    {
        gameObj.transform.parent = generalInterface.gameplay.panel.gameObject.transform;
    }
    
    /// <summary>
    /// None means toggle. From Weltadex it switches to Ezzil, and from any other current character
    /// it switches to Weltadex. The target stays pending until coopPlayerSwitchToComplete receives
    /// the same character.
    /// </summary>
    public static void coopPlayerSwitchTo (Chars toChar)
    {
        if (toChar == Chars.None)
        {
            toChar = Chars.Weltadex;
            
            if (currentChar == Chars.Weltadex)
                toChar = Chars.Ezzil;
        }
        
        coopPlayerSwitchToChar =  toChar;
        WeltadexGameSocket.sendImportant("coopPlayerSwitchTo", coopPlayerSwitchToChar);
        
    }
    
    /// <summary>
    /// A confirmation naming a different character leaves the pending request in place and only
    /// logs.
    /// </summary>
    public static void coopPlayerSwitchToComplete(Chars toChar)
    {
        if (toChar == coopPlayerSwitchToChar)
        {
            coopPlayerSwitchToChar = Chars.None;
            debugLog("Coop playerSwitch complete.");
        }
        else
            debugLog("Coop playerSwitch not complete: wrong char.");
    }
    
    /// <summary>
    /// The sign of the aspect value gives the direction and its absolute value picks the colour.
    /// Example: −3 gives sign −1 and value 3, so red drops by 1. A value of 0, or any value above
    /// 5, changes nothing.
    /// </summary>
    public static void changeLightOfDreams (ItemAspects lightOfDreamAspect)
    {
        int sign;
        if (lightOfDreamAspect > 0)
            sign = 1;
        else
            sign = -1;
            
        int enumValue = Mathf.Abs((int) lightOfDreamAspect);
        if (enumValue == 1)
            setLightOfDreamsBlue(lightOfDreams.blue+1*sign);
        else if (enumValue == 2)
            setLightOfDreamsGreen(lightOfDreams.green+1*sign);
        else if (enumValue == 3)    
            setLightOfDreamsRed(lightOfDreams.red+1*sign);
        else if (enumValue == 4)    
            setLightOfDreamsViolett(lightOfDreams.violett+1*sign);
        else if (enumValue == 5)    
            setLightOfDreamsYellow(lightOfDreams.yellow+1*sign);
    }
    
    /// <summary>
    /// Applies amount to one character's health and returns that character's new clamped value.
    /// Passing None targets the current character. Afterwards it updates the damage HUD, throttles
    /// socket updates and triggers death.
    /// </summary>
    public static float changePlayerHealth (float amount, Chars character)
    {
        //set health
        float lastValueWeltadex = health.weltadex;
        float lastValueEzzil = health.ezzil;
        float retValue = 0;
        
        switch (character)
        {
            case Chars.None:
            {
                if (currentChar == Chars.Weltadex)
                    retValue = setWeltadexHealth(health.weltadex + amount);
                else
                    retValue = setEzzilHealth(health.ezzil + amount);
                    
                break;
            }
            case Chars.Weltadex:
            {
                retValue = setWeltadexHealth(health.weltadex + amount);
                break;
            }
            case Chars.Ezzil:
            {
                retValue = setEzzilHealth(health.ezzil + amount);
                break;
            }
        }
        
        //check for damage
        checkForDamage(amount);
        
        //socket health update
        if (nextSocketHealthUpdate <= 0 || Mathf.Abs(lastValueWeltadex - health.weltadex) >= 1 || Mathf.Abs(lastValueEzzil - health.ezzil) >= 1)
        {
            
            // Only one of the two values is sent per call; Weltadex takes precedence when both
            // changed.
            if (lastValueWeltadex != health.weltadex)
            {
                WeltadexGameSocket.send("weltadexHealth", health.weltadex);
                nextSocketHealthUpdate = socketHealthUpdateInterval;
            }
            else if (lastValueEzzil != health.ezzil)
            {
                WeltadexGameSocket.send("ezzilHealth", health.ezzil);
                nextSocketHealthUpdate = socketHealthUpdateInterval;
            }
        }
        else
            nextSocketHealthUpdate -= Time.deltaTime;
        
        
        //player dies
        if( (health.weltadex <= 0 || health.ezzil <= 0) && !godMode)
        {
        	playerController.die();
            gameOverStart();
        }
        
        return retValue;
    }
    
    /// <summary>
    /// Reacts to negative amounts by picking damage variant 1 or 2 (the integer Random.Range
    /// excludes its upper bound), marking recentDamage and flashing the overlay. The flash is a
    /// fresh fade from 1 to 0 when the overlay is invisible, and a reset of the running tween
    /// otherwise.
    /// </summary>
    public static void checkForDamage(float amount)
    {

        if (amount < 0)
        {
            int randomInt = UnityEngine.Random.Range(1,3);
            playerController.playerDamage.intParameter = randomInt;
            recentDamage = true;
            
            if (generalInterface.hud.hudDamage.alpha == 0)
            {
                TweenAlpha tweenAlpha = TweenAlpha.Begin(generalInterface.hud.hudDamage.gameObject, generalInterface.hud.hudDamageFadeOut, 0);
                tweenAlpha.from = 1;
            }
            else if ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha)))
                ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha))).Reset();
        }
        
        checkCriticalHealth(amount);
    }
    
    /// <summary>
    /// Switches the damage overlay between a repeating pulse while the current character is below
    /// hudCriticalHealth and a single fade at or above it. Nothing happens if the overlay has no
    /// TweenAlpha.
    /// </summary>
    public static void checkCriticalHealth (float amount)
    {
        if ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha)))
        {
            if ((currentChar == Chars.Weltadex && health.weltadex < generalInterface.hud.hudCriticalHealth) || (currentChar == Chars.Ezzil && health.ezzil < generalInterface.hud.hudCriticalHealth))
            {
                // An amount of 0 comes from setCurrentChar, where no damage flash has started the
                // tween. It is therefore begun here before being set to ping-pong.
                if (amount == 0)
                {
                    TweenAlpha tweenDamage = TweenAlpha.Begin(generalInterface.hud.hudDamage.gameObject, generalInterface.hud.hudDamageFadeOut, 0);
                    tweenDamage.from = 1;
                }
                
                ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha))).style = UITweener.Style.PingPong;
                ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha))).duration = generalInterface.hud.hudDamageCriticalFadeOut;
            }
            else if ((currentChar == Chars.Weltadex && health.weltadex >= generalInterface.hud.hudCriticalHealth) || (currentChar == Chars.Ezzil && health.ezzil >= generalInterface.hud.hudCriticalHealth))
            {
                ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha))).style = UITweener.Style.Once;
                ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha))).duration = generalInterface.hud.hudDamageFadeOut;
                
                // Only healing that follows damage plays the fade once and clears the flag, so
                // steady healing does not keep replaying it.
                if (amount > 0)
                {
                    if (recentDamage)
                    {
                        ((TweenAlpha) generalInterface.hud.hudDamage.GetComponent(typeof(TweenAlpha))).Play(true);
                        recentDamage = false;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Abs keeps the healing amount non-negative even with a negative rate. The current character
    /// receives primaryCharFactor of it and the other character secondaryCharFactor, each through
    /// changePlayerHealth.
    /// </summary>
    public static void healPlayer ()
    {
        float amount = Mathf.Abs(Time.deltaTime * healing.rate);
        
        if (currentChar == Chars.Weltadex)
        {
            changePlayerHealth(amount*healing.primaryCharFactor, Chars.Weltadex);
            changePlayerHealth(amount*healing.secondaryCharFactor, Chars.Ezzil);
        }
        else
        {
            changePlayerHealth(amount*healing.primaryCharFactor, Chars.Ezzil);
            changePlayerHealth(amount*healing.secondaryCharFactor, Chars.Weltadex);
        }
    }

    //win
    
    public static void gameWon()
    {
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("gameWon",true);
            
        WeltadexTouchless.activateMenuTouchlessEffect(true);
        WeltadexTouchless.activateControllerInput(false);
        generalInterface.hud.gameWonOverlay.gameObject.SetActive(true);
        
        // The two arrays are in the same colour order, so index i copies each HUD counter's text
        // onto its matching game-won label.
        UILabel[] lightOfDreamsWon = new UILabel[5]{generalInterface.hud.gameWonLightOfDreamsViolett, generalInterface.hud.gameWonLightOfDreamsYellow, generalInterface.hud.gameWonLightOfDreamsBlue, generalInterface.hud.gameWonLightOfDreamsGreen, generalInterface.hud.gameWonLightOfDreamsRed};
        string[] text = new string[5]{generalInterface.hud.lightOfDreamsViolett.text, generalInterface.hud.lightOfDreamsYellow.text,
        generalInterface.hud.lightOfDreamsBlue.text, generalInterface.hud.lightOfDreamsGreen.text, generalInterface.hud.lightOfDreamsRed.text};
        
        for (int i=0; i < lightOfDreamsWon.Length; i++)
        {
            UILabel lightOfDream = lightOfDreamsWon[i];
            
            lightOfDream.text = text[i];
            // Labels pop in one after another. Each scales from 160 down to 100 over 0.4 s, and
            // label i starts after i × 0.4 s (the fifth at 1.6 s) together with its counter sound.
            TweenScale tween = TweenScale.Begin(lightOfDream.gameObject, 0.4f, new Vector3(100,100,1));
            tween.from = new Vector3(160,160,1);
            tween.delay = i*0.4f;
            WeltadexBackgroundAudio.playAudioClipInQueue(audioClips.lightOfDreamsCounter, i*0.4f, false, true);
        }
        
        // The pause ramp starts immediately, so the staggered tweens and sounds play while
        // timeScale falls to 0.
        pauseOverTime(true, 0.5f);
        
        // Difficulty and the restart control are handled everywhere except on a co-op slave.
        if (coopMode != CoopModes.Slave)
        {
            levelCleared(true);
            generalInterface.hud.gameWonRestart.setEnabled(true);
        }
        
        debugLog("Game won!");
    }    

    //game over
    
    public static void gameOverStart()
    {
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("gameOver",true);
            
        if (coopMode != CoopModes.Slave)
        {
    	    levelCleared(false);
            generalInterface.hud.restart.setEnabled(true);
        }
        
        //tween damage overlay to darkness
        Component[] sprites = generalInterface.hud.hudDamage.GetComponentsInChildren(typeof(UISprite));
        // The sprites are recoloured before the fade so that the overlay darkens the screen
        // instead of showing the damage colour.
        foreach (UISprite sprite in sprites)
        {
            sprite.color = Color.black;
        }
        
        TweenAlpha tween = TweenAlpha.Begin(generalInterface.hud.hudDamage.gameObject, generalInterface.hud.hudDamageFadeOut, 1);
        tween.style = UITweener.Style.Once;
        
        debugLog("Game over started ...");
        gameOverState = GameOverStates.Started;
    }
    
    /// <summary>
    /// Shows the restart overlay and moves control from the game controller to menu input. The
    /// Completed state stops any further Update work.
    /// </summary>
    public static void gameOverComplete()
    {
        generalInterface.hud.gameOverRestartOverlay.gameObject.SetActive(true);
        WeltadexTouchless.activateMenuTouchlessEffect(true);
        WeltadexTouchless.activateControllerInput(false);
        
        debugLog("Game over completed.");
        gameOverState = GameOverStates.Completed;
    }    

    public static void debugLog(string str)
    {
        if (debug)
            print ("WeltadexGame: "+str);
    }
    
    public static void warningLog(string str)
    {
        if (warnings)
            Debug.LogWarning("WeltadexGame Warning: "+str);
    }

    public static void pause (bool value)
    {
        if (value)
            Time.timeScale = 0;
        else
            Time.timeScale = 1;
    }
    
    /// <summary>
    /// Only one ramp is kept: starting one clears the other, so the two cannot push timeScale in
    /// opposite directions.
    /// </summary>
    public static void pauseOverTime (bool value, float time)
    {
        if (value)
        {
            pauseOver = time;         
            startOver = 0;
        }
        else
        {
            startOver = time;
            pauseOver = 0;         
        }
    }
    
    /// <summary>
    /// The chosen character's title turns in, health bar rises and special fades in, while the
    /// other character's do the reverse. Any value other than Weltadex takes the Ezzil branch.
    /// </summary>
    public static void setCurrentChar(Chars value)
    {
        currentChar = value;
        if (currentChar == Chars.Weltadex)
        {
            ActiveAnimation.Play((Animation)generalInterface.hud.weltadexTitle.GetComponent(typeof(Animation)), "hudCharTitleTurnIn", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.ezzilTitle.GetComponent(typeof(Animation)), "hudCharTitleTurnOut", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.weltadexHealth.GetComponent(typeof(Animation)), "hudHealthUp", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.ezzilHealth.GetComponent(typeof(Animation)), "hudHealthDown", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.weltadexSpecial.GetComponent(typeof(Animation)), "hudSpecialFadeIn", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.ezzilSpecial.GetComponent(typeof(Animation)), "hudSpecialFadeOut", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            
        }
        else
        {
            ActiveAnimation.Play((Animation)generalInterface.hud.ezzilTitle.GetComponent(typeof(Animation)), "hudCharTitleTurnIn", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.weltadexTitle.GetComponent(typeof(Animation)), "hudCharTitleTurnOut", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.ezzilHealth.GetComponent(typeof(Animation)), "hudHealthUp", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.weltadexHealth.GetComponent(typeof(Animation)), "hudHealthDown", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.ezzilSpecial.GetComponent(typeof(Animation)), "hudSpecialFadeIn", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
            ActiveAnimation.Play((Animation)generalInterface.hud.weltadexSpecial.GetComponent(typeof(Animation)), "hudSpecialFadeOut", Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
        }
        
        // With co-op on, the dial is turned only when the new character equals coopChar.
        if (coopMode != CoopModes.None && currentChar == coopChar)
            ((WeltadexDial) generalInterface.hud.switchDial.GetComponent(typeof(WeltadexDial))).dialToChar(currentChar);
        
        // Re-evaluates the critical-health pulse for the newly current character without treating
        // the switch as damage or healing.
        checkCriticalHealth(0);
    }

    
    /// <summary>
    /// The HUD shows the absolute count, so a negative stored value displays without its sign. Only
    /// the master broadcasts the stored value.
    /// </summary>
    public static void setLightOfDreamsBlue (float value)
    {
        lightOfDreams.blue = value;
        generalInterface.hud.lightOfDreamsBlue.text = Mathf.Abs(lightOfDreams.blue).ToString();
        addBounceUpTween(generalInterface.hud.lightOfDreamsBlue.gameObject, 1, 1.5f);
        
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("lightOfDreamsBlue", lightOfDreams.blue);
    }
    
    public static void setLightOfDreamsGreen (float value)
    {
        lightOfDreams.green = value;
        generalInterface.hud.lightOfDreamsGreen.text = Mathf.Abs(lightOfDreams.green).ToString();
        addBounceUpTween(generalInterface.hud.lightOfDreamsGreen.gameObject, 1, 1.5f);
        
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("lightOfDreamsGreen", lightOfDreams.green);
    }
    
    public static void setLightOfDreamsRed (float value)
    {
        lightOfDreams.red = value;
        generalInterface.hud.lightOfDreamsRed.text = Mathf.Abs(lightOfDreams.red).ToString();
        addBounceUpTween(generalInterface.hud.lightOfDreamsRed.gameObject, 1, 1.5f);
        
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("lightOfDreamsRed", lightOfDreams.red);
    }
    
    public static void setLightOfDreamsViolett (float value)
    {
        lightOfDreams.violett = value;
        generalInterface.hud.lightOfDreamsViolett.text = Mathf.Abs(lightOfDreams.violett).ToString();
        addBounceUpTween(generalInterface.hud.lightOfDreamsViolett.gameObject, 1, 1.5f);
        
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("lightOfDreamsViolett", lightOfDreams.violett);
    }
    
    public static void setLightOfDreamsYellow (float value)
    {
        lightOfDreams.yellow = value;
        generalInterface.hud.lightOfDreamsYellow.text = Mathf.Abs(lightOfDreams.yellow).ToString();
        addBounceUpTween(generalInterface.hud.lightOfDreamsYellow.gameObject, 1, 1.5f);
        
        if (coopMode == CoopModes.Master)
            WeltadexGameSocket.sendImportant("lightOfDreamsYellow", lightOfDreams.yellow);
    }

    //helper
    
    public static void addBounceUpTween (GameObject gameObj, float duration, float scaleFactor)
    {
        // An existing TweenScale's target is used as the rest scale, because localScale read
        // mid-bounce would already be enlarged. Example: a rest scale of (1,1,1) with factor 1.5
        // jumps to 1.5 and shrinks back over the duration.
        Vector3 to;
        if ((TweenScale) gameObj.GetComponent(typeof(TweenScale)))
            to = ((TweenScale)gameObj.GetComponent(typeof(TweenScale))).to;
        else
            to = gameObj.transform.localScale;
            
        TweenScale tween = TweenScale.Begin(gameObj, duration, to);
        tween.from = to * scaleFactor;
    }
    
    /// <summary>
    /// The change is measured before clamping, so overhealing still reports the full requested
    /// amount to checkForDamage. The stored value is kept between 0 and origHealth.weltadex.
    /// </summary>
    public static float setWeltadexHealth (float value)
    {
        float healthChange = value - health.weltadex;
        health.weltadex = value;
        health.weltadex = Mathf.Clamp(health.weltadex, 0, origHealth.weltadex);
        // The clamped health is mapped with an input range of 0 to origHealth.weltadex and an
        // output range of 0 to 250, and the result becomes the bar's x scale.
        float newValueX = WeltadexUtils.map(health.weltadex, 0, origHealth.weltadex, 0, 250);
        Vector3 weltadexBarScale = generalInterface.hud.weltadexHealthBar.transform.localScale;
        weltadexBarScale.x = newValueX;
        generalInterface.hud.weltadexHealthBar.transform.localScale = weltadexBarScale;
        
        checkForDamage(healthChange);
        
        return health.weltadex;
    }
    
    /// <summary>
    /// Same steps as setWeltadexHealth, applied to Ezzil's value, bound and bar.
    /// </summary>
    public static float setEzzilHealth (float value)
    {
        float healthChange = value - health.ezzil;
        health.ezzil = value;
        health.ezzil = Mathf.Clamp(health.ezzil, 0, origHealth.ezzil);
        float newValueX = WeltadexUtils.map(health.ezzil, 0, origHealth.ezzil, 0, 250);
        Vector3 ezzilBarScale = generalInterface.hud.ezzilHealthBar.transform.localScale;
        ezzilBarScale.x = newValueX;
        generalInterface.hud.ezzilHealthBar.transform.localScale = ezzilBarScale;
        
        checkForDamage(healthChange);
        
        return health.ezzil;
    }

    /// <summary>
    /// Sets the fill of the HUD image for a known reloadable name. Any other name is ignored.
    /// </summary>
    public static void setReloadableGUI(string reloadableName, float normValue)
    {
        switch (reloadableName)
        {
            case "weltadexSpell":
                generalInterface.hud.weltadexSpell.fillAmount = normValue;
                break;
            case "ezzilSpecialAttack":
                generalInterface.hud.ezzilSpecialAttack.fillAmount = normValue;
                break;
        }
    }
    #endregion
}
