// Stand-in for the Unity engine (UnityEngine): Application, Resources, Time, Input (values the host
// sets), KeyCode, Gyroscope, PlayerPrefs (kept in a file), Screen, Debug, GUI, Gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>Builds the scene the host registered under that name over Engine.loadFrames frames.</summary>
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name); }
        /// <summary>
        /// Unity opens the URL in the system browser, but this stub only writes it to the log.
        /// </summary>
        public static void OpenURL(string url) { Engine.log("Application.OpenURL " + url); }
        /// <summary>
        /// Unity closes the running player here, but this stub only sets Engine.quitRequested and
        /// returns.
        /// </summary>
        public static void Quit() { Engine.quitRequested = true; }
    }

    /// <summary>Gives what the host registered through Engine.RegisterResource.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.resources.TryGetValue(path, out Object o) ? o : null;
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            if (o == null || systemTypeInstance.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return null;
            return systemTypeInstance == typeof(GameObject) ? go : go.GetComponent(systemTypeInstance);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// In Unity this is wall-clock time since startup. In this stub it grows only by the step
        /// passed to Advance, so it follows the simulated frames, not the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        internal static float levelLoadTime;
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }
        internal static void Reset()
        {
            time = realtimeSinceStartup = levelLoadTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            deltaTime = Engine.frameStep;
        }
    }

    /// <summary>
    /// Only a few keys exist here, where Unity has the full keyboard, mouse and joystick set. The
    /// numbers these keys carry match Unity's.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323
    }

    public class Gyroscope
    {
        /// <summary>
        /// In Unity attitude is read-only and comes from the device sensor. Here it is a plain
        /// field that the host writes.
        /// </summary>
        public Quaternion attitude = Quaternion.identity;
        public bool enabled;
    }

    /// <summary>
    /// Input as the host sets it: SetAxis, SetButton, SetKey, acceleration, gyro.attitude, mousePosition.
    /// A press or release set between two frames is seen as Down/Up during the next Step.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>(), downNext = new HashSet<string>(), upNext = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        /// <summary>
        /// Unity reads acceleration and mousePosition from the device and makes them read-only.
        /// Here they are fields the host sets, and Reset puts them back to zero.
        /// </summary>
        public static Vector3 acceleration;
        public static Vector3 mousePosition;
        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetButton(string buttonName, bool isDown) { Set("b:" + buttonName, isDown); }
        public static void SetKey(KeyCode key, bool isDown) { Set("k:" + key, isDown); }
        static void Set(string id, bool isDown)
        {
            if (isDown && held.Add(id)) downNext.Add(id);
            else if (!isDown && held.Remove(id)) upNext.Add(id);
        }
        internal static void BeginFrame()
        {
            down = new HashSet<string>(downNext);
            up = new HashSet<string>(upNext);
            downNext.Clear();
            upNext.Clear();
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset()
        {
            axes.Clear(); held.Clear(); downNext.Clear(); upNext.Clear(); EndFrame();
            acceleration = mousePosition = Vector3.zero;
            gyro = new Gyroscope();
        }
        static bool Held(string id) { return held.Contains(id) || down.Contains(id); }

        /// <summary>
        /// Unity throws an ArgumentException for an axis name not set up in its input settings.
        /// Here an unknown name gives 0, and a known one gives exactly what SetAxis stored.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        /// <summary>
        /// Unity throws for a button name missing from its input settings. Here an unknown name is
        /// simply never held.
        /// </summary>
        public static bool GetButton(string buttonName) { return Held("b:" + buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains("b:" + buttonName); }
        public static bool GetButtonUp(string buttonName) { return up.Contains("b:" + buttonName); }
        public static bool GetKey(KeyCode key) { return Held("k:" + key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("k:" + key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains("k:" + key); }
    }

    /// <summary>
    /// Settings kept in a text file (one "type TAB key TAB value" a line), written on every change and
    /// on Save. The file is $UNITY_PREFS_FILE, or playerprefs.txt in the working directory.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, KeyValuePair<char, string>> data;
        static string FilePath
        {
            get { string p = Environment.GetEnvironmentVariable("UNITY_PREFS_FILE"); return string.IsNullOrEmpty(p) ? "playerprefs.txt" : p; }
        }
        static Dictionary<string, KeyValuePair<char, string>> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, KeyValuePair<char, string>>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] f = line.Split('\t');
                        if (f.Length == 3 && f[0].Length == 1) data[Unescape(f[1])] = new KeyValuePair<char, string>(f[0][0], Unescape(f[2]));
                    }
                return data;
            }
        }
        internal static void Reload() { data = null; }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        static void Put(string key, char type, string value) { Data[key] = new KeyValuePair<char, string>(type, value); Save(); }
        static bool TryGet(string key, char type, out string value)
        {
            value = null;
            if (key == null || !Data.TryGetValue(key, out var e) || e.Key != type) return false;
            value = e.Value;
            return true;
        }

        public static void SetInt(string key, int value) { Put(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Put(key, 's', value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return TryGet(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return TryGet(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return TryGet(key, 's', out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return key != null && Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (key != null && Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data) sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(FilePath, sb.ToString());
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be written to " + FilePath + ": " + e.Message); }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        /// <summary>The host sets the screen size through this (1024 x 768 at first).</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.log(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.log("Warning: " + message); }
        public static void LogError(object message) { Engine.log("Error: " + message); }
        public static void LogException(Exception exception) { Engine.Report(exception); }
    }

    /// <summary>Immediate-mode GUI: a box prints its text when the text at that place changes.</summary>
    public static class GUI
    {
        static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
        public static void Box(Rect position, string text)
        {
            string at = position.ToString();
            if (shown.TryGetValue(at, out string old) && old == text) return;
            shown[at] = text;
            Engine.log("GUI.Box: " + text);
        }
        internal static void Reset() { shown.Clear(); }
    }

    /// <summary>Editor drawing: nothing to draw here.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
