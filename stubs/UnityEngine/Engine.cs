// Stand-in for the Unity engine (UnityEngine): the engine's own part. Engine is the host-side API
// (not in Unity): scenes, resources, prefabs and the frame loop. Also coroutines (Coroutine,
// YieldInstruction, WaitForSeconds, WaitForEndOfFrame), AsyncOperation, message delivery by name,
// Instantiate's cloning and the main-thread SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal string methodName, invokeName;
        internal bool done;
        internal object wait;
        internal float until;
        internal int frame;
    }
    /// <summary>A scene load in progress: progress reaches 1 and isDone turns true once the scene is built.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unlike Unity's AsyncOperation, there is no allowSceneActivation, priority or completed
        /// event. Every load activates once loadFrames frames have passed, and progress is capped
        /// at 0.9 until then.
        /// </summary>
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        internal string scene;
        internal int frames;
    }

    /// <summary>
    /// Host-side API of the stand-in engine. Objects the host makes outside a frame get Awake and
    /// OnEnable at the start of the next Step (or at Awaken), so fields can be set first, as a scene
    /// file would; inside a scene builder they get them when the builder returns. Inside the game
    /// (messages, coroutines, Instantiate) they get them at once, like Unity. While game code runs,
    /// SynchronizationContext.Current is the engine's: what is posted to it runs at the next Step.
    /// </summary>
    public static class Engine
    {
        public static float frameStep = 1f / 60f;
        /// <summary>Frames a LoadLevelAsync takes (progress 0.5 after the first, then loaded).</summary>
        public static int loadFrames = 2;
        public static bool quitRequested;
        public static Action<string> log = Console.WriteLine;
        /// <summary>Exceptions thrown by game code (logged and swallowed, as Unity does, unless throwExceptions).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool throwExceptions;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly object NoArg = new object();
        static readonly List<Component> pending = new List<Component>();
        static readonly Dictionary<Object, float> destroyAt = new Dictionary<Object, float>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static int building, gameDepth;
        static bool Deferring { get { return building > 0 || gameDepth == 0; } }
        static readonly FrameContext frameContext = new FrameContext();
        static SynchronizationContext hostContext;
        sealed class FrameContext : SynchronizationContext
        {
            internal ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
            internal void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
                    try { w.Key(w.Value); } catch (Exception e) { Report(e); }
            }
        }
        /// <summary>Game code starts running (the outermost call sets the engine's SynchronizationContext).</summary>
        static void Enter()
        {
            if (gameDepth++ > 0) return;
            hostContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(frameContext);
        }
        static void Exit() { if (--gameDepth == 0) SynchronizationContext.SetSynchronizationContext(hostContext); }

        // ---------------- host API ----------------
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterResource(string name, Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null && !go.isPrefab) MakePrefab(go);
            resources[name] = obj;
        }
        /// <summary>Takes a hierarchy out of the scene: no messages, not found; Instantiate makes live copies.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in Subtree(go, false))
            {
                g.isPrefab = true;
                scene.Remove(g);
                pending.RemoveAll(c => c.go == g);
            }
            return go;
        }
        /// <summary>Builds a registered scene now (for the host's first scene), dropping what DontDestroyOnLoad did not keep.</summary>
        public static void LoadScene(string name) { LoadNow(name); }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
        /// <summary>Sends the pending Awake and OnEnable of host-made objects without running a frame.</summary>
        public static void Awaken()
        {
            Enter();
            try
            {
                while (pending.Count > 0)
                {
                    Component[] list = pending.ToArray();
                    pending.Clear();
                    foreach (Component c in list) if (c.go.activeInHierarchy) AwakeEnable(c);
                }
            }
            finally { Exit(); }
        }

        /// <summary>One frame: Awake/Start, Update, coroutines, LateUpdate, OnGUI, OnPreCull, rigidbodies, destroys, scene loads.</summary>
        public static void Step()
        {
            Time.Advance(frameStep);
            Input.BeginFrame();
            Enter();
            try
            {
                frameContext.Drain();
                Awaken();
                RunStarts();
                // FixedUpdate is never sent here, unlike Unity, which calls it at a fixed rate
                // before Update and steps physics with it.
                Broadcast("Update");
                RunCoroutines(false);
                Broadcast("LateUpdate");
                // OnGUI is sent once per frame here, and before OnPreCull. Unity sends it after
                // rendering, once per GUI event (Layout, Repaint, input), so it often runs several
                // times in one frame.
                Broadcast("OnGUI");
                var cams = new List<Camera>(Camera.allCameras);
                cams.Sort((a, b) => a.depth.CompareTo(b.depth));
                foreach (Camera cam in cams) foreach (Component c in cam.go.components.ToArray()) if (Runs(c)) Call(c, "OnPreCull");
                // Rigidbodies advance once per frame, by the frame's deltaTime and after
                // LateUpdate; Unity steps physics with its fixed timestep before Update.
                foreach (GameObject go in scene.ToArray())
                    if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) (c as Rigidbody)?.Simulate(Time.deltaTime);
                RunCoroutines(true);
                // Objects whose destroy time has come are removed only here, at the very end of
                // the frame and after end-of-frame coroutines. Unity destroys them after the
                // Update loop but before rendering.
                foreach (var kv in new List<KeyValuePair<Object, float>>(destroyAt))
                    if (kv.Value <= Time.time) { destroyAt.Remove(kv.Key); DestroyNow(kv.Key); }
                if (loads.Count > 0)
                {
                    AsyncOperation op = loads[0];
                    if (++op.frames >= loadFrames)
                    {
                        loads.RemoveAt(0);
                        LoadNow(op.scene);
                        op.progress = 1f;
                        op.isDone = true;
                    }
                    else op.progress = Math.Min(0.9f, (float)op.frames / Math.Max(1, loadFrames));
                }
            }
            finally { Exit(); Input.EndFrame(); }
        }

        /// <summary>Drops every object, scene, resource, coroutine, time, input and the cached prefs (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject g in scene) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            scene.Clear(); pending.Clear(); coroutines.Clear(); destroyAt.Clear(); loads.Clear();
            scenes.Clear(); resources.Clear(); exceptions.Clear();
            building = 0;
            frameContext.queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
            quitRequested = false;
            Application.loadedLevelName = "";
            Time.Reset(); Input.Reset(); Screen.SetResolution(1024, 768, false); PlayerPrefs.Reload(); GUI.Reset();
        }

        // ---------------- scene loading ----------------
        internal static AsyncOperation RequestLoad(string name)
        {
            var op = new AsyncOperation { scene = name };
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                op.isDone = true;
            }
            else loads.Add(op);
            return op;
        }
        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Level '" + name + "' couldn't be loaded."); return; }
            foreach (GameObject go in scene.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            Application.loadedLevelName = name;
            Time.levelLoadTime = Time.time;
            building++;
            try { build(); }
            finally { building--; }
            Awaken();
        }

        // ---------------- life cycle ----------------
        internal static void Register(GameObject go) { scene.Add(go); }
        internal static void ComponentAdded(Component c)
        {
            if (c.go.isPrefab || !c.go.activeInHierarchy) return;
            if (Deferring) pending.Add(c); else AwakeEnable(c);
        }
        static void AwakeEnable(Component c)
        {
            if (c.destroyed || c.go.isPrefab) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b.enableSent && !c.destroyed && c.go.activeInHierarchy) { b.enableSent = true; Call(c, "OnEnable"); }
        }
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was || go.isPrefab || go.destroyed) return;
            foreach (GameObject g in Subtree(go, true))
                foreach (Component c in g.components.ToArray())
                {
                    if (c is Transform) continue;
                    if (now) { if (Deferring) pending.Add(c); else AwakeEnable(c); }
                    else
                    {
                        if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(c, "OnDisable"); }
                        StopCoroutines(c as MonoBehaviour, co => true);
                    }
                }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.go.activeInHierarchy) return;
            if (b.enabled && !b.enableSent) { b.enableSent = true; Call(b, "OnEnable"); }
            else if (!b.enabled && b.enableSent) { b.enableSent = false; Call(b, "OnDisable"); }
        }
        static bool Runs(Component c) { return !c.destroyed && c.started && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled); }
        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (GameObject go in scene.ToArray())
                    foreach (Component c in go.components.ToArray())
                        if (c.awoken && !c.started && !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                        {
                            c.started = any = true;
                            Call(c, "Start");
                        }
                if (!any) break;
            }
        }
        static void Broadcast(string message)
        {
            foreach (GameObject go in scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) if (Runs(c)) Call(c, message);
            }
        }

        // ---------------- destroying ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            float at = Time.time + Math.Max(0f, t);
            if (!destroyAt.TryGetValue(obj, out float old) || at < old) destroyAt[obj] = at;
        }
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                List<GameObject> all = Subtree(go, false);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(c, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) if (c.awoken) Call(c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    scene.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else
            {
                if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
                o.destroyed = true;
            }
        }
        internal static List<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { if (activeOnly && !t.gameObject.activeSelf) return; list.Add(t.gameObject); foreach (Transform ch in t.children) Walk(ch); }
            Walk(go.transform);
            return list;
        }

        // ---------------- messages ----------------
        /// <summary>Methods of that name, most derived first, whatever their access.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            var key = (type, name);
            if (methodCache.TryGetValue(key, out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && !list.Exists(x => SameParameters(x, m))) list.Add(m);
            return methodCache[key] = list.ToArray();
        }
        static bool SameParameters(MethodInfo a, MethodInfo b)
        {
            ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
            if (pa.Length != pb.Length) return false;
            for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
            return true;
        }
        static MethodInfo Pick(Type type, string name, object arg)
        {
            MethodInfo[] ms = Methods(type, name);
            if (arg != NoArg)
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                }
            foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) return m;
            // Here a SendMessage without an argument still reaches a one-parameter method, which
            // is called with the parameter's default value. Unity instead logs that the function
            // requires a parameter and does not call it.
            if (arg == NoArg) foreach (MethodInfo m in ms) if (m.GetParameters().Length == 1) return m;
            return null;
        }
        static object Run(Object target, MethodInfo m, object arg, bool startCoroutine)
        {
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg != NoArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            Enter();
            try
            {
                object r = m.Invoke(target, args);
                if (startCoroutine && r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, m.Name);
                return r;
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex); return null; }
            finally { Exit(); }
        }
        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            if (throwExceptions) ExceptionDispatchInfo.Capture(e).Throw();
        }
        /// <summary>Engine message: the method of that name without parameters (an IEnumerator one runs as a coroutine).</summary>
        internal static object Call(Object target, string name)
        {
            var key = (target.GetType(), name);
            if (!messageCache.TryGetValue(key, out MethodInfo found))
                messageCache[key] = found = Array.Find(Methods(key.Item1, name), m => m.GetParameters().Length == 0);
            return found == null ? null : Run(target, found, NoArg, true);
        }
        /// <summary>Calls by name with one argument or none (NoArg); the result is not started as a coroutine.</summary>
        internal static object Invoke(Object target, string name, object arg)
        {
            MethodInfo m = Pick(target.GetType(), name, arg);
            return m == null ? null : Run(target, m, arg, false);
        }
        /// <summary>SendMessage to one object: every component with such a method; false when none has it.</summary>
        internal static bool Deliver(GameObject go, string name, object arg)
        {
            if (!go || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                MethodInfo m = Pick(c.GetType(), name, arg);
                if (m == null) continue;
                got = true;
                Run(c, m, arg, true);
            }
            return got;
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.routines.Push(routine);
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            Enter();
            try
            {
                while (!co.done)
                {
                    IEnumerator top = co.routines.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e) { co.done = true; Report(e); break; }
                    if (!more) { co.routines.Pop(); co.done = co.routines.Count == 0; continue; }
                    object y = top.Current;
                    if (y is IEnumerator inner) { co.routines.Push(inner); continue; }
                    co.wait = y;
                    co.frame = Time.frameCount;
                    if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                    break;
                }
            }
            finally { Exit(); }
            if (co.done)   // a coroutine waiting on this one goes on at once, as in Unity
                foreach (Coroutine waiting in coroutines.ToArray())
                    if (!waiting.done && waiting.wait == co && waiting.frame < Time.frameCount) Advance(waiting);
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                if (co.wait is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame || co.frame >= Time.frameCount) ready = false;
                else if (co.wait is Coroutine c) ready = c.done;
                else if (co.wait is AsyncOperation op) ready = op.isDone;
                else if (co.wait is WaitForSeconds) ready = Time.time >= co.until;
                else ready = true;
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            if (owner == null) return;
            foreach (Coroutine co in coroutines) if (co.owner == owner && which(co)) co.done = true;
        }

        // ---------------- Instantiate ----------------
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original is Material mat ? new Material(mat) : (Object)New(original.GetType());
                if (!(original is Material)) CopyFields(original, copy, map, 0, typeof(object));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneObject(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, 0, typeof(Object));
            root.transform.position = position ?? src.transform.position;
            root.transform.rotation = rotation ?? src.transform.rotation;
            if (root.activeInHierarchy)
            {
                Enter();
                try
                {
                    foreach (GameObject g in Subtree(root, true))
                        foreach (Component c in g.components.ToArray())
                            if (!(c is Transform)) { if (building > 0) pending.Add(c); else AwakeEnable(c); }
                }
                finally { Exit(); }
            }
            return original is GameObject ? root : (Object)map[original];
        }
        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            g.SetActiveSilently(src.activeSelf);
            map[src] = g;
            map[src.transform] = g.transform;
            Transform t = g.transform, st = src.transform;
            if (parent != null) t.AttachSilently(parent);
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform ch in st.children) CloneObject(ch.gameObject, t, map);
            return g;
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, Type stop)
        {
            // Every instance field is copied, private ones included, unless it is readonly, const
            // or [NonSerialized]. Unity's Instantiate copies only public fields and those marked
            // [SerializeField], so private state that Unity would reset keeps its value here.
            for (Type t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral && CopyValue(f.GetValue(src), map, depth, out object v))
                        f.SetValue(dst, v);
        }
        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }
        /// <summary>
        /// Unity's rule: objects of the cloned hierarchy become their copies, other objects are shared,
        /// values, arrays, lists and [Serializable] classes are copied; anything else is not serialized
        /// (false: the copy keeps its own initial value).
        /// </summary>
        static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out object m)) copy = m; return true; }
            Type t = v.GetType();
            // Every value type is copied here, including structs without [Serializable], which
            // Unity's serializer leaves at their initial value.
            if (t.IsValueType) return true;
            if (v is Array a && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { CopyValue(a.GetValue(i), map, depth, out object e); na.SetValue(e, i); }
                copy = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) { CopyValue(x, map, depth, out object e); nl.Add(e); }
                copy = nl;
                return true;
            }
            // The copy keeps the value's runtime type, and a null field stays null (see above).
            // Unity copies by the field's declared type and turns a null [Serializable] field into
            // a new instance.
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Assembly != typeof(object).Assembly && depth < 10)
            {
                copy = New(t);
                CopyFields(v, copy, map, depth + 1, typeof(object));
                return true;
            }
            return false;
        }
    }
}
