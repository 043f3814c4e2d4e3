// Stand-in for Unity's services and simple components (Debug, Time, PlayerPrefs in a JSON file, Application, Resources, Input, SystemInfo, Screen, audio, Camera, TextMesh, Collider, Renderer, attributes)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's static services and small components, run against an in-process Engine. Debug lines
    /// go to Engine.Log, and also to the console when Engine.LogToConsole is set. The clock, keys,
    /// aspect, prefab table and level loading all come from Engine. Every PlayerPrefs getter and
    /// setter goes through the lazy D property, which reloads the store when Engine.PrefsPath
    /// changes. Setting a key of one type removes it from the other two stores. A prefs file that
    /// cannot be parsed is logged as a warning and replaced by empty stores.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("WARN: ", message);
        public static void LogError(object message) => Write("ERROR: ", message);
        public static void LogException(Exception exception) => Write("ERROR: ", exception);

        static void Write(string prefix, object message)
        {
            string line = prefix + (message ?? "Null");
            Engine.Log.Add(line);
            if (Engine.LogToConsole) Console.WriteLine(line);
        }
    }

    /// <summary>
    /// Game time advances only with Engine.Step; realtimeSinceStartup adds the unscaled steps.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)Engine.clock;
        public static float realtimeSinceStartup => (float)Engine.realClock;
    }

    /// <summary>
    /// Kept in the JSON file at Engine.PrefsPath (memory only when it is null), read on first use
    /// and again after Engine.Reset or a change of path; Save writes it.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store data;
        static string loadedFrom;

        internal static void Drop() => data = null;

        static Store D
        {
            get
            {
                if (data == null || loadedFrom != Engine.PrefsPath)
                {
                    loadedFrom = Engine.PrefsPath;
                    data = new Store();
                    try
                    {
                        if (loadedFrom != null && File.Exists(loadedFrom))
                            data = JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom), options) ?? data;
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs could not read " + loadedFrom + ": " + e.Message);
                    }
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => D.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => D.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { DeleteKey(key); D.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); D.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); D.Strings[key] = value; }
        public static bool HasKey(string key) => D.Ints.ContainsKey(key) || D.Floats.ContainsKey(key) || D.Strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            D.Ints.Remove(key);
            D.Floats.Remove(key);
            D.Strings.Remove(key);
        }

        public static void Save()
        {
            var store = D;
            if (loadedFrom == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFrom)));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store, options));
        }
    }

    public static class Application
    {
        /// <summary>
        /// Quit and OpenURL only record the request in Engine, where Unity would close the player
        /// or open the address.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
        public static void OpenURL(string url) => Engine.OpenedUrls.Add(url);

        /// <summary>
        /// Builds the level the host registered beside the objects already there.
        /// </summary>
        public static void LoadLevelAdditive(string name) => Engine.LoadLevel(name);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// Prefabs the host registered; text files under Resources/ beside the assembly (any extension);
        /// for sounds, a blank clip named after the path.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)) && Engine.prefabs.TryGetValue(path, out var prefab) && prefab)
                return prefab;
            if (type == typeof(AudioClip))
            {
                if (!clips.TryGetValue(path, out var clip))
                    clips[path] = clip = new AudioClip { name = path };
                return clip;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), "Resources", Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).OrderBy(f => f).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"))
                : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = stem };
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
        public override string ToString() => text;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        /// <summary>
        /// True during the frame after Engine.PressKey(key).
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class SystemInfo
    {
        // Stable for this machine and user.
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    /// <summary>
    /// No physical size, so dpi is 0 as Unity gives when unknown.
    /// </summary>
    public static class Screen
    {
        public static float dpi => 0f;
    }

    public class AudioClip : Object { }

    /// <summary>
    /// Keeps the settings; playing makes no sound.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;

        public void Play() { }
    }

    /// <summary>
    /// The master volume of every sound.
    /// </summary>
    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This aspect is read-only and comes from Engine.Aspect, while Unity's Camera.aspect can
        /// also be set.
        /// </summary>
        public float aspect => Engine.Aspect;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here, while Unity's attribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
