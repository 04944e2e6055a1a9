// The host that stands in for the engine's part: builds in code the scenes, prefabs and resources
// the scripts look for, as the Unity scene and prefab files did. Scenes.Register() registers
// "mainMenu" and the level (served for "level1", "demo" and "coopController").
// World layout (metres, the level runs along +z): death zone z -15..-9, player start z 0, BoneMage
// at z 30 (wakes within 25 m, sees 12 m), audio zone around it, rehealth zone z 47..53, level end
// at z 70 (3 m). The UIs live far off on x: menu x 10000, touchless board x 20000, HUD x 30000;
// their UI units are screen pixels around the screen centre (1024x768).
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;
using RAIN.Ontology;
using RAIN.Sensors;
using Pathfinding;

/// <summary>
/// Register must run before any scene loads: the scene builders read the prefabs it stores in the
/// static fields below.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These stay null until Register fills them.
    /// </summary>
    public static GameObject menuPrefab, enemyHealthPrefab, weltadexSpellPrefab, ezzilBlastPrefab, boneMageSpellPrefab, boneMageBlastPrefab;
    public static GameObject[] lightPrefabs;
    public static ParticleSystem touchWeltadexPrefab, touchEzzilPrefab;
    /// <summary>
    /// Slot 0 is null so an ItemAspects value can index the array directly: aspect 3 gives "Red",
    /// so its object is named "lightOfDreamsRed".
    /// </summary>
    public static readonly string[] lightNames = { null, "Blue", "Green", "Red", "Violett", "Yellow" };

    public static void Register()
    {
        touchWeltadexPrefab = Prefab(Go("touchEffectWeltadex")).AddComponent<ParticleSystem>();
        touchEzzilPrefab = Prefab(Go("touchEffectEzzil")).AddComponent<ParticleSystem>();
        menuPrefab = Prefab(BuildMenu());
        enemyHealthPrefab = Prefab(BuildHealthBar());
        // The player's projectile hits the "enemyHit" aspect for 2 s; the BoneMage's hits
        // "playerHit" for 3 s. These are the aspect names BuildEnemy and BuildPlayer give their
        // Entities.
        weltadexSpellPrefab = Prefab(BuildProjectile("weltadexSpell", "enemyHit", 2));
        boneMageSpellPrefab = Prefab(BuildProjectile("boneMageSpell", "playerHit", 3));
        ezzilBlastPrefab = Prefab(BuildBlastEffect("ezzilBlast"));
        boneMageBlastPrefab = Prefab(BuildBoneMageBlast());
        lightPrefabs = new GameObject[6];
        // Only slots 1 to 5 get prefabs; slot 0 stays null, as in lightNames.
        for (int i = 1; i <= 5; i++) lightPrefabs[i] = Prefab(BuildLight((ItemAspects)i));
        Engine.RegisterResource("_gameTouchlessController", BuildTouchless());
        // The level name is only a key here. All three level names build the same level, and a
        // builder runs when its scene loads.
        Engine.RegisterScene("mainMenu", BuildMainMenuScene);
        Engine.RegisterScene("level1", BuildLevel);
        Engine.RegisterScene("demo", BuildLevel);
        Engine.RegisterScene("coopController", BuildLevel);
    }

    // ---------------- helpers ----------------
    static GameObject Prefab(GameObject go) { return Engine.MakePrefab(go); }
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        // The position is set after parenting, so it is relative to the parent; without a parent
        // it is a world position.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }
    static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Go(name, parent, x, y, z).AddComponent<T>();
    }
    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center)
    {
        var b = go.AddComponent<BoxCollider>();
        b.size = size;
        b.center = center;
        return b;
    }
    /// <summary>
    /// Clips are half a second long unless a length is given.
    /// </summary>
    static AudioClip Clip(string name, float length = 0.5f) { return new AudioClip(name, length); }
    static AudioClip[] Clips(string name, int n)
    {
        var a = new AudioClip[n];
        // Numbered from 1: Clips("boneMageStep", 2) gives boneMageStep1 and boneMageStep2.
        for (int i = 0; i < n; i++) a[i] = Clip(name + (i + 1));
        return a;
    }
    static AudioSource Audio(GameObject go, AudioClip clip = null, bool loop = false)
    {
        var a = go.AddComponent<AudioSource>();
        // Nothing plays until a script calls Play; BuildBlastEffect switches this back on for its
        // sound.
        a.playOnAwake = false;
        a.clip = clip;
        a.loop = loop;
        return a;
    }
    static CharAudioSources Sources(GameObject go)
    {
        // Four separate sources on one object, so movement, voice, effects and attacks can sound
        // at the same time.
        return new CharAudioSources { movement = Audio(go), voice = Audio(go), effects = Audio(go), attacks = Audio(go) };
    }
    static ParticleSystem Particles(string name, Transform parent, bool play = false)
    {
        var p = Add<ParticleSystem>(name, parent);
        p.playOnAwake = play;
        return p;
    }
    static Camera UICam(string name, Transform parent, float z, bool events)
    {
        var cam = Add<Camera>(name, parent, 0, 0, z);
        cam.orthographic = true;
        // Half the screen height as the orthographic size makes one unit one pixel: a 768-pixel
        // screen gives 384.
        cam.orthographicSize = Screen.height / 2f;
        cam.depth = 1;
        // Only cameras with a UICamera take NGUI events, and Host's OnScreen looks only at those,
        // so a camera built with events false never counts as showing a widget.
        if (events) cam.gameObject.AddComponent<UICamera>();
        return cam;
    }
    static WeltadexGameMenuWidget Button(string name, Transform parent, float x, float y, string function, params string[] args)
    {
        var go = Go(name, parent, x, y);
        go.AddComponent<UISprite>();
        // A 180×44 collider at the button's centre is what touch raycasts and Host's click checks
        // find.
        Box(go, new Vector3(180, 44, 1), Vector3.zero);
        go.AddComponent<UIButton>();
        var w = go.AddComponent<WeltadexGameMenuWidget>();
        // The name of the menu function to call, with its arguments.
        w.weltadexGameMenuFunction = function;
        w.optionalParameters = args;
        return w;
    }
    /// <summary>
    /// A mark has no collider, so it can't be clicked. It starts at the given alpha, and Host's ui
    /// command reports marks ending in CheckBoxCheck or CheckBoxCross by that alpha.
    /// </summary>
    static WeltadexGameMenuWidget Mark(string name, Transform parent, float x, float alpha)
    {
        var go = Go(name, parent, x, 0);
        go.AddComponent<UISprite>();
        var w = go.AddComponent<WeltadexGameMenuWidget>();
        w._alpha = alpha;
        return w;
    }
    static UISlider Slider(string name, Transform parent, float x, float y, GameObject receiver, string function)
    {
        var go = Go(name, parent, x, y);
        go.AddComponent<UISprite>();
        Box(go, new Vector3(180, 30, 1), Vector3.zero);
        var s = go.AddComponent<UISlider>();
        s.eventReceiver = receiver;
        s.functionName = function;
        return s;
    }
    static UICheckbox Checkbox(string name, Transform parent, float x, float y, GameObject receiver, string function)
    {
        var go = Go(name, parent, x, y);
        Box(go, new Vector3(180, 44, 1), Vector3.zero);
        var c = go.AddComponent<UICheckbox>();
        // The check sprite is a child named after the checkbox plus "Check", 70 units to its left.
        c.checkSprite = Add<UISprite>(name + "Check", go.transform, -70);
        c.eventReceiver = receiver;
        c.functionName = function;
        return c;
    }
    static Animation Anim(GameObject go, params string[] clips)
    {
        var a = go.AddComponent<Animation>();
        a.playAutomatically = false;
        a.clips = System.Array.ConvertAll(clips, c => new AnimationClip(c, 0.5f));
        return a;
    }

    // ---------------- the menu (prefab) ----------------
    static GameObject BuildMenu()
    {
        GameObject root = Go("_gameMenuController", null, 10000, 0, 0);
        // The root carries the menu and the socket and is the event receiver for the sliders,
        // checkboxes and address field below.
        var menu = root.AddComponent<WeltadexGameMenu>();
        root.AddComponent<WeltadexGameSocket>();
        Transform t = root.transform;
        GameObject ui = Go("interface", t);
        menu._interface = ui;
        // An event camera at z -100, in front of the menu's panels.
        menu.menuCam = UICam("menuCam", ui.transform, -100, true);
        menu.menuCam.gameObject.AddComponent<AudioListener>();
        menu.mainPanel = Add<UIPanel>("mainPanel", ui.transform);
        Transform main = menu.mainPanel.transform;

        menu.continuePanel = Add<UIPanel>("continuePanel", main);
        Button("continue", menu.continuePanel.transform, -100, -300, "hideUnforced");
        Button("restart", menu.continuePanel.transform, 100, -300, "clickRestart");

        menu.mainMenu = Add<UIPanel>("mainMenu", main);
        Transform mm = menu.mainMenu.transform;
        menu.mainMenuPlay = Button("play", mm, -300, 250, "clickPlay").GetComponent<UIButton>();
        menu.newCoopGame = Button("newCoopGame", mm, -300, 190, "clickNewCoopGame");
        // The two coop buttons start disabled.
        menu.newCoopGame.buttonEnabled = false;
        menu.joinCoopGame = Button("joinCoopGame", mm, -300, 130, "");
        menu.joinCoopGame.buttonEnabled = false;
        // An empty function name, with the credits page as its request URL.
        WeltadexGameMenuWidget credits = Button("credits", mm, -300, 70, "");
        credits.requestUrl = "credits.html";
        menu.mainMenuCredits = credits.GetComponent<UIButton>();
        Button("exit", mm, -300, 10, "clickExit");

        // The character choice waits off screen (where clickJoinCoopGameAs* puts it back) until
        // joinCoopGame slides it in.
        menu.coopModeCharChoice = Add<UIPanel>("coopModeCharChoice", main, 1294.312f);
        var slideIn = menu.coopModeCharChoice.gameObject.AddComponent<TweenPosition>();
        // The tween starts from the panel's off-screen position and stays disabled until the
        // UIButtonTween on joinCoopGame, which targets it, sets it going.
        slideIn.from = menu.coopModeCharChoice.transform.localPosition;
        slideIn.duration = 0.3f;
        slideIn.enabled = false;
        menu.joinCoopGame.gameObject.AddComponent<UIButtonTween>().tweenTarget = slideIn.gameObject;
        Button("joinAsWeltadex", menu.coopModeCharChoice.transform, -300, -70, "clickJoinCoopGameAsWeltadex");
        Button("joinAsEzzil", menu.coopModeCharChoice.transform, -300, -130, "clickJoinCoopGameAsEzzil");

        menu.coopMode = Add<UIPanel>("coopMode", main);
        GameObject address = Go("coopServerAddress", menu.coopMode.transform, -300, -210);
        Box(address, new Vector3(300, 44, 1), Vector3.zero);
        var input = address.AddComponent<UIInput>();
        // The label is both the input's label and the menu's address field, and it starts with the
        // default server address.
        input.label = menu.coopServerAddressAddress = Add<UILabel>("coopServerAddressLabel", address.transform);
        input.label.text = "http://localhost:3000/";
        input.eventReceiver = root;
        // Submitting the field sends checkCoopServerAddress to the menu root.
        input.functionName = "checkCoopServerAddress";
        // The check and the cross sit at the same spot and both start hidden.
        menu.coopServerCheckBoxCheck = Mark("coopServerCheckBoxCheck", address.transform, 170, 0);
        menu.coopServerCheckBoxCross = Mark("coopServerCheckBoxCross", address.transform, 170, 0);
        menu.checkCoopServerActivityIndicator = Add<WeltadexActivityIndicator>("checkCoopServerActivity", address.transform, 200);
        menu.checkCoopServerActivityIndicator.gameObject.AddComponent<UISprite>();
        menu.checkCoopServerActivityIndicator.activity = false;

        UIPanel settings = Add<UIPanel>("settings", main);
        Transform st = settings.transform;
        string[] modes = { "Default", "Leap", "Touches" };
        for (int i = 0; i < 3; i++)
        {
            string check = modes[i].ToLower() + "CheckBoxCheck";
            // Each input-mode button calls setInputMode with its mode and the name of its own
            // check mark. The second button is "leapInput" at y 190, and its argument
            // "leapCheckBoxCheck" names the mark placed 70 units to its left.
            Mark(check, Button(modes[i].ToLower() + "Input", st, 100, 250 - 60 * i, "setInputMode", modes[i], check).transform, -70, 0);
        }
        var s = menu._settings = new MenuSettings();
        s.leapSensitivity = Slider("leapSensitivity", st, 320, 250, root, "slideLeapSensitivity");
        s.touchstickSensitivity = Slider("touchstickSensitivity", st, 320, 190, root, "slideTouchstickSensitivity");
        s.difficulty = Slider("difficulty", st, 320, 130, root, "slideDifficulty");
        s.gyro = Checkbox("gyro", st, 100, 40, root, "clickGyro");
        s.dynamicDifficulty = Checkbox("dynamicDifficulty", st, 100, -20, root, "clickDynamicDifficulty");
        s.autoAim = Checkbox("autoAim", st, 100, -80, root, "clickAutoAim");
        s.debug = Checkbox("debug", st, 320, 40, root, "clickDebug");
        s.godMode = Checkbox("godMode", st, 320, -20, root, "clickGodMode");
        s.demo = Checkbox("demo", st, 320, -80, root, "clickDemo");

        // The loading panel waits 2000 units below the centre, off screen, with its bar at 0.
        menu.loading = Add<WeltadexLoading>("loading", main, 0, -2000);
        menu.loading.gameObject.AddComponent<UIPanel>();
        menu.loading.bar = Add<UISlider>("loadingBar", menu.loading.transform);
        menu.loading.bar.sliderValue = 0;
        // All six panels, the local settings panel included, are handed to the menu as one list.
        menu._panels = new[] { menu.mainMenu, menu.coopMode, menu.coopModeCharChoice, settings, menu.loading.GetComponent<UIPanel>(), menu.continuePanel };
        return root;
    }

    static void BuildMainMenuScene()
    {
        // The intro is built each time the scene loads. The menu is instantiated only when
        // WeltadexGameMenu.menu isn't set yet, so a menu that already exists gets no second copy.
        BuildIntroVideo();
        if (WeltadexGameMenu.menu) return;
        var menu = (GameObject)Object.Instantiate(menuPrefab);
        UIInput input = menu.GetComponentInChildren<UIInput>();
        // A saved address replaces the default label text; without one, the prefab's text stays.
        input.text = PlayerPrefs.GetString("coopServerAddress", input.text);
    }

    /// <summary>The intro over the menu (in front of its panels), stopped by a click anywhere on it.</summary>
    static void BuildIntroVideo()
    {
        GameObject intro = Go("introVideo", null, 10000, 0, -10);
        intro.AddComponent<UIPanel>();
        // A screen-sized collider, so a click anywhere over the intro hits it.
        Box(intro, new Vector3(Screen.width, Screen.height, 1), Vector3.zero);
        var billboard = Add<UITexture>("videoBillboard", intro.transform);
        Audio(billboard.gameObject);
        var video = intro.AddComponent<WeltadexVideo>();
        video.videoBillboard = billboard;
        video.movieTexture = new MovieTexture();
        // A 30-second sound clip for the intro.
        video.movieAudioClip = Clip("introSound", 30);
    }

    // ---------------- prefabs ----------------
    static GameObject BuildHealthBar()
    {
        GameObject root = Go("enemyHealth");
        var bar = root.AddComponent<WeltadexGameplayGUIHealthBar>();
        // UIFollowTarget on the bar's root, beside the health bar script.
        root.AddComponent<UIFollowTarget>();
        bar.slider = Add<UISlider>("slider", root.transform);
        bar.slider.gameObject.AddComponent<UISprite>();
        return root;
    }

    static BoxSensor Sensor(GameObject go, string name, Vector3 size, Vector3 center)
    {
        // The sensor's name and its box collider go on the same object.
        var s = go.AddComponent<BoxSensor>();
        s.sensorName = name;
        Box(go, size, center);
        return s;
    }

    static GameObject BuildProjectile(string name, string aspect, float lifetime)
    {
        GameObject go = Go(name);
        // Gravity is off, so the projectile moves only as its script drives it.
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<ParticleSystem>();
        var p = go.AddComponent<WeltadexProjectile>();
        p.hitTouchAspect = aspect;
        p.lifetime = lifetime;
        // A 2×3×2 hit box centred on the projectile.
        p.hitSensor = Sensor(go, "hitSensor", new Vector3(2, 3, 2), Vector3.zero);
        return go;
    }

    static GameObject BuildBlastEffect(string name)
    {
        GameObject go = Go(name);
        go.AddComponent<Renderer>();
        // The one clip built here that plays on awake, so the blast sounds as soon as it is
        // created.
        Audio(go, Clip(name + "Sound")).playOnAwake = true;
        go.AddComponent<WeltadexBlastEffect>();
        return go;
    }

    static GameObject BuildBoneMageBlast()
    {
        GameObject go = Go("boneMageBlast");
        var b = go.AddComponent<WeltadexBlast>();
        b.hitTouchAspect = "playerHit";
        // A 4×3×4 hit box centred 1.5 m in front of the blast's origin.
        b.hitSensor = Sensor(go, "hitSensor", new Vector3(4, 3, 4), new Vector3(0, 0, 1.5f));
        // DestroyAfter removes the whole blast, its effect child included, after 1.5 s.
        go.AddComponent<DestroyAfter>().seconds = 1.5f;
        BuildBlastEffect("effect").transform.parent = go.transform;
        return go;
    }

    static GameObject BuildLight(ItemAspects aspect)
    {
        GameObject go = Go("lightOfDreams" + lightNames[(int)aspect]);
        go.AddComponent<WeltadexLightOfDreams>().aspect = aspect;
        go.AddComponent<ParticleSystem>();
        // The child Entity's aspect is the light's own name, e.g. "lightOfDreamsBlue": the names
        // BuildPlayer puts in the item sensor's focus of attention.
        Add<Entity>("aspect", go.transform).aspects.Add(go.name);
        return go;
    }

    static GameObject BuildTouchless()
    {
        GameObject root = Go("_gameTouchlessController", null, 20000, 0, 0);
        var tl = root.AddComponent<WeltadexTouchless>();
        GameObject ui = Go("touchlessInterface", root.transform);
        ui.AddComponent<UIPanel>();
        tl.__interface = ui;
        var board = Add<WeltadexTouchlessActionBoard>("actionBoard", ui.transform);
        // The board is scaled to the full screen in pixels.
        board.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
        // The touchless camera gets no UICamera, so it takes no NGUI events.
        board._cam = UICam("touchlessCam", ui.transform, -100, false);
        board._dynamicPanel = Add<UIPanel>("touchlessEffects", ui.transform).transform;
        // The touchless effect prefabs are made here, not in Register, because this builder runs
        // once, inside Register.
        board._touchlessEffectPrefab = Prefab(Go("touchlessEffect")).AddComponent<ParticleSystem>();
        board._touchlessEffectRingPrefab = Prefab(Go("touchlessRing")).AddComponent<UISprite>();
        board._touchlessGestureEffectWeltadexPrefab = Prefab(Go("touchlessGestureWeltadex")).AddComponent<ParticleSystem>();
        board._touchlessGestureEffectEzzilPrefab = Prefab(Go("touchlessGestureEzzil")).AddComponent<ParticleSystem>();
        board._gestureProperties = new TouchlessGestureProperties();
        tl._actionBoard = board;
        return root;
    }

    // ---------------- the level ----------------
    static void BuildLevel()
    {
        Go("temp");
        Go("gameItems");
        Go("A*");
        var lightGo = Go("mainLight");
        lightGo.transform.rotation = Quaternion.Euler(50, -30, 0);
        lightGo.AddComponent<WeltadexMainDirectionalLight>();

        GameObject music = Go("backgroundAudio");
        var bg = music.AddComponent<WeltadexBackgroundAudio>();
        // Both music loops start together, with the combat loop silent.
        bg._normal = Audio(music, Clip("musicNormal", 60), true);
        bg._combat = Audio(music, Clip("musicCombat", 60), true);
        bg._combat.volume = 0;
        bg._effect = Audio(music);
        bg._normal.Play();
        bg._combat.Play();

        GeneralInterface gi = BuildHud();
        GameObject player = BuildPlayer();
        GameObject rig = Go("cameraRig");
        rig.AddComponent<FollowTransform>().targetTransform = player.transform;
        // The camera sits 4 m above and 8 m behind the rig, which follows the player, and is
        // tilted 20 degrees down.
        var cam = Add<Camera>("mainCamera", rig.transform, 0, 4, -8);
        cam.transform.localRotation = Quaternion.Euler(20, 0, 0);
        // Tagged MainCamera, the tag Unity's Camera.main looks for.
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<AudioListener>();

        GameObject gameGo = Go("_gameController");
        var game = gameGo.AddComponent<WeltadexGame>();
        game._debug = game._warnings = false;
        game._inputMode = InputModes.Default;
        game._coopMode = CoopModes.None;
        game._coopChar = Chars.None;
        game._currentChar = Chars.Weltadex;
        // Damage and health difficulty factors both range from 0.5 to 1.5.
        game._difficultyDamageFactor = new FloatMinMax(0.5f, 1.5f);
        game._difficultyHealthFactor = new FloatMinMax(0.5f, 1.5f);
        game._generalInterface = gi;
        game._audioClips = new GameAudioClips { lightOfDreamsCounter = Clip("lightOfDreamsCounter", 0.3f) };
        game._lightOfDreams = new LightOfDreams();
        game._health = new WeltadexEzzilHealth();
        game._healing = new HealingProperties();
        // Two reloadables on the game object: the spell reloads in 5 s, the special attack in 8 s.
        // Their names match the HUD fill sprites BuildHud names after them.
        var spell = gameGo.AddComponent<WeltadexReloadable>();
        spell.reloadableName = "weltadexSpell";
        spell.reloadTime = 5;
        var special = gameGo.AddComponent<WeltadexReloadable>();
        special.reloadableName = "ezzilSpecialAttack";
        special.reloadTime = 8;
        game._reloadables = new Reloadables { weltadexSpell = spell, ezzilSpecialAttack = special };
        // The item types the game can drop; slot 0 is the null of lightPrefabs.
        game._gameItemTypes = lightPrefabs;
        gameGo.AddComponent<WeltadexFPSCounter>();

        // The ball is a root object, which is how Host's status finds it as "/ball".
        GameObject ball = Go("ball", null, 4, 0.5f, 8);
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<Rigidbody>().drag = 1;
        ball.AddComponent<RollABall>().speed = 100;
        GameObject water = Go("water", null, 0, 0, 10);
        var waterCam = Add<Camera>("waterCamera", null, 0, 5, -10);
        waterCam.transform.rotation = Quaternion.Euler(20, 0, 0);
        // The water camera uses the water object's transform as its plane.
        waterCam.gameObject.AddComponent<ObliqueNear>().plane = water.transform;

        BuildEnemy(new Vector3(0, 0, 30));

        GameObject zones = Go("zones");
        var death = Add<WeltadexGameDeathZone>("deathZone", zones.transform, 0, 0, -12);
        // A box 6 m deep centred at z -12 reaches from -15 to -9.
        Box(death.gameObject, new Vector3(12, 4, 6), new Vector3(0, 1, 0));
        Audio(death.gameObject, Clip("deathZoneSound"));
        var heal = Add<WeltadexGameRehealthZone>("rehealthZone", zones.transform, 0, 0, 50);
        // A box 6 m deep centred at z 50 covers 47 to 53.
        Box(heal.gameObject, new Vector3(6, 4, 6), new Vector3(0, 1, 0));
        Audio(heal.gameObject, Clip("rehealthSound", 2));
        heal.rehealthActiveEffect = Particles("rehealthEffect", heal.transform, true);
        // The effect starts playing but with emission off, so nothing shows until emission is
        // turned back on.
        heal.rehealthActiveEffect.enableEmission = false;
        var audioZone = Add<WeltadexGameAudioZone>("audioZone", zones.transform, 0, 0, 30);
        // A 30×30 m box around the BoneMage at z 30, with its cave sound looping at 0.8 volume.
        Box(audioZone.gameObject, new Vector3(30, 6, 30), new Vector3(0, 1, 0));
        Audio(audioZone.gameObject, Clip("boneMageCave", 20), true).volume = 0.8f;
        // The level end gets no collider or sound here.
        Add<WeltadexGameLevelEnd>("levelEnd", zones.transform, 0, 0, 70);
    }

    static GeneralInterface BuildHud()
    {
        GameObject root = Go("hud", null, 30000, 0, 0);
        root.AddComponent<UIPanel>();
        Transform t = root.transform;
        var gi = new GeneralInterface { hud = new InterfaceHUD(), gameplay = new InterfaceGameplay(), mainMenu = menuPrefab.transform };
        InterfaceHUD h = gi.hud;
        // The HUD camera takes events and sits at z -200.
        gi.gameplay.camera = UICam("hudCamera", t, -200, true);
        gi.gameplay.panel = Add<UIPanel>("gameplayPanel", t);

        h.hudDamage = Add<UIPanel>("hudDamage", t);
        // The damage flash starts invisible: a red sprite on a panel at alpha 0.
        h.hudDamage.alpha = 0;
        Add<UISprite>("hudDamageSprite", h.hudDamage.transform).color = new Color(1, 0, 0, 1);

        // Every counter label starts at "0".
        UILabel Label(string name, Transform parent, float x, float y) { var l = Add<UILabel>(name, parent, x, y); l.text = "0"; return l; }
        h.lightOfDreamsBlue = Label("lightOfDreamsBlue", t, 200, 350);
        h.lightOfDreamsGreen = Label("lightOfDreamsGreen", t, 250, 350);
        h.lightOfDreamsRed = Label("lightOfDreamsRed", t, 300, 350);
        h.lightOfDreamsViolett = Label("lightOfDreamsViolett", t, 350, 350);
        h.lightOfDreamsYellow = Label("lightOfDreamsYellow", t, 400, 350);

        var board = Add<WeltadexTouchActionBoard>("touchActionBoard", t, 0, 0, 10);
        // The touch board covers the screen at z 10. The overlays at z -5 sit nearer the HUD
        // camera than the board does.
        Box(board.gameObject, new Vector3(Screen.width, Screen.height, 1), Vector3.zero);
        board.dynamicPanel = Add<UIPanel>("touchEffects", t).transform;
        board._gestureProperties = new TouchGestureProperties();
        board.touchEffectWeltadex = new TouchEffectProperties { effectPrefab = touchWeltadexPrefab };
        board.touchEffectEzzil = new TouchEffectProperties { effectPrefab = touchEzzilPrefab };

        // 362 and 234 from the centre of a 1024×768 screen put the stick 150 pixels from the left
        // and bottom edges (512 - 362 and 384 - 234). The dial mirrors it on the right.
        var stick = Add<WeltadexTouchstick>("touchstickL", t, -362, -234);
        stick.gameObject.AddComponent<UISprite>();
        Box(stick.gameObject, new Vector3(200, 200, 1), Vector3.zero);
        // Stick travel runs from 40 to 100 units and its dead zone from 5 to 20.
        stick.moveRadius = new FloatMinMax(40, 100);
        stick.deadRadius = new FloatMinMax(5, 20);
        h.touchsticks = new Touchsticks { touchstickL = stick };
        h.switchDial = Add<UISprite>("switchDial", t, 362, -234);
        h.switchDial.gameObject.AddComponent<WeltadexDial>();
        Box(h.switchDial.gameObject, new Vector3(160, 160, 1), Vector3.zero);

        h.waitForCoopOverlay = Add<UIPanel>("waitForCoopOverlay", t);
        Add<UILabel>("waitingForPartner", h.waitForCoopOverlay.transform).gameObject.AddComponent<WeltadexWaitingDots>();
        // The waiting, game-over and game-won overlays are built and then hidden.
        h.waitForCoopOverlay.gameObject.SetActive(false);
        h.waitForLeapCalibrationOverlay = Add<UIPanel>("waitForLeapCalibrationOverlay", t);
        h.leapCalibrating = Add<UISprite>("leapCalibrating", t);

        h.gameOverRestartOverlay = Add<UIPanel>("gameOverRestartOverlay", t, 0, 0, -5);
        h.restart = Button("restart", h.gameOverRestartOverlay.transform, 0, -100, "clickRestart");
        // Both restart buttons start disabled.
        h.restart.buttonEnabled = false;
        h.gameOverRestartOverlay.gameObject.SetActive(false);
        h.gameWonOverlay = Add<UIPanel>("gameWonOverlay", t, 0, 0, -5);
        Transform won = h.gameWonOverlay.transform;
        h.gameWonRestart = Button("gameWonRestart", won, 0, -100, "clickRestart");
        h.gameWonRestart.buttonEnabled = false;
        h.gameWonLightOfDreamsBlue = Label("gameWonLightOfDreamsBlue", won, -200, 0);
        h.gameWonLightOfDreamsGreen = Label("gameWonLightOfDreamsGreen", won, -100, 0);
        h.gameWonLightOfDreamsRed = Label("gameWonLightOfDreamsRed", won, 0, 0);
        h.gameWonLightOfDreamsViolett = Label("gameWonLightOfDreamsViolett", won, 100, 0);
        h.gameWonLightOfDreamsYellow = Label("gameWonLightOfDreamsYellow", won, 200, 0);
        h.gameWonOverlay.gameObject.SetActive(false);

        foreach (string c in new[] { "weltadex", "ezzil" })
        {
            // Weltadex's health panel sits at x -400 and Ezzil's at x -100, both at the top of the
            // screen.
            UIPanel health = Add<UIPanel>(c + "Health", t, c == "weltadex" ? -400 : -100, 350);
            Anim(health.gameObject, "hudHealthUp", "hudHealthDown");
            UISprite bar = Add<UISprite>(c + "HealthBar", health.transform);
            bar.transform.localScale = new Vector3(250, 20, 1);
            UISprite title = Add<UISprite>(c + "Title", health.transform, 0, 30);
            Anim(title.gameObject, "hudCharTitleTurnIn", "hudCharTitleTurnOut");
            UIPanel specialPanel = Add<UIPanel>(c + "Special", health.transform, 150, 0);
            Anim(specialPanel.gameObject, "hudSpecialFadeIn", "hudSpecialFadeOut");
            // Each hero's fill sprite is named after its reloadable, "weltadexSpell" or
            // "ezzilSpecialAttack".
            UISprite fill = Add<UISprite>(c == "weltadex" ? "weltadexSpell" : "ezzilSpecialAttack", specialPanel.transform);
            if (c == "weltadex") { h.weltadexHealth = health; h.weltadexHealthBar = bar; h.weltadexTitle = title; h.weltadexSpecial = specialPanel; h.weltadexSpell = fill; }
            else { h.ezzilHealth = health; h.ezzilHealthBar = bar; h.ezzilTitle = title; h.ezzilSpecial = specialPanel; h.ezzilSpecialAttack = fill; }
        }
        return gi;
    }

    static YoyoBoxSensor HitSensor(string name, Transform parent, Vector3 min, Vector3 max)
    {
        var go = Go(name, parent);
        // The box starts at its minimum size, its centre 1.2 m ahead of the hero and 0.5 m up.
        Box(go, min, new Vector3(0, 0.5f, 1.2f));
        var s = go.AddComponent<YoyoBoxSensor>();
        s.sensorName = name;
        s.expandConstraints = new ExpandConstraints { z = ExpandConstraintDirection.Backward };   // grows away from the hero
        // The box's size ranges between these two bounds.
        s.minSize = min;
        s.maxSize = max;
        return s;
    }

    static GameObject BuildPlayer()
    {
        GameObject chars = Go("gameChars");
        GameObject p = Go("player", chars.transform);
        var cc = p.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 1, 0);
        var ctl = p.AddComponent<WeltadexThirdPersonController>();
        var entity = p.AddComponent<Entity>();
        entity.aspects.Add("playerSight");
        // "playerHit" is the aspect the BoneMage's projectile and blast look for.
        entity.aspects.Add("playerHit");
        ctl.audioSources = Sources(p);
        // Three hit sensors, each larger than the last: attack, combo and special attack.
        HitSensor("attackHitSensor", p.transform, new Vector3(2.5f, 3, 2.5f), new Vector3(3, 3, 3));
        HitSensor("comboHitSensor", p.transform, new Vector3(3, 3, 3), new Vector3(4, 3, 4));
        HitSensor("specialAttackHitSensor", p.transform, new Vector3(4, 3, 4), new Vector3(5, 3, 5));
        // The item sensor is 3×8×3, centred 2 m up.
        ctl.itemSensor = Sensor(Go("itemSensor", p.transform), "itemSensor", new Vector3(3, 8, 3), new Vector3(0, 2, 0));
        // It attends to the five light names that BuildLight gives its Entities.
        for (int i = 1; i <= 5; i++) ctl.itemSensor.focusOfAttention.Add("lightOfDreams" + lightNames[i]);
        // Weltadex runs at 6 with a 2 m jump; Ezzil runs at 5 with a 1.5 m jump.
        ctl.weltadex = Hero("weltadex", p.transform, 6, 2);
        ctl.ezzil = Hero("ezzil", p.transform, 5, 1.5f);
        ctl.weltadex.spellPrefab = weltadexSpellPrefab;
        ctl.weltadex.spellInstanciationTransform = Go("spellOrigin", ctl.weltadex.gameObj.transform, 0, 1.2f, 0.8f).transform;
        ctl.ezzil.specialAttackBlastEffect = ezzilBlastPrefab;
        ctl.ezzil.specialAttackInstanciationTransform = Go("blastOrigin", ctl.ezzil.gameObj.transform, 0, 0.2f, 1).transform;
        ctl.ezzil.specialAttackForce = 3;
        return p;
    }

    static LizzEzzilProperties Hero(string name, Transform parent, float speed, float jump)
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Animator>();
        go.AddComponent<Renderer>();
        // HeroAnimatorPlayer drives the Animator beside it on the same object.
        go.AddComponent<HeroAnimatorPlayer>();
        GameObject weapon = Go("weapon", go.transform, 0.4f, 1, 0.3f);
        // The weapon's tag is the hero's name plus "Weapon", e.g. "weltadexWeapon".
        weapon.tag = name + "Weapon";
        weapon.AddComponent<WeltadexWeapon>();
        return new LizzEzzilProperties
        {
            gameObj = go, charSpeed = speed, jumpHeight = jump,
            switchEffect = Particles("switchEffect", go.transform),
            sounds = new LizzEzzilSounds
            {
                steps = Clips(name + "Step", 2), attacks = Clips(name + "Attack", 3), attackVoices = Clips(name + "AttackVoice", 3),
                combos = Clips(name + "Combo", 1), comboVoices = Clips(name + "ComboVoice", 1), spells = Clips(name + "Spell", 1),
                spellVoices = Clips(name + "SpellVoice", 1), specialAttackVoices = Clips(name + "SpecialAttackVoice", 1),
                damageVoices = Clips(name + "DamageVoice", 2), death = Clip(name + "Death", 1), collect = Clip(name + "Collect"),
                charSwitch = Clip(name + "Switch"), jumpTouchUp = Clip(name + "JumpUp"), jumpUpVoice = Clip(name + "JumpVoice"),
                jumpTouchDown = Clip(name + "JumpDown")
            },
            damage = new LizzEzzilDamage
            {
                attack = new IntMinMax(10, 20), combo = new IntMinMax(20, 30),
                spell = new IntMinMax(15, 25), specialAttack = new IntMinMax(25, 35)
            }
        };
    }

    static void BuildEnemy(Vector3 at)
    {
        GameObject e = Go("boneMage", null, at.x, at.y, at.z);
        // Turned 180 degrees to face -z, toward the player's start.
        e.transform.rotation = Quaternion.Euler(0, 180, 0);
        var cc = e.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 1, 0);
        e.AddComponent<Seeker>();
        var ctl = e.AddComponent<WeltadexEnemyController>();
        e.AddComponent<Entity>().aspects.Add("enemyHit");
        ctl.type = WeltadexEnemyType.BoneMage;
        ctl.speed = 3.5f;
        // Gameplay activates within 25 m. Activation switches on the "ai" object, which holds the
        // RAIN agent and its sight sensor.
        ctl.gameplayActivationRadius = 25;
        Go("model", e.transform).AddComponent<Animator>();
        GameObject ai = Go("ai", e.transform);
        ai.AddComponent<RAINAgent>();
        // A 24 m wide sight box sees 12 m to each side.
        Sensor(Go("sightSensor", ai.transform), "sightSensor", new Vector3(24, 8, 24), Vector3.zero);
        ctl.gameplayActivationObjects = new[] { ai };
        ctl.gameplayActivationComponents = new Component[0];
        ctl.pathfindingForChars = new WeltadexEzzilPathfindingProperties { weltadex = new PathfindingProperties(), ezzil = new PathfindingProperties() };
        ctl.actions = new EnemyActionProperties
        {
            spell1Prefab = boneMageSpellPrefab, spell1InstanciationTransform = Go("spellOrigin", e.transform, 0, 1.5f, 0.8f).transform,
            spell2Prefab = boneMageBlastPrefab, spell2InstanciationTransform = Go("blastOrigin", e.transform, 0, 0.2f, 1.2f).transform
        };
        ctl.dropItems = new DropItemsProperties
        {
            count = new IntMinMax(1, 1),
            itemAspects = new[] { ItemAspects.Blue, ItemAspects.Green, ItemAspects.Red, ItemAspects.Violett, ItemAspects.Yellow }
        };
        // The health bar prefab attaches 2.6 m above the BoneMage.
        ctl.gameplayGUI = new GameplayGUI { attachPoint = Go("healthBarAttach", e.transform, 0, 2.6f, 0).transform, objects = new[] { enemyHealthPrefab } };
        ctl.audioSources = Sources(e);
        ctl.sounds = new EnemyAudioClipReferences
        {
            attackVoices = Clips("boneMageAttackVoice", 2), spellVoices = Clips("boneMageSpellVoice", 2),
            damageVoices = Clips("boneMageDamageVoice", 2), deathVoices = Clips("boneMageDeathVoice", 2),
            playerSightVoices = Clips("boneMageSightVoice", 1), steps = Clips("boneMageStep", 2), spells = Clips("boneMageSpell", 2)
        };
        // EnemyBrain is added last; its Start looks up the controller, the Animator on "model" and
        // the RAINAgent on "ai".
        e.AddComponent<EnemyBrain>();
    }
}
