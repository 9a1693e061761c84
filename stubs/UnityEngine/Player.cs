// Stand-in for Unity's player services (Unity engine): Debug (to the console), Application (an Android device player),
// Screen, SystemInfo, Input (keys the host sends), PlayerPrefs (kept in a file) and Resources (files under Resources/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, WebGLPlayer = 17 }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Debug
    {
        static void Write(LogType type, string text)
        {
            Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Unity passes the message's stack trace as the second argument, while this stub always
        /// passes an empty string.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        /// <summary>
        /// These are fixed here: Unity reports the real platform, isEditor and the project's
        /// version, while this stub always says Android, false and 1.0.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static bool isQuitting { get; private set; }
        // The game's online services are in-process stand-ins, so they are reachable; a test may set NotReachable to play offline.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get
            {
                // Unity picks a folder per platform, while this stub uses GAME_DATA_DIR or ./save
                // and creates it on each read.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Unity's Quit ends the player and OpenURL opens the link, but here both only log, and
        /// Quit also sets isQuitting.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); isQuitting = true; }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool mouseUpNext, mouseUp;
        public static Vector3 mousePosition;

        // The host's key and click commands land on the next frame, as a device's input does.
        public static void PressKey(KeyCode key) { next.Add(key); }
        public static void Click(Vector3 at) { mousePosition = at; mouseUpNext = true; }
        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(next);
            next.Clear();
            mouseUp = mouseUpNext;
            mouseUpNext = false;
        }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        // A click presses and releases the button within its frame.
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseUp; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }
        // Tests point GAME_DATA_DIR at a new folder and call this so the next read comes from there.
        public static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        /// <summary>
        /// Each set or delete writes the file at once, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }
    public class Sprite : Object { }

    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Unity's untyped Load returns any asset at the path, while this stub always loads it as a
        /// GameObject prefab.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(root, path);
            if (type == typeof(TextAsset))
            {
                string found = new[] { ".json", ".txt" }.Select(e => file + e).FirstOrDefault(File.Exists);
                return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = Path.GetFileName(path) };
            }
            if (type == typeof(GameObject)) return Prefabs.Load(path, file + ".json");
            // An asset of another type that is missing still yields a blank named object here,
            // where Unity returns null.
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        // Every asset of type T at path: for a folder, each asset in it and its subfolders (one per name, in name order);
        // for a sheet of art (sprites cut from one texture) whose Resources/<path>.json lists its parts' names, a blank
        // placeholder per part in that order; else the one asset at path.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (Directory.Exists(dir))
                return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Select(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'))
                    .Distinct().OrderBy(p => p, StringComparer.Ordinal)
                    .Select(p => Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
            string sheet = Path.Combine(root, path) + ".json";
            if (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(GameObject) && File.Exists(sheet))
            {
                JsonElement parts = JsonDocument.Parse(File.ReadAllText(sheet)).RootElement;
                if (parts.ValueKind == JsonValueKind.Array)
                    return parts.EnumerateArray().Select(part =>
                    {
                        T placeholder = (T)Activator.CreateInstance(typeof(T), true);
                        placeholder.name = part.GetString();
                        return placeholder;
                    }).ToArray();
            }
            T single = Load<T>(path);
            return single == null ? new T[0] : new[] { single };
        }
    }
}
