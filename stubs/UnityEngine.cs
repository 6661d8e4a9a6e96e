// Stand-in for UnityEngine, the Unity engine (not rebuilt): the objects, components and services
// that the game's scripts use, run on simulated time by Engine (Engine.cs), with no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        bool destroyed;

        // A destroyed object reads false, as in the engine.
        public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

        /// <summary>
        /// The object is marked at once; Unity destroys it at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) { obj.destroyed = true; }

        // Clones a GameObject with copies of its components; each clone's Awake runs.
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            // The clone keeps the source's name, whereas Unity adds "(Clone)".
            GameObject copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                // Fields are copied shallowly and children are not cloned, whereas Unity copies
                // the whole hierarchy.
                Component clone = (Component)c.MemberwiseClone();
                copy.Add(clone);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                b.started = false;
                Engine.behaviours.Add(b);
                Engine.Call(b, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToList())
                Engine.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        public void SetParent(Transform p) { parent = p; }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Pending { target = this, method = methodName, time = Time.time + time });
        }

        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.Step(new Engine.Routine { it = routine });
        }
    }

    public class Camera : Component
    {
        // Orthographic, centred on the screen: 100 screen pixels to a world unit.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return new Vector3((p.x - Screen.width / 2f) / 100f, (p.y - Screen.height / 2f) / 100f, 0);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color Lerp(Color x, Color y, float t) { return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static int Abs(int v) { return Math.Abs(v); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return rng.Next(min, max); }
        public static float value { get { return (float)rng.NextDouble(); } }
    }

    public enum KeyCode { Escape, UpArrow, DownArrow, RightArrow, LeftArrow }
    public enum SystemLanguage { English, Korean }
    public enum TextureFormat { RGB24 }

    public class HideInInspector : Attribute { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at one sixtieth of a second, whereas Unity reports each frame's real length.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        /// <summary>
        /// Settable so a drag can be typed; in Unity it is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280, whereas Unity gives the device's size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
        // No renderer: nothing is read or applied.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values = new Dictionary<string, string>();
        internal static string path;

        // Reads the file the loop's owner named (key, tab, value a line); no file, no values.
        internal static void Open(string file)
        {
            path = file;
            values = new Dictionary<string, string>();
            if (file != null && File.Exists(file))
                foreach (string[] pair in File.ReadAllLines(file).Select(line => line.Split('\t', 2)))
                    values[pair[0]] = pair[1];
        }

        public static string GetString(string key) { return values.TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value) { values[key] = value; }

        public static void Save()
        {
            if (path != null)
                File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Console.WriteLine("[music] " + clip.name + " on"); }
        public void Stop() { isPlaying = false; Console.WriteLine("[music] off"); }
        public void PlayOneShot(AudioClip c) { Console.WriteLine("[sound] " + c.name); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public static class Resources
    {
        // Nothing is bundled.
        public static Object Load(string path) { return null; }
    }

    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string id, double progress, Action<bool> callback) { Active.ReportProgress(id, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        // The platform before any other is activated: its user is not signed in.
        internal class LocalPlatform : SocialPlatforms.ISocialPlatform, SocialPlatforms.ILocalUser
        {
            public SocialPlatforms.ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback(false); }
            public void ReportProgress(string id, double progress, Action<bool> callback) { callback(false); }
            public void ShowAchievementsUI() { }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
