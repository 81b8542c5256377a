// Stand-in for the Unity engine: Debug, Application, Time, PlayerPrefs, Physics2D, attributes,
// UnityEvent and Unity Analytics' CustomEvent.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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

    public static class Debug
    {
        private static readonly object consoleLock = new object();

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Emit(LogType.Exception, condition, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType type, object message)
        {
            Emit(type, message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, false).ToString());
        }

        private static void Emit(LogType type, string condition, string stackTrace)
        {
            lock (consoleLock)
            {
                Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised on the logging thread for every Debug message.
        public static event LogCallback logMessageReceivedThreaded;

        // URLs the game asked to open, oldest first (no browser here).
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string persistentDataPath => Engine.PersistentDataPath;

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL : " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceivedThreaded;
            if (handlers != null)
            {
                handlers(condition, stackTrace, type);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// In this stub it advances only when Engine.Step runs; Unity's is wall-clock time and
        /// changes within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; internal set; }

        private static float scale = 1f;

        public static float timeScale
        {
            get { return scale; }
            set
            {
                // This stub accepts values above 100; Unity rejects them with this same error.
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                scale = value;
            }
        }
    }

    public static class Physics2D
    {
        public static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity = DefaultGravity;
    }

    // Player preferences, kept as JSON in PlayerPrefs.json under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        private static readonly object sync = new object();
        private static Dictionary<string, object> cache;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (cache == null)
                {
                    cache = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(FilePath)))
                        {
                            JToken v = pair.Value;
                            cache[pair.Key] = v.Type == JTokenType.Integer ? (object)v.Value<int>()
                                : v.Type == JTokenType.Float ? (object)v.Value<float>() : v.Value<string>();
                        }
                    }
                }
                return cache;
            }
        }

        internal static void DropCache()
        {
            lock (sync)
            {
                cache = null;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Prefs.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Prefs.Remove(key))
                {
                    Save();
                }
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                object value;
                return Prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (sync)
            {
                Prefs[key] = value;
                // This stub writes the file on every change; Unity keeps changes in memory until
                // Save or a normal quit.
                Save();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    // Adding a component with this attribute also adds the named components when they are missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// This stub has only the one-type constructor; Unity's also takes two or three types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public const int MaxParameters = 10;

        // Every accepted event with a copy of its parameters, oldest first.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // This stub only ever answers Ok, InvalidData or TooManyItems; Unity can also answer
            // NotInitialized, AnalyticsDisabled or TooManyRequests.
            AnalyticsResult result = string.IsNullOrEmpty(customEventName) ? AnalyticsResult.InvalidData
                : eventData != null && eventData.Count > MaxParameters ? AnalyticsResult.TooManyItems : AnalyticsResult.Ok;
            Dictionary<string, object> data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Debug.Log("Analytics.CustomEvent : " + customEventName + " " + JsonConvert.SerializeObject(data) + " -> " + result);
            if (result == AnalyticsResult.Ok)
            {
                SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            }
            return result;
        }
    }
}
