// Stand-in for the Unity engine's services and plain components: Time, Input, Random, PlayerPrefs,
// Resources (from the folder Resources/ beside the executable; art is a blank placeholder),
// Application, Screen, Debug, Camera, Animator, AudioSource (records what it plays), renderers,
// colliders and RectTransform. Only what the game's scripts call; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
        }
        internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; }
    }

    /// <summary>
    /// Only None and Escape are defined, at Unity's values.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static bool mouseDown, mouseUp;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// There is never a touch: touchCount is always 0 and GetTouch gives a default Touch.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => default;

        /// <summary>The host's input for the next frame only.</summary>
        public static void SetMouseButton(bool down) { mouseDown = down; mouseUp = !down; }
        public static void SetKey(KeyCode key) => keys.Add(key);
        internal static void EndFrame() { mouseDown = mouseUp = false; keys.Clear(); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random(Environment.TickCount);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => min >= max ? min : rng.Next(min, max);
        /// <summary>
        /// Never returns max, since NextDouble is below 1; Unity's float Range may return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Application
    {
        /// <summary>
        /// Under the system temp folder and settable, where Unity's is a fixed, read-only folder
        /// for each app.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, string> Values()
        {
            if (values == null || loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1])
                    : new Dictionary<string, string>();
            }
            return values;
        }
        /// <summary>
        /// Each Set rewrites the whole file at once, where Unity holds changes until Save or quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
        }
        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values().TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
    public class Sprite : Object { }
    public class Font : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static Object Placeholder(Type t, string name)
        {
            var o = (Object)Activator.CreateInstance(t);
            o.name = name;
            return o;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type t)
        {
            if (t == typeof(TextAsset))
            {
                var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".prefab")) : null;
                return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
            }
            if (t == typeof(GameObject))
            {
                if (!cache.TryGetValue(path, out var go))
                {
                    var file = Path.Combine(Root, path + ".prefab");
                    if (!File.Exists(file)) return null;
                    // A prefab file here is a list of component type names, one per line; an
                    // unknown name throws TypeLoadException.
                    var types = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).Select(FindType);
                    cache[path] = go = EngineLoop.Build(Path.GetFileName(path), types, true);
                }
                return go;
            }
            // Any other type gives a new blank object named by the path, even when nothing is
            // there; Unity gives null for a missing asset.
            return Placeholder(t, path);
        }

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
            ?? throw new TypeLoadException("prefab names an unknown component: " + name);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// The first Camera under any root, with no check of the MainCamera tag that Unity
        /// requires.
        /// </summary>
        public static Camera main => EngineLoop.Roots.Select(r => r.GetComponentInChildren<Camera>()).FirstOrDefault(c => c != null);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Returns the world point unchanged; Unity projects it through the camera.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y)); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y));
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y); }
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>Every clip this source played, in order.</summary>
        public readonly List<string> played = new List<string>();

        /// <summary>
        /// isPlaying stays true until Stop, where Unity clears it when a clip that does not loop
        /// ends.
        /// </summary>
        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            Record(clip);
        }
        public void PlayOneShot(AudioClip c)
        {
            if (c != null) Record(c);
        }
        public void Stop() => isPlaying = false;
        void Record(AudioClip c)
        {
            played.Add(c.name);
            // A sound below full volume says its volume.
            if (!mute) EngineLoop.Say((loop ? "music " : "sound ") + c.name + (volume < 1 ? " volume " + volume.ToString(CultureInfo.InvariantCulture) : string.Empty));
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Sprite sprite { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        float a = 1f;
        public void SetAlpha(float alpha) => a = alpha;
        public float GetAlpha() => a;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem instance;
        /// <summary>
        /// Made on first use, where Unity's current is null until a scene holds an EventSystem.
        /// </summary>
        public static EventSystem current => instance ??= new EventSystem();
        /// <summary>Taps come from the host straight to the scripts, never over a UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
