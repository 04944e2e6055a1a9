/*
 * Serializable holder classes that group inspector-set references and tuning values. They cover UI
 * panels, labels and sprites for the HUD, the gameplay UI, touchsticks, audio, per-colour
 * collectible counts, character health, healing and reloadables. Apart from Levels, none of them
 * has logic. Other code reaches them through fields such as WeltadexGame.generalInterface.
 */
using System;
using UnityEngine;

[Serializable]
public class Levels
{
	/// <summary>
	/// The scene names are static, and NonSerialized keeps them out of serialization, so code reads
	/// them directly through the class.
	/// </summary>
	[NonSerialized]
	public static string mainMenu = "mainMenu";
	[NonSerialized]
	public static string coopController = "coopController";
	[NonSerialized]
	public static string demo = "demo";
	[NonSerialized]
	public static string level1 = "level1";
}

[Serializable]
public class GeneralInterface
{
	public InterfaceHUD hud;
	public InterfaceGameplay gameplay;
	public Transform mainMenu;
}
	
[Serializable]
public class InterfaceHUD
{
	public UIPanel hudDamage;
	public float hudDamageFadeOut = 1;
	public float hudDamageCriticalFadeOut = 0.3f;
	public float hudCriticalHealth = 10;
	
	public UILabel lightOfDreamsBlue;
	public UILabel lightOfDreamsGreen;
	public UILabel lightOfDreamsRed;
	public UILabel lightOfDreamsViolett;
	public UILabel lightOfDreamsYellow;

	public UISprite switchDial;

	public Touchsticks touchsticks;
	
	public UIPanel waitForCoopOverlay;
	public UIPanel waitForLeapCalibrationOverlay;
	public UISprite leapCalibrating;
	
	public UIPanel gameOverRestartOverlay;
	public WeltadexGameMenuWidget restart;
	
	public UIPanel gameWonOverlay;
	public WeltadexGameMenuWidget gameWonRestart;
	public UILabel gameWonLightOfDreamsBlue;
	public UILabel gameWonLightOfDreamsGreen;
	public UILabel gameWonLightOfDreamsRed;
	public UILabel gameWonLightOfDreamsViolett;
	public UILabel gameWonLightOfDreamsYellow;
		
	public UIPanel weltadexHealth;
	public UISprite weltadexHealthBar;
	public UISprite weltadexTitle;
	public UIPanel weltadexSpecial;
	public UISprite weltadexSpell;

	public UIPanel ezzilHealth;
	public UISprite ezzilHealthBar;
	public UISprite ezzilTitle;
	public UIPanel ezzilSpecial;
	public UISprite ezzilSpecialAttack;
}

[Serializable]
public class GameAudioClips
{
	public AudioClip lightOfDreamsCounter;
}

[Serializable]
public class InterfaceGameplay
{
	public UIPanel panel;
	/// <summary>
	/// The enemy controller uses this camera as the UI camera for floating enemy widgets.
	/// </summary>
	public Camera camera;
}

[Serializable]
public class Touchsticks
{
	public WeltadexTouchstick touchstickL;
	public WeltadexTouchstick touchstickR;
}

[Serializable]
public class LightOfDreams
{
	public float blue;
	public float green;
	public float red;
	public float violett;
	public float yellow;
}

[Serializable]
public class WeltadexEzzilHealth
{
    public float weltadex = 100;
    public float ezzil = 120;
}

[Serializable]
public class HealingProperties
{
    public float rate = 0.25f;
    
    /// <summary>
    /// Separate factors for the primary and secondary character, scaling the base rate.
    /// </summary>
    public float primaryCharFactor = 2f;
    public float secondaryCharFactor = 1f;
}

[Serializable]
public class Reloadables
{
	public WeltadexReloadable weltadexSpell;
	public WeltadexReloadable ezzilSpecialAttack;
}
