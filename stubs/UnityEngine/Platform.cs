// Stand-in for Unity's platform services: Application, PlayerPrefs (a JSON file), Debug (standard output), Resources (shipped Resources/ files, else blank placeholders), Screen, SystemInfo, input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, Android = 11 }
    public enum StackTraceLogType { None }
    public enum LogType { Exception }
    public enum DeviceType { Handheld }
    public enum ScreenOrientation { LandscapeLeft, LandscapeRight }
    public enum DeviceOrientation { Portrait }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string unityVersion { get { return "stand-in"; } }
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// Always reports Android, whatever the real host is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static StackTraceLogType stackTraceLogType { get; set; }
        // The last URL the game asked the system to open (nothing is opened here).
        public static string lastOpenedURL { get; private set; }
        public static bool quitRequested { get; private set; }
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only sets quitRequested, whereas Unity closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        // Nothing is rendered: the screenshot is a blank file under persistentDataPath.
        public static void CaptureScreenshot(string fileName)
        {
            File.WriteAllBytes(Path.Combine(persistentDataPath, fileName), new byte[0]);
        }
    }

    // A dictionary saved as JSON to persistentDataPath/PlayerPrefs.json and read back on first use.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object gate = new object();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            JsonElement v = p.Value.GetProperty("v");
                            switch (p.Value.GetProperty("t").GetString())
                            {
                                case "i": values[p.Name] = v.GetInt32(); break;
                                case "f": values[p.Name] = v.GetSingle(); break;
                                default: values[p.Name] = v.GetString(); break;
                            }
                        }
                }
                return values;
            }
        }

        internal static void Forget() { lock (gate) values = null; }

        static T Get<T>(string key, T def)
        {
            lock (gate) return Values.TryGetValue(key, out object v) && v is T t ? t : def;
        }
        static void Set(string key, object value) { lock (gate) Values[key] = value; }

        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int def) { return Get(key, def); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string def) { return Get(key, def); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }

        public static void Save()
        {
            lock (gate)
            {
                var doc = Values.ToDictionary(p => p.Key, p => new Dictionary<string, object>
                {
                    { "t", p.Value is int ? "i" : p.Value is float ? "f" : "s" }, { "v", p.Value }
                });
                File.WriteAllText(FilePath, JsonSerializer.Serialize(doc));
            }
        }
    }

    // Writes one line per call to standard output.
    public static class Debug
    {
        /// <summary>
        /// Always false here, even in a debug build.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("WARNING: ", message); }
        public static void LogError(object message) { Write("ERROR: ", message); }
        public static void LogException(Exception e) { Write("EXCEPTION: ", e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Replace(Environment.NewLine, " |")); }
        static void Write(string prefix, object message)
        {
            string text = prefix + (message == null ? "Null" : message.ToString());
            lock (Console.Out) Console.Out.WriteLine(text.Replace("\r", "").Replace("\n", " "));
        }
    }

    // Loads what the project ships in its Resources/ folder (copied to the output); anything
    // else is a blank placeholder asset of the asked type.
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".js", ".json", ".bytes", ".xml", ".csv", ".html", "" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = TextExtensions.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
            if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
            if (type == typeof(Object) || type == typeof(Texture)) type = typeof(Texture2D);
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }
        /// <summary>
        /// Does nothing here, whereas Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        /// <summary>
        /// Unloads nothing; it only returns a new AsyncOperation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "stand-in device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        // The device id: a setting (GAME_DEVICE_ID), else one made per data folder and kept there.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file);
            }
        }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
    }

    public enum KeyCode { Space = 32, D = 100 }

    // No input device: every query answers "nothing pressed", but for the keys held and the mouse
    // release that the host or a test sets.
    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static bool mouseButtonReleased;
        // Hosts and tests set these: the button went down this frame / is held.
        public static bool mouseButtonPressed, mouseButtonHeld;
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) { return heldKeys.Contains(key); }
        // Keys released this frame and axis values ("Mouse ScrollWheel"), set by the host or a test.
        public static readonly HashSet<KeyCode> releasedKeys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool GetKeyUp(KeyCode key) { return releasedKeys.Contains(key); }
        /// <summary>
        /// The button number is ignored, so every button reports the same held state, unlike Unity,
        /// which answers per button. GetMouseButtonDown and GetMouseButtonUp below ignore it the
        /// same way.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouseButtonHeld; }
        public static bool GetMouseButtonDown(int button) { return mouseButtonPressed; }
        public static bool GetMouseButtonUp(int button) { return mouseButtonReleased; }
        public static float GetAxis(string axis) { return axes.TryGetValue(axis, out float v) ? v : 0f; }
    }

    public enum EventType { MouseDown = 0, MouseDrag = 3, Layout = 8 }

    public class Event
    {
        public static Event current { get; set; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public Vector2 delta { get; set; }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }

    public enum TouchScreenKeyboardType { Default, NumberPad, EmailAddress }

    public class TouchScreenKeyboard
    {
        public string text { get; set; } = "";
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
        // The keyboard opened last, for the host or a test to type into.
        public static TouchScreenKeyboard lastOpened;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) { return lastOpened = new TouchScreenKeyboard { text = text }; }
    }

    public enum FullScreenMovieControlMode { Full }
    public enum FullScreenMovieScalingMode { AspectFill }

    public static class Handheld
    {
        // The last movie played.
        public static string lastMovie;
        /// <summary>
        /// Plays nothing; it records the path and always returns true.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bg, FullScreenMovieControlMode control, FullScreenMovieScalingMode scaling) { lastMovie = path; return true; }
    }

    public static class QualitySettings
    {
        public static int level { get; private set; }
        /// <summary>
        /// Only stores the index; Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class Security
    {
        /// <summary>
        /// Contacts no host and always returns true.
        /// </summary>
        public static bool PrefetchSocketPolicy(string ip, int port) { return true; }
    }

    // No Java here: calls return the default value (callers treat null as "not available").
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T CallStatic<T>(string method, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
    public abstract class PropertyAttribute : Attribute { }
}
