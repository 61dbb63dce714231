// Stand-in for Unity's application, logging, device and settings classes (UnityEngine core
// module): Application, Debug, Screen, Input, SystemInfo, QualitySettings, PlayerPrefs (kept in a
// file), JsonUtility, and the attributes the game puts on its fields and classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Gives the game Unity's application, log, device and settings classes as static state the
    /// host can set, with fixed defaults. Log lines go to a TextWriter and to the log events.
    /// Player preferences are kept in a JSON file under persistentDataPath.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string _persistentDataPath;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>A folder the host chooses (the player's --data); a temporary one by default.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity's path is read-only and stays the same between runs. This default is a new
                // temporary folder for each process id, so an earlier run's preferences are not
                // seen unless the host sets the path.
                if (_persistentDataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Environment.ProcessId);
                return _persistentDataPath;
            }
            set
            {
                _persistentDataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// These are fixed: isEditor is always false and isPlaying always true, even under a test.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static string identifier { get; set; } = "com.game.client";
        public static string version { get; set; } = "1.0.0";

        public static void Quit() => EngineLoop.Quit();

        /// <summary>Nothing opens a browser here: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>What the game asked to open, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public class Debug
    {
        /// <summary>Where the log goes; standard error by default, so the player's screen stays on standard output.</summary>
        public static TextWriter Output { get; set; } = Console.Error;

        /// <summary>The lowest kind written out; everything still reaches the log events.</summary>
        public static LogType WriteLevel { get; set; } = LogType.Log;

        public static bool isDebugBuild => true;

        private static void Write(LogType type, string message, string stackTrace = "")
        {
            if (type <= WriteLevel || type == LogType.Exception)
            {
                lock (Output) Output.WriteLine($"[{type}] {message}" + (type == LogType.Exception && stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            }
            Application.RaiseLog(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored here; Unity uses it only to highlight the object in the
        /// Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message?.ToString());
        }

        /// <summary>
        /// These draw nothing here; Unity shows such lines only in the Editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    /// <summary>The device's screen, as plain state the host may set.</summary>
    public sealed class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
        /// <summary>
        /// refreshRate is always 60. width, height and dpi keep their fixed defaults until the host
        /// sets them, where Unity reports the device's own values.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static int sleepTimeout { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>The device's input as plain state: the host sets the touches, and the pointer.</summary>
    public sealed class Input
    {
        public static readonly List<Touch> Touches = new List<Touch>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// deviceModel is a fixed string and deviceUniqueIdentifier is the machine name.
        /// systemMemorySize is the memory the .NET garbage collector reports as available, in
        /// megabytes: 8,589,934,592 bytes gives 8192.
        /// </summary>
        public static string deviceModel => "Stand-in device";
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    /// <summary>Player preferences, kept as JSON in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                // A change of persistentDataPath reloads the file and drops values not yet saved.
                // Numbers read back from JSON come as long or double, which GetInt and GetFloat
                // convert.
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetString(string key, string value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToSingle(v) : defaultValue;

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    /// <summary>Unity's JSON: the fields it serializes, through Newtonsoft.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serializer.JsonSettings);

    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>Orders Awake, OnEnable and the updates of a scene's components (lower first).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Only imported by the game; nothing in this namespace is called.</summary>
    internal static class ImportedOnly
    {
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Only imported by the game; nothing in this namespace is called.</summary>
    internal static class ImportedOnly
    {
    }
}

namespace UnityEngine.Assertions.Must
{
    /// <summary>Only imported by the game; nothing in this namespace is called.</summary>
    internal static class ImportedOnly
    {
    }
}

namespace UnityEngine.U2D
{
    /// <summary>Only imported by the game; nothing in this namespace is called.</summary>
    internal static class ImportedOnly
    {
    }
}
