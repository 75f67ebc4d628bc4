// Stands in for the Unity engine: the frame loop, the messages it sends to scripts, coroutines,
// scenes, time, input, the on-screen GUI and the log. Engine's members are what the start calls
// to do the engine's part; the other classes are the engine's own, with the members src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace UnityEngine
{
    /// <summary>
    /// Each Frame call runs one frame in a fixed order. It advances game time, sends Start to newly
    /// enabled scripts, then sends mouse messages and Update, and resumes due coroutines. It then
    /// collects OnGUI output, clears the one-frame input, removes destroyed objects and, if a load
    /// is pending, builds that scene from its registered builder and wakes the new objects.
    /// Messages reach script methods of that name by reflection, and each lookup is cached per
    /// type.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroying = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The start registers a builder for each scene, which makes the objects that scene holds.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        internal static string loading;
        internal static double now;
        static int frame;
        static bool building;
        static GameObject hovered;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double until;
        }

        // Forgets every object and the network, as a new run of the program.
        public static void Reset()
        {
            NetworkManager.Shutdown();
            NetworkMatch.listed.Clear();
            objects.ForEach(o => o.gone = true);
            objects.Clear();
            destroying.Clear();
            routines.Clear();
            scene = loading = null;
            hovered = null;
            Input.mousePosition = Vector3.zero;
            for (int b = 0; b < 3; b++) Input.SetButton(b, false);
            Input.EndFrame();
        }

        // A template object kept out of the scene: it gets no messages and is only copied.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name) { prefab = true };
            objects.Remove(go);
            return go;
        }

        public static IEnumerable<GameObject> Active() => objects.Where(o => o.activeInHierarchy).ToList();

        public static void Broadcast(string message, params object[] args)
        {
            foreach (var go in Active()) SendAll(go, message, args);
        }

        public static void Frame()
        {
            frame++;
            now += Time.deltaTime;
            var behaviours = Active().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => Runs(b) && !b.started))
            {
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            MouseMessages();
            foreach (var b in behaviours.Where(b => Runs(b) && b.started)) Send(b, "Update");

            foreach (var r in routines.ToList())
            {
                if (!r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (frame > r.frame && now >= r.until - 1e-6 && !Advance(r)) routines.Remove(r);
            }

            GUILayout.shown.Clear();
            foreach (var b in Active().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled)) Send(b, "OnGUI");
            GUILayout.pressed = null;
            Input.EndFrame();

            destroying.ForEach(Remove);
            destroying.Clear();
            if (loading != null) Load();
        }

        static void Load()
        {
            scene = loading;
            loading = null;
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Remove(go);
            building = true;
            scenes[scene]();
            building = false;
            foreach (var go in objects.ToList()) Wake(go);
        }

        static void Remove(GameObject go)
        {
            go.gone = true;
            objects.Remove(go);
            go.transform.children.ForEach(c => Remove(c.gameObject));
        }

        static bool Runs(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        // Awake runs once, when the object is first active in the scene (after a scene is built).
        internal static void Wake(GameObject go)
        {
            if (building || go.prefab || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        static void MouseMessages()
        {
            var camera = Camera.main;
            var over = camera ? Physics2D.At(camera.ScreenToWorldPoint(Input.mousePosition)).FirstOrDefault()?.gameObject : null;
            if (over != hovered)
            {
                if (hovered) SendAll(hovered, "OnMouseExit");
                if (over) SendAll(over, "OnMouseEnter");
                hovered = over;
            }
            if (over && Input.GetMouseButtonDown(0)) SendAll(over, "OnMouseDown");
        }

        internal static void SendAll(GameObject go, string message, params object[] args)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Send(b, message, args);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Calls a script's own method by name; what it throws is printed and the frame goes on.
        internal static object Send(Component c, string message, params object[] args)
        {
            var m = Method(c.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, c.GetType().Name + "." + message);
                return null;
            }
        }

        static void Report(Exception e, string where) => Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where + ")");

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return;
            }
            var r = new Routine { owner = owner, body = body };
            if (Advance(r)) routines.Add(r);
        }

        // Runs the coroutine to its next yield: null waits a frame, WaitForSeconds waits game time.
        static bool Advance(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Report(e, r.owner.GetType().Name + " coroutine");
                return false;
            }
            r.frame = frame;
            r.until = now + (r.body.Current is WaitForSeconds w ? w.seconds : 0);
            return true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is fixed at a thirtieth of a second, so Time.time grows by exactly that each frame,
        /// whereas Unity measures the real time between frames.
        /// </summary>
        public static float deltaTime => 1 / 30f;
        public static float time => (float)Engine.now;
    }

    /// <summary>
    /// The screen is a fixed 1024 by 768, whereas Unity reports the size of the real window.
    /// </summary>
    public static class Screen
    {
        public static int width => 1024;
        public static int height => 768;
    }

    /// <summary>
    /// This holds only Mouse0, valued 0, so GetKey, GetKeyDown and GetKeyUp read mouse button 0;
    /// Unity's KeyCode lists every key and gives Mouse0 a different value.
    /// </summary>
    public enum KeyCode { Mouse0 }

    // The start sets the cursor and the buttons; "down" and "up" hold for the frame that follows.
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        public static void SetButton(int button, bool pressed)
        {
            if (held[button] != pressed) (pressed ? down : up)[button] = true;
            held[button] = pressed;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetKeyDown(KeyCode key) => down[(int)key];
        public static bool GetKey(KeyCode key) => held[(int)key];
        public static bool GetKeyUp(KeyCode key) => up[(int)key];
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Log("Warning: " + message);
        public static void LogError(object message) => Log("Error: " + message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // From 0 to 1, both included.
        public static float value => random.Next(16777217) / 16777216f;

        // The maximum is excluded.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static float Floor(float f) => MathF.Floor(f);
    }

    // Keeps the last frame's labels and buttons; a button is pressed by the start for one frame.
    public static class GUILayout
    {
        public static readonly List<string> shown = new List<string>();
        public static string pressed;

        public static void Label(string text) => shown.Add(text);

        public static bool Button(string text)
        {
            shown.Add("[" + text.Trim() + "]");
            return text.Trim() == pressed;
        }

        /// <summary>
        /// Both do nothing here, so labels and buttons keep no position, whereas Unity's BeginArea
        /// confines the layout to the rectangle until EndArea.
        /// </summary>
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }
}
