// Stand-in for Unity's runtime services: Debug (the log goes to Application.logMessageReceived),
// Time (a fixed step the host advances), Input (what the host set for the next frame), Application
// and Screen (paths from settings: UNITY_PERSISTENT_DATA_PATH, UNITY_STREAMING_ASSETS_PATH), and
// PlayerPrefs (persisted to a JSON file under persistentDataPath). Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static partial class Debug
    {
        /// <summary>
        /// Always true here; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to point the editor at the object that
        /// logged.
        /// </summary>
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Application.Emit(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception); }

        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

        private static void Write(LogType type, object message) { Application.Emit(message == null ? "Null" : message.ToString(), string.Empty, type); }
    }

    public static partial class Time
    {
        private static float scale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * scale;
            time += deltaTime;
        }
    }

    public partial struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();
        private static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        /// <summary>Host call: the key goes down for the next frame and is released the frame after.</summary>
        public static void PressKey(KeyCode key) { SetKey(key, true); releaseNext.Add(key); }

        /// <summary>Host call: holds (true) or releases (false) a key or mouse button from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) { down.Add(key); }
            if (!pressed && held.Remove(key)) { up.Add(key); }
        }

        /// <summary>Host call: the touches reported from the next frame on.</summary>
        public static void SetTouches(params Touch[] touches) { touchList.Clear(); touchList.AddRange(touches); }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in releaseNext.ToArray()) { if (held.Remove(k)) { up.Add(k); } }
            releaseNext.Clear();
        }

        internal static void ResetState()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            releaseNext.Clear();
            touchList.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        tvOS = 31
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>Set when the game called Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        public static string persistentDataPath { get { return SettingPath("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
        public static string streamingAssetsPath { get { return SettingPath("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); } }
        /// <summary>The platform the game runs on; a host call may set a phone platform to take its branches.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always false here, whereas Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return Environment.GetEnvironmentVariable("UNITY_APP_IDENTIFIER") ?? "com.example.game"; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always reports a local network here; Unity reports the device's current connection,
        /// NotReachable included.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        private static string SettingPath(string variable, string folder)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) { path = Path.Combine(Path.GetTempPath(), "game-standin", folder); }
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit()
        {
            QuitRequested = true;
            quitting?.Invoke();
        }

        /// <summary>
        /// Only logs the URL; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        internal static void Emit(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Settable here, starting at 1920 by 1080; Unity's width and height are read-only and
        /// report the actual screen or window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static partial class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        /// <summary>
        /// Every SetString and SetInt writes the whole file at once here; Unity keeps changes in
        /// memory until Save is called or the player quits.
        /// </summary>
        private static void Set<T>(string key, T value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
    }
}
