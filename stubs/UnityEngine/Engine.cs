// Stand-in for Unity's engine, not Unity: scenes that the host builds in code, the frame loop, time,
// PlayerPrefs in memory and the small static services the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: registers scenes, runs frames and resets everything between runs.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        /// <summary>The components created by the scene being built; null outside a build.</summary>
        internal static List<Component> built;

        static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
        static readonly Queue<(int index, bool additive)> Loads = new Queue<(int, bool)>();
        static bool _loading;

        public static void AddScene(string name, Action build) => Scenes.Add((name, build));

        /// <summary>Makes a template of the object: never woken, updated or found.</summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.prefab = true;
            return gameObject;
        }

        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent is null).ToList()) Object.Destroy(g);
            objects.Clear();
            components.Clear();
            Scenes.Clear();
            Loads.Clear();
            SceneManager.sceneCount = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Time.frameCount = 0;
            Screen.width = 1920;
            Screen.height = 1080;
            PlayerPrefs.Values.Clear();
            Random.Generator = new System.Random(0);
            Lean.Touch.LeanTouch.Fingers.Clear();
            Lean.Touch.LeanTouch.OnFingerDown = null;
            Lean.LeanPool.Despawned.Clear();
            MoPubManager.Pending.Clear();
            DG.Tweening.DOTween.Tweens.Clear();
        }

        internal static void Load(int index, bool additive)
        {
            Loads.Enqueue((index, additive));
        }

        internal static int SceneIndex(string name) => Scenes.FindIndex(s => s.name == name);

        /// <summary>
        /// Loads what was asked since the last frame; a load asked while a scene loads follows it at once.
        /// </summary>
        static void ProcessLoads()
        {
            if (_loading) return;
            _loading = true;
            while (Loads.Count > 0)
            {
                var (index, additive) = Loads.Dequeue();
                if (additive)
                    SceneManager.sceneCount++;
                else
                {
                    foreach (var g in objects.Where(g => g.transform.parent is null && !g.kept && !g.destroyed).ToList())
                        Object.Destroy(g);
                    SceneManager.sceneCount = 1;
                }
                built = new List<Component>();
                Scenes[index].build();
                var woken = built;
                built = null;
                Wake(woken);
            }
            _loading = false;
        }

        internal static void Wake(List<Component> created)
        {
            if (built != null) return;
            foreach (var b in created.OfType<MonoBehaviour>())
                if (!b.awake && !b.destroyed && b.gameObject.InScene && b.gameObject.activeInHierarchy)
                    b.Wake();
        }

        public static void Frame()
        {
            ProcessLoads();
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.unscaledTime += FrameTime;
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            var live = components.Where(c => c.gameObject.InScene && c.gameObject.activeInHierarchy).ToList();
            foreach (var body in live.OfType<Rigidbody2D>().Where(b => b.simulated))
                body.transform.position += (Vector3) (body.velocity * FrameTime);
            var behaviours = live.OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => b.Runs && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in behaviours.Where(b => b.Runs && b.started)) b.Send("Update");
            foreach (var b in behaviours) b.StepCoroutines();
            foreach (var b in behaviours.Where(b => b.Runs && b.started)) b.Send("LateUpdate");
        }

        public static IEnumerable<GameObject> Objects => objects.Where(g => g.InScene && g.activeInHierarchy);
    }

    public static class Time
    {
        public static float time, unscaledTime, deltaTime;
        public static int frameCount;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static readonly bool isEditor = false;
    }

    public static class Debug
    {
        public static readonly bool isDebugBuild = false;

        public static void Log(object message) => Console.WriteLine(message);

        internal static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> Values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;
    }

    public static class Random
    {
        internal static System.Random Generator = new System.Random(0);

        public static int Range(int min, int max) => Generator.Next(min, max);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("Handheld.Vibrate");
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Goes to no network: prints its URL and is done at once, without error.</summary>
    public class WWW
    {
        public readonly string url;
        public readonly string error = null;

        public WWW(string url)
        {
            this.url = url;
            Console.WriteLine("WWW " + url);
        }

        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static int sceneCount { get; internal set; }

        public static void LoadScene(string sceneName) => Engine.Load(Engine.SceneIndex(sceneName), false);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.Load(sceneBuildIndex, mode == LoadSceneMode.Additive);
        }
    }
}
