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
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Write("", message);
        public static void LogWarning(object message, Object context = null) => Write("WARN: ", message);
        public static void LogError(object message, Object context = null) => Write("ERROR: ", message);
        public static void LogException(Exception exception, Object context = null) => Write("ERROR: ", exception);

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
        public static int frameCount => Engine.frame;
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

        public static void DeleteAll()
        {
            _ = D;
            data = new Store();
        }

        public static void Save()
        {
            var store = D;
            if (loadedFrom == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFrom)));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store, options));
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string loadedLevelName { get; internal set; } = "";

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

        public static Object Load(string path) => Load(path, typeof(Object));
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

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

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
    /// A screen 1280 pixels high with Engine.Aspect; no physical size, so dpi is 0 as Unity gives when unknown.
    /// </summary>
    public static class Screen
    {
        public static int height => 1280;
        public static int width => (int)Math.Round(height * Engine.Aspect);
        public static float dpi => 0f;
    }

    public class AudioClip : Object
    {
        public float length => 0f;
    }

    /// <summary>
    /// Keeps the play state; a clip plays for its length (placeholder clips have none) unless it loops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;
        double started = -1;

        public bool isPlaying => started >= 0 && clip && (loop || Engine.clock < started + clip.length / Math.Max(Math.Abs(pitch), 1e-3f));

        public void Play() => started = Engine.clock;
        public void Play(AudioClip clip)
        {
            this.clip = clip;
            Play();
        }
        public void Stop() => started = -1;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!clip) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
        }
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
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type, Type type2 = null, Type type3 = null) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
