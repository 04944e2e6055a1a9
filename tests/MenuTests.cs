/*
 * Drives the game menu through scripted Run commands (frames, click, check, slide, wait,
 * external). It then checks PlayerPrefs, whether the menu is shown, and the statics of the running
 * game. Each test gathers Engine.log lines in its own list, so calls such as Application.OpenURL
 * can be asserted. Several tests reset the engine and reload mainMenu to show that stored settings
 * are read back on the next start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest, System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with an empty list.
    /// </summary>
    readonly List<string> logs = new List<string>();

    public MenuTests() { Engine.log = logs.Add; }

    /// <summary>
    /// Console logging is restored before the base cleanup runs, so later lines stop going into
    /// this test's list.
    /// </summary>
    void System.IDisposable.Dispose() { Engine.log = System.Console.WriteLine; Dispose(); }

    static WeltadexGameMenu Menu { get { return WeltadexGameMenu.menu; } }
    /// <summary>
    /// Reads activeSelf of the menu's interface object, not its state in the hierarchy.
    /// </summary>
    static bool Shown { get { return Menu._interface.activeSelf; } }
    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a wrong name fails here
    /// with an exception.
    /// </summary>
    static float Alpha(string name) { return GameObject.Find(name).GetComponent<WeltadexGameMenuWidget>().alpha; }

    [Fact]
    public void SettingsAreStoredAndReadBackOnTheNextStart()
    {
        // Commands are separated by newlines and run in order; two frames pass before PlayerPrefs
        // are read.
        Run("slide difficulty 0.8\ncheck autoAim false\nframes 2");
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("difficulty"), 3);
        // Booleans are stored as strings in bool.ToString form, so "False" is capitalised.
        Assert.Equal("False", PlayerPrefs.GetString("autoAim"));

        // A restart: reset the engine, register the scenes again and load mainMenu, so settings
        // can only come from PlayerPrefs.
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("mainMenu");
        Host.Frames(2);
        Assert.Equal(0.8f, WeltadexGameMenu.settings.difficulty.sliderValue, 3);
        Assert.False(WeltadexGameMenu.settings.autoAim.isChecked);
        // A slider value of 0.8 reaches the game as a normalized difficulty of 0.8.
        Assert.Equal(0.8f, WeltadexGame.normalizedDifficulty, 3);
    }

    // The menu's handlers, reached through its controls, store each setting and change the game that runs.
    [Fact]
    public void SettingsChangedInTheMenuReachTheRunningGame()
    {
        Play();
        // Escape first opens the menu over the level so its controls can be used.
        Run("frames 1 key=Escape\nclick touchesInput\ncheck gyro true\nslide touchstickSensitivity 0.3\ncheck autoAim false\n"
            + "slide leapSensitivity 0\nslide difficulty 0.2\ncheck dynamicDifficulty false\ncheck debug true\ncheck godMode true\ncheck demo true");
        WeltadexTouchstick stick = WeltadexGame.generalInterface.hud.touchsticks.touchstickL;
        Assert.Equal((int)InputModes.Touches, PlayerPrefs.GetInt("inputMode"));
        Assert.Equal(InputModes.Touches, WeltadexGame.inputMode);
        Assert.True(stick.gameObject.activeSelf);
        // Only the tick of the chosen input mode is visible, at alpha 1; the other two are at 0.
        Assert.Equal(new[] { 0f, 0f, 1f }, new[] { Alpha("defaultCheckBoxCheck"), Alpha("leapCheckBoxCheck"), Alpha("touchesCheckBoxCheck") });
        Assert.True(stick.gyro);
        Assert.Equal(0.3f, stick.normalizedSensitivity, 3);
        Assert.False(WeltadexThirdPersonController.autoAim);
        // A leap sensitivity slid to 0 is expected to be stored as 0.0001, compared exactly.
        Assert.Equal(0.0001f, PlayerPrefs.GetFloat("leapSensitivity"));
        Assert.Equal(0.2f, WeltadexGame.normalizedDifficulty, 3);
        Assert.True(WeltadexGameMenu.debug);
        // Select keeps the key order, so each expected string lines up with its key.
        Assert.Equal(new[] { "True", "False", "False", "True", "True", "True" },
            new[] { "gyro", "autoAim", "dynamicDifficulty", "debug", "godMode", "demo" }.Select(k => PlayerPrefs.GetString(k)));
    }

    // Play loads the level through loadLevel with its progress, the menu hides after it; Escape pauses and resumes.
    [Fact]
    public void PlayLoadsTheLevelHidesTheMenuAndEscapeTogglesThePause()
    {
        Run("frames 1 key=Escape");
        Assert.True(Shown);   // no level yet: the menu cannot be dismissed
        Run("click play\nframes 2");
        Assert.Equal(0.5f, Menu.loading.progress);   // shown while the load was half done
        Run("frames 20");
        Assert.Equal("level1", Application.loadedLevelName);
        Assert.True(Shown);
        // The menu is still shown right after the level loads and hides once half a second has
        // passed.
        Run("wait 0.5");
        Assert.False(Shown);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Menu.menuCam.GetComponent<AudioListener>().enabled);

        // Escape pauses by setting timeScale to 0, and continue sets it back to 1.
        Run("frames 1 key=Escape");
        Assert.True(Shown);
        Assert.Equal(0f, Time.timeScale);
        Run("click continue");
        Assert.False(Shown);
        Assert.Equal(1f, Time.timeScale);

        Run("external externalClickCredits");   // the web page around the game
        Assert.True(Shown);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Application.OpenURL credits.html", logs);
        // The log is cleared so the next check proves the menu's credits button opens the page a
        // second time.
        logs.Clear();
        Run("click credits\nexternal externalSlideDifficulty 0.8");
        Assert.Contains("Application.OpenURL credits.html", logs);
        Assert.Equal(0.8f, WeltadexGameMenu.settings.difficulty.sliderValue, 3);
        Assert.Equal(0.8f, WeltadexGame.normalizedDifficulty, 3);

        Run("click exit");
        // Exit is observed through Engine.quitRequested.
        Assert.True(Engine.quitRequested);
    }

    // setSettings on a first start: every setting gets its default, stored and shown.
    [Fact]
    public void FirstStartStoresTheDefaultOfEverySetting()
    {
        // No command runs first, so these values come from the start alone.
        Assert.Equal((int)InputModes.Default, PlayerPrefs.GetInt("inputMode"));
        Assert.Equal(1f, Alpha("defaultCheckBoxCheck"));
        foreach (string slider in new[] { "leapSensitivity", "touchstickSensitivity", "difficulty" })
            Assert.Equal(0.5f, PlayerPrefs.GetFloat(slider));
        Assert.Equal(new[] { "False", "True", "True", "False", "False", "False", "True" },
            new[] { "gyro", "dynamicDifficulty", "autoAim", "debug", "godMode", "demo", "settingsSet" }.Select(k => PlayerPrefs.GetString(k)));
        WeltadexGameMenu.settings.difficulty.sliderValue = 0;
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("mainMenu");
        Assert.Equal(0f, WeltadexGameMenu.settings.difficulty.sliderValue);   // once set, a stored 0 stands
    }

    // clickPlay: with demo checked it loads the demo level instead of level1.
    [Fact]
    public void PlayLoadsTheDemoWhenDemoIsChecked()
    {
        Run("check demo true\nclick play\nwait 0.5");
        Assert.Equal("demo", Application.loadedLevelName);
    }

    // WeltadexGameMenuWidget: without a widget of its own its alpha goes to the tween target (and its TweenColor);
    // a button made disabled, or disabled for all platforms, takes no click.
    [Fact]
    public void WidgetAlphaGoesToItsTweenTargetAndDisabledButtonsTakeNoClick()
    {
        var go = new GameObject("shareButton");
        go.AddComponent<BoxCollider>();
        var target = new GameObject("shareLabel").AddComponent<UISprite>();
        go.AddComponent<UIButton>().tweenTarget = target.gameObject;
        var tween = target.gameObject.AddComponent<TweenColor>();   // NGUI's button colour tween lives on its target
        var w = go.AddComponent<WeltadexGameMenuWidget>();
        w.weltadexGameMenuFunction = "clickExit";
        // _alpha is set before the first frame, and that frame applies it to the tween target.
        w._alpha = 0.4f;
        Host.Frames(1);
        Assert.Equal(0.4f, target.alpha);
        // Setting alpha writes through at once, with no frame in between.
        w.alpha = 0.7f;
        Assert.Equal(new[] { 0.7f, 0.7f, 0.7f }, new[] { target.alpha, tween.from.a, tween.to.a });
        // A disabled button leaves quitRequested false; once enabled again, its click reaches
        // clickExit.
        w.setEnabled(false);
        Run("click shareButton");
        Assert.False(Engine.quitRequested);
        w.setEnabled(true);
        Run("click shareButton");
        Assert.True(Engine.quitRequested);

        var all = new GameObject("allDisabled");
        all.AddComponent<BoxCollider>();
        all.AddComponent<UIButton>();
        // Platforms.All disables the button on any platform; one frame applies it.
        all.AddComponent<WeltadexGameMenuWidget>().buttonPlatformDisabled = Platforms.All;
        Host.Frames(1);
        Assert.False(all.GetComponent<UIButton>().isEnabled);
    }
}
