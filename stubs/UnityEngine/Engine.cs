// Stand-in for the Unity engine (not rebuilt): the player loop, messages, scenes, time, settings and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Not Unity API: the player and the tests drive the engine through this.
    public static class Engine
    {
        internal static readonly List<GameObject> all = new();
        internal static readonly List<(Object obj, double at)> doomed = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static int frame;
        internal static double now;
        internal static bool building;
        internal static string pendingScene, activeScene = "";
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        public static Action<string> SceneBuilder;

        public static void Step()
        {
            frame++;
            now = frame * 0.02;
            Each("Start", true);
            Each("FixedUpdate");
            Each("Update");
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.frame < frame && Object.Alive(c.owner) && c.Ready) c.Advance();
            Each("LateUpdate");
            static bool Due((Object, double at) d) => now >= d.at - 1e-6;
            for (var due = doomed.FindAll(Due); due.Count > 0; due = doomed.FindAll(Due))
            {
                doomed.RemoveAll(Due);
                foreach (var d in due) DestroyNow(d.obj);
            }
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                foreach (var g in all.ToArray())
                    if (g.transform._parent is null && !g.kept) DestroyNow(g);
                activeScene = s;
                SceneBuilder?.Invoke(s);
            }
        }

        public static void Run(float seconds) { for (double end = now + seconds - 1e-6; now < end;) Step(); }

        public static void Quit()
        {
            Application.RaiseQuitting();
            Application.isPlaying = false;
            for (int i = 0; i < 5 && all.Count > 0; i++)
                foreach (var g in all.ToArray())
                    if (g.transform._parent is null) DestroyNow(g);
        }

        public static void Reset()
        {
            if (all.Count > 0) Quit();
            Application.isPlaying = true;
            all.Clear();
            doomed.Clear();
            coroutines.Clear();
            (frame, now, pendingScene, activeScene) = (0, 0, null, "");
            Resources.cache.Clear();
            PlayerPrefs.data = null;
            Application.reachability = null;
        }

        static void Each(string message, bool start = false)
        {
            foreach (var b in all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && b.awoken && b.isActiveAndEnabled && b.started != start)
                {
                    b.started = true;
                    Send(b, message);
                }
        }

        // Calls a message method found by name on the runtime type or its bases.
        internal static void Send(Component c, string m)
        {
            if (c is not MonoBehaviour b || !c.go.scene) return;
            var t = c.GetType();
            if (!messages.TryGetValue((t, m), out var mi))
            {
                const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var x = t; x != null && mi == null; x = x.BaseType) mi = x.GetMethod(m, f, null, Type.EmptyTypes, null);
                messages[(t, m)] = mi;
            }
            try { if (mi?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) b.StartCoroutine(e); }
            catch (Exception x) { Debug.LogError(x); } // logged, as Unity's console does
        }

        // Brings one component in line with its object's state: Awake, OnEnable, OnDisable.
        internal static void Sync(Component c)
        {
            if (c.destroyed) return;
            bool act = c.go.activeInHierarchy;
            if (act && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                act = c.go.activeInHierarchy && !c.destroyed;
            }
            if (!act) StopCoroutines(c);
            bool on = act && (c is not Behaviour b || b._enabled);
            if (on == c.onCalled || c.destroyed) return;
            c.onCalled = on;
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject g) { if (g.scene) Tree(g).SelectMany(x => x.comps).ToList().ForEach(Sync); }

        internal static void StopCoroutines(Component c) => coroutines.ForEach(k => k.done |= ReferenceEquals(k.owner, c));

        internal static List<GameObject> Tree(GameObject g, List<GameObject> l = null)
        {
            (l ??= new()).Add(g);
            foreach (var t in g.transform.children) Tree(t.go, l);
            return l;
        }

        internal static List<Object> SceneObjects(bool inactive) =>
            all.Where(g => inactive || g.activeInHierarchy).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).ToList();

        static void TearDown(Component c) { StopCoroutines(c); if (c.onCalled) { c.onCalled = false; Send(c, "OnDisable"); } }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is Transform t) o = t.go;
            if (o is GameObject g)
            {
                g.dying = true;
                var tree = Tree(g);
                var cs = tree.SelectMany(x => x.comps).ToList();
                cs.ForEach(TearDown);
                foreach (var c in cs) if (c.awoken) Send(c, "OnDestroy");
                g.transform._parent?.children.Remove(g.transform);
                foreach (var x in tree)
                {
                    x.destroyed = true;
                    all.Remove(x);
                    x.comps.ForEach(c => c.destroyed = true);
                }
            }
            else if (o is Component c)
            {
                TearDown(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.go.comps.Remove(c);
            }
            o.destroyed = true;
        }

        // Instantiate: clones the hierarchy, sets every serialized field, then activates the clone.
        internal static Object Clone(Object src, Transform parent)
        {
            if (src is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (src is GameObject || src is Component)
            {
                var root = src as GameObject ?? ((Component)src).go;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var g = Copy(root, map);
                g._name = root._name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component c) Ser.CopyFields(c, kv.Value, map);
                if (parent is not null) Attach(g.transform, parent);
                Refresh(g);
                return (Object)map[src];
            }
            var o = (Object)Activator.CreateInstance(src.GetType(), true);
            Ser.CopyFields(src, o, null);
            o._name = src._name + "(Clone)";
            return o;
        }

        static GameObject Copy(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s._name) { _active = s._active, tag = s.tag };
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (var c in s.comps)
                if (c is not Transform)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.comps.Add(n);
                    map[c] = n;
                    if (n is Behaviour b) b._enabled = ((Behaviour)c)._enabled;
                }
            foreach (var ch in s.transform.children) Attach(Copy(ch.go, map).transform, g.transform);
            return g;
        }

        static void Attach(Transform t, Transform p) { t._parent = p; p.children.Add(t); }
    }

    public static class Time
    {
        /// <summary>
        /// Both deltas are fixed at 0.02 seconds here, while Unity's deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Both clocks follow the simulated frame count at 0.02 seconds a Step, so
        /// realtimeSinceStartup stands still between steps, unlike Unity, where it is wall-clock
        /// time.
        /// </summary>
        public static float time => (float)Engine.now;
        public static float realtimeSinceStartup => (float)Engine.now;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static NetworkReachability? reachability;
        public static event Action quitting;
        internal static void RaiseQuitting() => quitting?.Invoke();
        public static bool isPlaying { get; internal set; } = true;

        /// <summary>
        /// Unity picks a per-platform folder built from the company and product names; this stub
        /// uses an environment variable or the local application data folder, and creates that
        /// folder.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is { Length: > 0 } p
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "fighting-game-menus")).FullName;

        public static NetworkReachability internetReachability
        {
            // Reachability here comes from a field or an environment variable rather than the
            // device, and this stub adds a setter that Unity's read-only property lacks.
            get => reachability ?? (Environment.GetEnvironmentVariable("NETWORK_REACHABILITY") == "NotReachable"
                ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork);
            set => reachability = value;
        }

        /// <summary>
        /// Only prints the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> data;
        static string file;

        static Dictionary<string, int> Data
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (data == null || f != file)
                {
                    file = f;
                    data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(f)) : new();
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each SetInt writes the file at once, while Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void Save() { var d = Data; File.WriteAllText(file, JsonSerializer.Serialize(d)); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        /// <summary>
        /// Errors go to standard output like plain logs, without the error severity Unity gives
        /// them.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static System.Random r = new();
        public static int Range(int min, int max) => min >= max ? min : r.Next(min, max);
        /// <summary>
        /// The maximum is never returned here, unlike Unity's float Range, which includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
        public static void InitState(int seed) => r = new System.Random(seed);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
