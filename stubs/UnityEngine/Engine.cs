// Stand-in for the Unity engine: the player loop, time, input, scenes, logs, paths and JSON, and
// the surface through which the host program and the tests drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Starts the game, runs frames of 1/60 s, feeds input and clicks buttons.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>Where Application.persistentDataPath points; a test can point it elsewhere.</summary>
        public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "DefaultCompany", "Game");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int? sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool started;
        static int frame;
        static float fixedTime;

        /// <summary>Loads scene 0 afresh; the game's [RuntimeInitializeOnLoadMethod] methods run around the first load only.</summary>
        public static void Start(Assembly game)
        {
            Input.held.Clear();
            bool first = !started;
            started = true;
            if (first) RunInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            LoadScene(0);
            if (first) RunInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunInitializers(Assembly game, RuntimeInitializeLoadType when)
        {
            foreach (var m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when) m.Invoke(null, null);
        }

        public static void Frame()
        {
            frame++;
            fixedTime += FrameTime;
            Time.deltaTime = Time.fixedDeltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Broadcast("Update");
            foreach (var r in routines.ToArray())
                if (routines.Contains(r) && r.frame < frame && Time.time >= r.resumeAt) Resume(r);
            Broadcast("LateUpdate");
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o) DestroyNow(o);
            }
            if (sceneToLoad is int index) { sceneToLoad = null; LoadScene(index); }
            Input.down.Clear();
            Input.mouseX = Input.mouseY = 0f;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        /// <summary>The keys go down for one frame.</summary>
        public static void Press(params KeyCode[] keys) => Hold(FrameTime, keys);

        /// <summary>The keys go down on the first frame and stay held for the time given.</summary>
        public static void Hold(float seconds, params KeyCode[] keys)
        {
            Input.held.UnionWith(keys);
            Input.down.UnionWith(keys);
            Run(Math.Max(seconds, FrameTime));
            Input.held.ExceptWith(keys);
        }

        /// <summary>Mouse X and Mouse Y for one frame.</summary>
        public static void Mouse(float dx, float dy)
        {
            Input.mouseX = dx;
            Input.mouseY = dy;
            Frame();
        }

        /// <summary>Clicks the active, interactable button on the object of that name, then runs a frame.</summary>
        public static bool Click(string name)
        {
            var button = Object.FindObjectsOfType<UI.Button>().FirstOrDefault(b => b.name == name && b.interactable);
            if (button == null) return false;
            button.onClick.Invoke();
            Frame();
            return true;
        }

        static void Broadcast(string message)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour b && b.enabled && b.awoken && !b.destroyed) Send(b, message);
        }

        /// <summary>Calls the component's method of that name, if it has one; an exception is logged, as Unity does.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try { method.Invoke(c, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static void Wake(Component c)
        {
            c.awoken = true;
            Send(c, "Awake");
        }

        internal static void Awaken(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (!c.awoken) Wake(c);
            foreach (var child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Awaken(child.gameObject);
        }

        internal static void Resume(Coroutine r)
        {
            if (!routines.Contains(r)) routines.Add(r);
            bool more = false;
            try { more = r.routine.MoveNext(); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            if (!more) { routines.Remove(r); return; }
            r.frame = frame;
            // Any yield other than WaitForSeconds waits exactly one frame here; in Unity, yielding
            // a nested coroutine, WaitForFixedUpdate or WaitForEndOfFrame waits for that event
            // instead.
            r.resumeAt = r.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void StopRoutines(GameObject go) =>
            routines.RemoveAll(r => { for (var t = r.owner.transform; t != null; t = t.parent) if (t == go.transform) return true; return false; });

        static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                go.transform.SetParent(null, false);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c.awoken) Send(c, "OnDestroy");
                routines.RemoveAll(r => r.owner == c);
                if (!(c is Transform)) c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>Destroys every object, then raises sceneLoaded: the scene is what its handlers build.</summary>
        static void LoadScene(int index)
        {
            foreach (var go in objects.ToArray()) if (!go.destroyed) DestroyNow(go);
            destroyQueue.Clear();
            routines.Clear();
            Physics.touching.Clear();
            SceneManager.RaiseLoaded(index);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    /// <summary>
    /// The numeric values differ from Unity's KeyCode, where A is 97, and only these keys exist.
    /// </summary>
    public enum KeyCode
    {
        None, A, D, E, R, S, W, Alpha1, Alpha2, Alpha3,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, Mouse0
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static float mouseX, mouseY;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only the left button, 0, is known here; every other button gives false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down.Contains(KeyCode.Mouse0);
        /// <summary>
        /// Returns the raw -1, 0 or 1 with no smoothing, while Unity's GetAxis eases keyboard axes
        /// in and out.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Pressed(KeyCode.D, KeyCode.RightArrow) - Pressed(KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Pressed(KeyCode.W, KeyCode.UpArrow) - Pressed(KeyCode.S, KeyCode.DownArrow),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException($"Input Axis {axisName} is not setup.")
        };
        static float Pressed(KeyCode key, KeyCode arrow) => held.Contains(key) || held.Contains(arrow) ? 1f : 0f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Engine.StreamingAssetsPath;
        public static string persistentDataPath => Directory.CreateDirectory(Engine.DataPath).FullName;
    }

    /// <summary>Reads and writes public fields, handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Public properties and dictionaries are read and written too, which Unity's JsonUtility
        /// skips.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
        internal static void RaiseLoaded(int index) => sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);
    }
}
