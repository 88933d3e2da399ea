// Stand-in for the Unity player loop: scenes, frames, coroutines, invokes, time, and the host's
// hooks (README: the player in stubs/Player drives it). Also Time, SceneManager, Application,
// Screen, PlayerPrefs and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static Action<string> Output = Console.WriteLine;
        public static void Print(string line) => Output(line);
        internal static void Error(Exception e, string where) =>
            Print("error " + e.GetType().Name + " in " + where + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<GameObject> prefabs = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static bool building;
        internal static double time;
        internal static int frame;
        static string pendingScene;

        internal class Invocation { public MonoBehaviour owner; public string method; public double at; }

        public static string CurrentScene { get; private set; }
        public static bool Quit { get; internal set; }
        public static List<GameObject> Roots => roots;
        public static List<KeyValuePair<Rect, string>> Labels { get; } = new List<KeyValuePair<Rect, string>>();

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        public static void Later(Action a) => later.Add(a);

        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name, false);
            prefabs.Add(g);
            return g;
        }

        public static void Reset(string prefsPath)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            foreach (var g in roots.Concat(prefabs).SelectMany(r => r.Tree()).ToList()) g.destroyed = true;
            roots.Clear(); prefabs.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); later.Clear(); Labels.Clear();
            Physics2D.touching.Clear();
            time = 0; frame = 0; Time.timeScale = 1; Time.deltaTime = 0;
            pendingScene = null; CurrentScene = null; Quit = false;
            Random.rng = new System.Random(0);
            Input.Clear();
            PlayerPrefs.Load(prefsPath);
        }

        internal static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(r => r.Tree());
        static List<MonoBehaviour> Behaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // Every scene object is destroyed, the builder makes the new scene, then Awake/OnEnable run.
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (var r in roots.ToList()) DestroyNow(r);
            coroutines.Clear(); invokes.Clear(); Labels.Clear(); Physics2D.touching.Clear();
            CurrentScene = name;
            Print("scene " + name);
            building = true;
            // An unregistered name throws KeyNotFoundException here, where Unity logs an error
            // that the scene cannot be loaded.
            try { builders[name](); }
            finally { building = false; }
            foreach (var r in roots.ToList()) if (r.activeSelf && !r.destroyed) r.Activated();
        }
        internal static void RequestScene(string name) => pendingScene = name;

        public static void Frame()
        {
            frame++;
            var now = later.ToList(); later.Clear();
            foreach (var a in now) a();
            Input.BeginFrame();
            // Each frame advances a fixed 0.02 s scaled by timeScale, where Unity measures the
            // real frame time; with timeScale 0.5, deltaTime is 0.01 and time grows by 0.01 a
            // frame.
            Time.deltaTime = 0.02f * Time.timeScale;
            time += Time.deltaTime;
            Physics2D.Simulate(Time.deltaTime);

            for (bool more = true; more;)
            {
                more = false;
                foreach (var b in Behaviours())
                    if (!b.started && b.enabled_ && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        b.started = more = true;
                        b.Send("Start");
                    }
            }
            foreach (var b in Behaviours())
                if (b.started && b.enabled_ && !b.destroyed && b.gameObject.activeInHierarchy) b.Send("Update");

            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && (c.waitFrame ? frame > c.frame : time >= c.resumeAt - 1e-4 && frame > c.frame)) Step(c);
            foreach (var i in invokes.Where(i => time >= i.at - 1e-4).OrderBy(i => i.at).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) i.owner.Send(i.method);
            }

            Labels.Clear();
            foreach (var b in Behaviours())
                if (b.started && b.enabled_ && !b.destroyed && b.gameObject.activeInHierarchy) b.Send("OnGUI");
            Input.EndFrame();

            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is GameObject g) DestroyNow(g);
                else if (o is Component c && !(c is Transform))
                {
                    if (c is MonoBehaviour b && b.awoken)
                    {
                        if (b.enabled_ && c.gameObject.activeInHierarchy) b.Send("OnDisable");
                        b.Send("OnDestroy");
                    }
                    Drop(c);
                    c.gameObject.components.Remove(c);
                }
            }
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static void Drop(Component c)
        {
            c.destroyed = true;
            coroutines.RemoveAll(x => x.owner == c);
            invokes.RemoveAll(x => x.owner == c);
        }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            bool live = g.InScene;
            if (live && g.activeInHierarchy) g.Deactivating();
            var tree = g.Tree().ToList();
            if (live)
                foreach (var b in tree.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList())
                    if (b.awoken) b.Send("OnDestroy");
            foreach (var x in tree)
            {
                x.destroyed = true;
                foreach (var c in x.components) Drop(c);
            }
            if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
            roots.Remove(g);
        }

        // Runs a coroutine to its next yield.
        internal static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Error(e, c.owner.GetType().Name + " coroutine"); more = false; }
            if (!more) { coroutines.Remove(c); return; }
            c.frame = frame;
            // Any yielded value other than WaitForSeconds, a nested coroutine or IEnumerator
            // included, waits exactly one frame here, whereas Unity waits for a nested coroutine
            // to finish.
            c.waitFrame = !(c.routine.Current is WaitForSeconds);
            if (!c.waitFrame) c.resumeAt = time + ((WaitForSeconds)c.routine.Current).seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;
        internal bool waitFrame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever machine runs the program.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        /// <summary>
        /// Nothing is closed here: the call only prints and sets Host.Quit.
        /// </summary>
        public static void Quit() { Host.Print("quit"); Host.Quit = true; }
        /// <summary>
        /// The address is printed, not opened.
        /// </summary>
        public static void OpenURL(string url) => Host.Print("open " + url);
    }

    // Kept in a plain text file, one "key<TAB>i|s<TAB>value" a line, written on every change.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        internal static void Load(string file)
        {
            path = file;
            values.Clear();
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var p = line.Split('\t', 3);
                if (p.Length == 3) values[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
            }
        }
        static void Save()
        {
            if (path != null)
                File.WriteAllLines(path, values.Select(v => v.Key + "\t" + (v.Value is int i ? "i\t" + i.ToString(CultureInfo.InvariantCulture) : "s\t" + v.Value)));
        }
        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static string GetString(string key) => values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void SetString(string key, string value) { values[key] = value; Save(); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    // Assets come from the game's Assets/Resources folder, copied beside the program as Resources/.
    public static class Resources
    {
        static readonly Dictionary<string, Sprite[]> sprites = new Dictionary<string, Sprite[]>();
        static string Dir(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path);

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.GetDirectoryName(Dir(path)), file = Path.GetFileName(path);
            var found = Directory.Exists(dir) ? Directory.GetFiles(dir, file + ".*").FirstOrDefault() : null;
            // Only TextAsset is loaded, from the first file with that name and any extension;
            // every other type gives null, where Unity would load sprites, prefabs and other
            // assets.
            if (found == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset { name = file, text = File.ReadAllText(found) };
        }

        // A Sprite per PNG directly in the folder, named by its file name, sized at 100 pixels a unit.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            // The cache is keyed by path alone and T only filters the sprites, so any non-sprite
            // type gives an empty array, unlike Unity, which loads every asset type in the folder.
            if (!sprites.TryGetValue(path, out var list))
            {
                var files = Directory.Exists(Dir(path)) ? Directory.GetFiles(Dir(path), "*.png").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
                sprites[path] = list = files.Select(f =>
                {
                    byte[] h = new byte[24];
                    using (var s = File.OpenRead(f)) s.Read(h, 0, 24);
                    int w = h[16] << 24 | h[17] << 16 | h[18] << 8 | h[19], ht = h[20] << 24 | h[21] << 16 | h[22] << 8 | h[23];
                    return new Sprite(Path.GetFileNameWithoutExtension(f), new Vector2(w / 100f, ht / 100f));
                }).ToArray();
            }
            return list.OfType<T>().ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}
