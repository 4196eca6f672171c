// Stand-in for Unity's runtime services: Time, Debug, Application, PlayerPrefs, QualitySettings,
// Screen, SystemInfo, Input, Resources, SceneManager, coroutine yields and WWW (a real HTTP request).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Time
    {
        private static float _deltaTime;
        internal static bool InFixedStep;

        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Fixed at 0.02 with no setter, unlike Unity, where the fixed step length can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            _deltaTime = frame * timeScale;
            time += _deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = unscaledTime = _deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; internal set; }

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception, LogType.Exception); }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        internal static void Raise(string text, LogType type)
        {
            // The stack trace is always an empty string here, unlike Unity, which passes the trace
            // of the logging call.
            if (logMessageReceived != null) logMessageReceived(text, string.Empty, type);
        }

        /// <summary>
        /// Only logs the address here; Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Kept in memory; read from and written to Engine.PrefsPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null) Load();
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteAll() { Values.Clear(); }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void Save()
        {
            if (Engine.PrefsPath == null) return;
            File.WriteAllLines(Engine.PrefsPath, Values.Select(p => string.Join("\t", p.Value is int ? "i" : p.Value is float ? "f" : "s", p.Key,
                Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }

        private static void Load()
        {
            _values = new Dictionary<string, object>();
            if (Engine.PrefsPath == null || !File.Exists(Engine.PrefsPath)) return;
            foreach (var parts in File.ReadAllLines(Engine.PrefsPath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
            {
                _values[parts[1]] = parts[0] == "i" ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                    : parts[0] == "f" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
            }
        }
    }

    public static class QualitySettings
    {
        private static int _level;
        internal static string[] Names = new string[0];

        public static string[] names { get { return Names.ToArray(); } }
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return _level; }
        /// <summary>
        /// Only stores the index, and applyExpensiveChanges is ignored; Unity applies the settings
        /// of the chosen level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { _level = index; }
    }

    public static class Screen
    {
        /// <summary>The stand-in device's screen density.</summary>
        public static float dpi { get { return 326f; } }
    }

    public static class SystemInfo
    {
        /// <summary>A hash of this machine's id (its name when it has none).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    return string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
                }
            }
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Engine.KeysUp.Contains(key); }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return Engine.TryGetResource(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>Every asset registered below the folder.</summary>
        public static Object[] LoadAll(string path) { return Engine.ResourcesUnder(path.TrimEnd('/') + "/"); }

        /// <summary>
        /// Does nothing and returns nothing here, whereas Unity frees assets that nothing
        /// references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool IsDone;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }
    }

    /// <summary>Posts the form (url-encoded) over HTTP at once; yield it in a coroutine to wait.</summary>
    public class WWW
    {
        internal readonly Task _request;

        public WWW(string url, WWWForm form)
        {
            _request = Task.Run(async () =>
            {
                try
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
                    using (var response = await client.PostAsync(url, new FormUrlEncodedContent(form.Fields)))
                    {
                        text = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            });
        }

        public string error { get; private set; }
        public string text { get; private set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: the current scene's objects are cleared first.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
    }
}
