// The host that stands in for the engine's part: runs frames (in real time at 60 a second when
// realTime is set) and runs the commands, one a line, that play the user's input: held axes,
// buttons and keys, NGUI events sent to named objects, touches at screen points, the Leap device's
// frames, and a status line. "help" lists the commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using Leap;

/// <summary>
/// Every command shares the static state below: the touches being held, the last click (for double
/// clicks), the Leap hand, finger and queued gesture frames, and the real-time pacing deadline.
/// Reset clears most of it between tests.
/// </summary>
public static class Host
{
    /// <summary>Whether frames sleep to keep 60 a second (the program: true; tests: false).</summary>
    public static bool realTime;
    /// <summary>Whether commands are printed before they run (when the input is not typed).</summary>
    public static bool echo;

    /// <summary>
    /// Printed only by the help command. The argument order on each line matches the indexes
    /// Execute and its helpers read, e.g. swipe's optional STEPS is a[5] and leap hand's DX DY DZ
    /// are a[5..7].
    /// </summary>
    const string Help = @"commands:
  frames N [Horizontal=1] [Vertical=-1] [button=Attack1] [key=Escape]   run N frames with axes held;
      a button is down in the first frame, a key comes up in the last one
  wait SECONDS                  run frames for that long
  click NAME | press NAME true|false | drag NAME DX DY   NGUI events sent to the object named so
  slide NAME VALUE | check NAME true|false | input NAME TEXT   a slider, checkbox or input field
  touch down|move|up X Y [ID]   a touch at screen pixel X,Y (0,0 bottom left; 1024x768)
  tap X Y | doubletap X Y | swipe X0 Y0 X1 Y1 [STEPS]   touches made of those, with frames between
  leap hand X Y Z [DX DY DZ]    the left hand's palm (mm above the device) and direction
  leap swipe DX DY | leap circle [TURNS] [RADIUS]   a right-hand gesture over 3 frames
  leap finger X Y [DISTANCE]    a finger pointing at screen pixel X,Y (DISTANCE <= 0: touching)
  leap none | leap off          no hands (device connected) | device unplugged
  gyro X Y Z                    the device attitude as euler angles
  tilt X Y Z                    the device acceleration (its accelerometer)
  camera NAME                   a camera's position and projection matrix
  external METHOD [VALUE]       the web page's call: SendMessage to the menu (VALUE a float)
  load SCENE | ui | status | help | quit";

    /// <summary>
    /// Wall-clock time for pacing, started when the class is first used and kept apart from the
    /// engine's own game time.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// The real time at which the next frame is due; -1 means no schedule yet, so the next paced
    /// Frame starts a new one from now.
    /// </summary>
    static double due = -1;

    /// <summary>
    /// The target is fixed at touch down and gets every later event; start decides whether the up
    /// counts as a click; last gives each move's drag delta.
    /// </summary>
    class TouchState { public GameObject target; public Vector2 start, last; }
    /// <summary>
    /// Keyed by touch id. A second down on an id already held replaces its state without sending
    /// that touch's up.
    /// </summary>
    static readonly Dictionary<int, TouchState> touches = new Dictionary<int, TouchState>();
    static GameObject lastClicked;
    /// <summary>
    /// Starts at -10 so the first click can't count as a double click: realtimeSinceStartup minus
    /// -10 is at least 10 s, well over 0.25 s.
    /// </summary>
    static float lastClickAt = -10;

    /// <summary>
    /// While false, FeedLeap hands the library a null frame, which reads as an unplugged device.
    /// Every leap subcommand except "off" sets it true.
    /// </summary>
    static bool leapOn;
    /// <summary>
    /// The left hand and the finger stay in every Leap frame until a later leap command replaces or
    /// clears them.
    /// </summary>
    static Hand leftHand;
    static Pointable finger;
    /// <summary>
    /// Each entry is one Leap frame's gestures; FeedLeap takes at most one entry per frame.
    /// </summary>
    static readonly Queue<Gesture[]> gestureFrames = new Queue<Gesture[]>();
    /// <summary>
    /// Raised by every leap command, so the first one gets id 101 and each gesture has its own id.
    /// </summary>
    static int gestureId = 100;

    /// <summary>One frame: the Leap device's frame, then the engine's, paced in real time if set.</summary>
    public static void Frame()
    {
        // The Leap frame is set before the engine steps, so scripts that read the device during
        // this Step see the new frame.
        FeedLeap();
        Engine.Step();
        if (!realTime) return;
        double now = clock.Elapsed.TotalSeconds;
        // Each frame is due one frameStep after the one before. With a 1/60 s step, due 10.000 and
        // now 10.005, due becomes about 10.0167 and the thread sleeps about 11.7 ms. If the loop
        // has fallen more than 0.25 s behind, the schedule restarts from now instead of running
        // frames back to back to catch up.
        due = due < 0 || now - due > 0.25 ? now + Engine.frameStep : due + Engine.frameStep;
        // The thread sleeps only when it is ahead of schedule. When it is behind, it returns at
        // once and the following frames close the gap.
        if (due > now) Thread.Sleep(TimeSpan.FromSeconds(due - now));
    }

    /// <summary>Forgets the touches and the Leap device's state (for tests, beside Engine.Reset).</summary>
    public static void Reset()
    {
        touches.Clear();
        gestureFrames.Clear();
        leftHand = null;
        finger = null;
        leapOn = false;
        lastClicked = null;
        due = -1;
        // A null frame, so the device reads as unplugged until a leap command turns it back on.
        Leap.Controller.SetFrame(null);
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" means a half on any machine locale. A
    /// FormatException from here ends up in Execute's catch.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static void Log(string s) { Engine.log(s); }

    /// <summary>Runs one command line; false when it was quit.</summary>
    public static bool Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the empty
        // strings that runs of spaces would leave.
        string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # do nothing and are not echoed.
        if (a.Length == 0 || a[0].StartsWith("#")) return true;
        if (echo) Log("> " + line.Trim());
        try
        {
            switch (a[0])
            {
                case "quit": return false;
                case "help": Log(Help); break;
                case "frames": RunFrames(a); break;
                // Converts seconds to a frame count by rounding: at a 1/60 s step, "wait 0.5" runs
                // 30 frames.
                case "wait": Frames((int)Math.Round(F(a[1]) / Engine.frameStep)); break;
                case "click": Send(a[1], "OnClick", null); break;
                case "press": Send(a[1], "OnPress", bool.Parse(a[2])); break;
                case "drag": Send(a[1], "OnDrag", new Vector2(F(a[2]), F(a[3]))); break;
                // slide and check set the component directly, so they skip the disabled and
                // on-screen checks that Send applies to click, press and drag.
                case "slide": Find(a[1]).GetComponent<UISlider>().sliderValue = F(a[2]); break;
                case "check": Find(a[1]).GetComponent<UICheckbox>().isChecked = bool.Parse(a[2]); break;
                case "input":
                    UIInput field = Find(a[1]).GetComponent<UIInput>();
                    // The text is everything on the line after the object's name, spaces included:
                    // "input field hello world" submits "hello world".
                    field.text = line.Trim().Substring(line.Trim().IndexOf(a[1]) + a[1].Length).Trim();
                    field.Submit();
                    break;
                case "touch":
                    // Only "up" may leave out the position. "touch up" gives id 0; "touch up 3"
                    // gives id 3; "touch up 5 6" gives position 5,6 and id 0, since at is true
                    // there and a[4] is missing. The up case ignores the position anyway.
                    bool at = a[1] != "up" || a.Length > 3;
                    Touch(a[1], at ? F(a[2]) : 0, at ? F(a[3]) : 0, a.Length > (at ? 4 : 2) ? int.Parse(a[at ? 4 : 2]) : 0);
                    break;
                case "tap": Tap(F(a[1]), F(a[2])); break;
                case "doubletap": Tap(F(a[1]), F(a[2])); Tap(F(a[1]), F(a[2])); break;
                case "swipe":
                    // A swipe takes steps + 2 frames: one after the down, one after each move and
                    // one after the up, so 8 frames by default.
                    int steps = a.Length > 5 ? int.Parse(a[5]) : 6;
                    Touch("down", F(a[1]), F(a[2]), 0);
                    Frame();
                    for (int i = 1; i <= steps; i++)
                    {
                        // Interpolates by i/steps, so the last move lands exactly on X1,Y1.
                        Touch("move", Mathf.Lerp(F(a[1]), F(a[3]), (float)i / steps), Mathf.Lerp(F(a[2]), F(a[4]), (float)i / steps), 0);
                        Frame();
                    }
                    // The coordinates passed here don't matter, because an up is sent at the
                    // touch's last position.
                    Touch("up", 0, 0, 0);
                    Frame();
                    break;
                case "leap": LeapCommand(a); break;
                case "gyro": Input.gyro.attitude = Quaternion.Euler(F(a[1]), F(a[2]), F(a[3])); break;
                case "tilt": Input.acceleration = new Vector3(F(a[1]), F(a[2]), F(a[3])); break;
                case "camera":
                    Camera cam = Find(a[1]).GetComponent<Camera>();
                    Log(a[1] + " at " + cam.transform.position + ", projection:\n" + cam.projectionMatrix);
                    break;
                case "external":
                    // With a value the method gets a float argument; without one, SendMessage is
                    // called with the name only.
                    if (a.Length > 2) WeltadexGameMenu.menu.SendMessage(a[1], F(a[2]));
                    else WeltadexGameMenu.menu.SendMessage(a[1]);
                    break;
                case "load":
                    AsyncOperation op = Application.LoadLevelAsync(a[1]);
                    // Waits at most 10 frames for the load to finish and then goes on whether or
                    // not it is done.
                    for (int i = 0; i < 10 && !op.isDone; i++) Frame();
                    break;
                case "ui": ListUI(); break;
                case "status": Log(Status()); break;
                default: Log("unknown command '" + a[0] + "' (help lists them)"); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is NullReferenceException || e is KeyNotFoundException)
        {
            Log("bad command '" + line.Trim() + "': " + e.Message + " (help lists the commands)");
        }
        // Returns false both on "quit" and when the game asked to quit while the command ran.
        return !Engine.quitRequested;
    }

    static void RunFrames(string[] a)
    {
        int n = int.Parse(a[1]);
        var buttons = new List<string>();
        var keys = new List<KeyCode>();
        var axes = new List<string>();
        for (int i = 2; i < a.Length; i++)
        {
            // Each extra argument is NAME=VALUE. A token without '=' has no kv[1] and is reported
            // as a bad command.
            string[] kv = a[i].Split('=');
            if (kv[0] == "button") buttons.Add(kv[1]);
            else if (kv[0] == "key") keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), kv[1], true));
            else { Input.SetAxis(kv[0], F(kv[1])); axes.Add(kv[0]); }
        }
        // Buttons and keys go down before the first frame runs.
        foreach (string b in buttons) Input.SetButton(b, true);
        foreach (KeyCode k in keys) Input.SetKey(k, true);
        for (int i = 0; i < n; i++)
        {
            // Buttons are released before the second frame, so a button reads as down in the first
            // frame only.
            if (i == 1) foreach (string b in buttons) Input.SetButton(b, false);
            // Keys are released before the last frame, so that frame sees each key go up.
            if (i == n - 1) foreach (KeyCode k in keys) Input.SetKey(k, false);
            Frame();
        }
        // Held axes go back to 0 so they don't stay held into the next command. Releasing the
        // buttons again here covers runs of one frame, where the loop never reaches i == 1.
        foreach (string b in buttons) Input.SetButton(b, false);
        foreach (string ax in axes) Input.SetAxis(ax, 0);
    }

    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        // GameObject.Find returns only active objects, so an inactive target is reported as
        // missing.
        if (!go) throw new ArgumentException("no active object named " + name);
        return go;
    }

    static void Send(string name, string message, object arg)
    {
        GameObject go = Find(name);
        Collider col = go.GetComponent<Collider>();
        // A click can't reach a disabled collider or a panel widget off every UI camera's screen.
        // An object with no collider is notified without any check.
        if (col != null && !col.enabled) { Log(name + " is disabled"); return; }
        if (col != null && UnderPanel(col.transform) && !OnScreen(col, out _)) { Log(name + " is not on screen"); return; }
        UICamera.Notify(go, message, arg);
    }

    // ---------------- touches (what NGUI's UICamera does with them) ----------------
    static void Touch(string phase, float x, float y, int id)
    {
        var pos = new Vector2(x, y);
        // Set before any Notify, so the handlers can read which touch this is.
        UICamera.currentTouchID = id;
        if (phase == "down")
        {
            // The target is what UICamera.Raycast hits at the pixel. When nothing is hit the
            // target is null, and the press is still sent with a null target.
            GameObject target = UICamera.Raycast(new Vector3(x, y, 0), out RaycastHit hit) ? hit.collider.gameObject : null;
            Log("touch " + id + " on " + (target ? target.name : "nothing"));
            touches[id] = new TouchState { target = target, start = pos, last = pos };
            UICamera.lastTouchPosition = pos;
            UICamera.Notify(target, "OnPress", true);
            return;
        }
        // A move or up for an id that isn't down throws, and Execute reports it as a bad command.
        if (!touches.TryGetValue(id, out TouchState t)) throw new ArgumentException("touch " + id + " is not down");
        if (phase == "move")
        {
            UICamera.lastTouchPosition = pos;
            // The delta is measured from the previous move, not from the start of the touch.
            Vector2 delta = pos - t.last;
            t.last = pos;
            UICamera.Notify(t.target, "OnDrag", delta);
            return;
        }
        touches.Remove(id);
        UICamera.lastTouchPosition = t.last;
        UICamera.Notify(t.target, "OnPress", false);
        // A touch that moved more than 10 px in total isn't a click. Down at 100,100 and up after
        // moving to 108,106 is exactly 10 px away, so it still clicks.
        if ((t.last - t.start).magnitude > 10 || !t.target) return;
        UICamera.Notify(t.target, "OnClick", null);
        // A second click on the same target within 0.25 s of real time also sends OnDoubleClick.
        if (lastClicked == t.target && Time.realtimeSinceStartup - lastClickAt < 0.25f) UICamera.Notify(t.target, "OnDoubleClick", null);
        lastClicked = t.target;
        lastClickAt = Time.realtimeSinceStartup;
    }

    static void Tap(float x, float y)
    {
        // Each tap is a down, a frame, an up and a frame, so doubletap's two taps span four
        // frames.
        Touch("down", x, y, 0);
        Frame();
        Touch("up", x, y, 0);
        Frame();
    }

    // ---------------- the Leap device ----------------
    static Vector V(float x, float y, float z) { return new Vector(x, y, z); }

    static void LeapCommand(string[] a)
    {
        // Both "none" and "off" clear the hands. They differ only in this flag: none keeps the
        // device connected with no hands, off unplugs it.
        leapOn = a[1] != "off";
        // The right hand's fixed palm position, in millimetres. Swipe and circle gestures start
        // from it.
        Vector right = V(120, 200, 0);
        int id = ++gestureId;
        switch (a[1])
        {
            case "hand":
                // The direction defaults to (0,0,-1). "leap hand 0 200 0 1" gives (1,0,-1),
                // normalized to about (0.707,0,-0.707).
                var dir = new Vector3(a.Length > 5 ? F(a[5]) : 0, a.Length > 6 ? F(a[6]) : 0, a.Length > 7 ? F(a[7]) : -1).normalized;
                // The left hand uses id 1; RightHand uses id 2.
                leftHand = new Hand(1, V(F(a[2]), F(a[3]), F(a[4])), V(dir.x, dir.y, dir.z));
                break;
            case "swipe":
                Vector end = right + V(F(a[2]), F(a[3]), 0);
                Vector mid = right + V(F(a[2]) / 2, F(a[3]) / 2, 0);
                // Three frames: start at the midpoint, then update and stop at the end. "leap
                // swipe 100 0" gives a midpoint x of 170 and an end x of 220 at a height of 200.
                foreach (var g in new[] { (Gesture.GestureState.STATE_START, mid), (Gesture.GestureState.STATE_UPDATE, end), (Gesture.GestureState.STATE_STOP, end) })
                    gestureFrames.Enqueue(new Gesture[] { new SwipeGesture(id, g.Item1, right, g.Item2, RightHand()) });
                // Runs the three frames right away, so the queued gestures are used up within this
                // command.
                Frames(3);
                break;
            case "circle":
                float turns = a.Length > 2 ? F(a[2]) : 1.2f, radius = a.Length > 3 ? F(a[3]) : 30;
                for (int i = 1; i <= 3; i++)
                    gestureFrames.Enqueue(new Gesture[] { new CircleGesture(id, i == 1 ? Gesture.GestureState.STATE_START : i == 2 ? Gesture.GestureState.STATE_UPDATE : Gesture.GestureState.STATE_STOP, right, radius, turns * Math.Min(i, 2) / 2, RightHand()) });
                Frames(3);
                break;
            case "finger":
                // The distance defaults to -0.5, which is in the touching zone.
                float dist = a.Length > 4 ? F(a[4]) : -0.5f;
                var box = new InteractionBox();
                // Maps the pixel linearly across the interaction box. x/width - 0.5 runs from -0.5
                // to 0.5, so x = 512 on a 1024-wide screen lands on the box centre. The depth is
                // always the box centre.
                Vector tip = V((F(a[2]) / Screen.width - 0.5f) * box.Width + box.Center.x, (F(a[3]) / Screen.height - 0.5f) * box.Height + box.Center.y, box.Center.z);
                finger = new Pointable(10, tip, dist <= 0 ? Pointable.Zone.ZONE_TOUCHING : Pointable.Zone.ZONE_HOVERING, dist);
                break;
            case "none": leftHand = null; finger = null; break;
            case "off": leftHand = null; finger = null; break;
            // An unknown subcommand is reported by Execute as a bad command.
            default: throw new ArgumentException("leap hand|swipe|circle|finger|none|off");
        }
    }

    /// <summary>
    /// A new hand is built on each call, its palm at the same point the gestures start from.
    /// </summary>
    static Hand RightHand() { return new Hand(2, V(120, 200, 0), V(0, 0, -1)); }

    static void FeedLeap()
    {
        if (!leapOn) { Leap.Controller.SetFrame(null); return; }
        var f = new Leap.Frame();
        // The left hand and the finger are added to every frame, so they last until changed.
        if (leftHand != null) f.Add(leftHand);
        if (finger != null) f.Add(finger);
        if (gestureFrames.Count > 0)
            foreach (Gesture g in gestureFrames.Dequeue())
            {
                // Adds the right hand only when the frame's rightmost hand doesn't already have id
                // 2, so a frame with several gestures holds one right hand.
                if (f.Hands.Count == 0 || f.Hands.Rightmost.Id != 2) f.Add(RightHand());
                f.Add(g);
            }
        Leap.Controller.SetFrame(f);
    }

    // ---------------- what is shown ----------------
    static void ListUI()
    {
        // Goes over every collider in the scene and keeps only the panel widgets that a UI camera
        // shows.
        foreach (UnityEngine.Object c in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
        {
            var col = (Collider)c;
            if (!UnderPanel(col.transform) || !OnScreen(col, out Vector3 s)) continue;
            string info = col.enabled ? "" : " (disabled)";
            if (col.GetComponent<UISlider>()) info += " value=" + N(col.GetComponent<UISlider>().sliderValue);
            if (col.GetComponent<UICheckbox>()) info += " checked=" + col.GetComponent<UICheckbox>().isChecked;
            if (col.GetComponent<UIInput>()) info += " text=" + col.GetComponent<UIInput>().text;
            foreach (WeltadexGameMenuWidget w in col.GetComponentsInChildren<WeltadexGameMenuWidget>())
                if (w.name.EndsWith("CheckBoxCheck") || w.name.EndsWith("CheckBoxCross")) info += " " + w.name + "=" + (w.alpha > 0 ? "shown" : "hidden");
            // Screen coordinates are rounded to whole pixels.
            Log(string.Format(CultureInfo.InvariantCulture, "  {0} at {1:0},{2:0}{3}", col.name, s.x, s.y, info));
        }
    }

    /// <summary>Whether a UI camera shows the collider's centre, and where on the screen.</summary>
    static bool OnScreen(Collider col, out Vector3 s)
    {
        // When no camera shows the centre, s is left at the last camera's projection, or at zero
        // when there is no UI camera.
        s = Vector3.zero;
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UICamera)))
        {
            s = ((UICamera)o).GetComponent<Camera>().WorldToScreenPoint(col.bounds.center);
            // s.z > 0 keeps only points in front of the camera; the point must also fall inside
            // the screen rectangle.
            if (s.z > 0 && s.x >= 0 && s.y >= 0 && s.x <= Screen.width && s.y <= Screen.height) return true;
        }
        return false;
    }

    /// <summary>
    /// Walks up the parents until it finds a UIPanel, or stops with false at the root.
    /// </summary>
    static bool UnderPanel(Transform t) { return t != null && (t.GetComponent<UIPanel>() || UnderPanel(t.parent)); }

    /// <summary>
    /// Prints at most one decimal place: 12.34 gives "12.3" and 5 gives "5".
    /// </summary>
    static string N(float v) { return v.ToString("0.#", CultureInfo.InvariantCulture); }
    static string N(Vector3 v) { return "(" + N(v.x) + "," + N(v.y) + "," + N(v.z) + ")"; }

    public static string Status()
    {
        var sb = new StringBuilder("level=" + Application.loadedLevelName);
        WeltadexGameMenu menu = WeltadexGameMenu.menu;
        sb.Append(" menu=" + (menu && menu._interface.activeSelf ? "shown" : "hidden"));
        // The hero, enemy, light and game fields are added only when both the game controller and
        // the player exist.
        if (WeltadexGame.controller && WeltadexGame.player)
        {
            LightOfDreams l = WeltadexGame.lightOfDreams;
            int alive = 0, dead = 0;
            string near = "";
            foreach (WeltadexEnemy e in WeltadexGame.enemies)
            {
                // Dead enemies are only counted. Only living ones are listed with health, position
                // and whether they have a target.
                if (e.dead) { dead++; continue; }
                alive++;
                Vector3 q = e.transform.position;
                near += " " + e.controller.name + "=" + N(e.controller.health) + "hp@" + N(q) + (e.controller.target ? "+target" : "");
            }
            // The won overlay is checked first, so it wins over any game-over state.
            string state = WeltadexGame.generalInterface.hud.gameWonOverlay.gameObject.activeSelf ? "won"
                : WeltadexGame.gameOverState == GameOverStates.Started ? "dying"
                : WeltadexGame.gameOverState == GameOverStates.Completed ? "over" : "playing";
            Vector3 p = WeltadexGame.player.transform.position;
            // Ezzil's properties when Ezzil is the current hero; Weltadex's in every other case.
            LizzEzzilProperties hero = WeltadexGame.currentChar == Chars.Ezzil ? WeltadexGame.playerController.ezzil : WeltadexGame.playerController.weltadex;
            Animator anim = hero.gameObj.GetComponent<Animator>();
            sb.Append(" hero=" + WeltadexGame.currentChar + " health=" + N(WeltadexGame.health.weltadex) + "/" + N(WeltadexGame.health.ezzil)
                + " lights=" + N(l.blue) + "," + N(l.green) + "," + N(l.red) + "," + N(l.violett) + "," + N(l.yellow)
                + " enemies=" + alive + " alive," + dead + " dead" + near + " game=" + state
                + " pos=" + N(p)
                + " spell=" + (WeltadexGame.reloadables.weltadexSpell.reloaded ? "ready" : "reloading")
                + " special=" + (WeltadexGame.reloadables.ezzilSpecialAttack.reloaded ? "ready" : "reloading")
                + " anim=" + anim.GetCurrentAnimatorStateInfo(0).name + "," + anim.GetCurrentAnimatorStateInfo(1).name + "," + anim.GetCurrentAnimatorStateInfo(2).name
                + " input=" + WeltadexGame.inputMode + " coop=" + WeltadexGame.coopMode);
            foreach (YoyoBoxSensor hit in WeltadexGame.player.GetComponentsInChildren<YoyoBoxSensor>())
            {
                BoxCollider box = hit.GetComponent<BoxCollider>();
                // Sensors are listed only while they search, with the box's centre z and depth as
                // they grow.
                if (hit.searching) sb.Append(" " + hit.name + "=centre z " + N(box.center.z) + " depth " + N(box.size.z));
            }
            // The path with a leading slash finds only a root object named ball.
            GameObject ball = GameObject.Find("/ball");
            if (ball) sb.Append(" ball=" + N(ball.transform.position));
        }
        // The time scale is shown only when the game runs slower than normal.
        sb.Append(" time=" + N(Time.time) + (Time.timeScale < 1 ? " timeScale=" + N(Time.timeScale) : ""));
        return sb.ToString();
    }
}
