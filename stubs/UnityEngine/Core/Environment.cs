// Stand-in for UnityEngine's Time, Input, Screen, Application, Debug and LayerMask (engine not available here): set by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, ft, ut;
        internal static bool inFixed;
        static float dt;

        public static float time { get { return (float)(inFixed ? ft : t); } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get { return (float)ut; } }
        /// <summary>
        /// This value is the sum of the unscaled frame deltas passed to the host, not wall-clock
        /// time since startup as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)ut; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float d)
        {
            frameCount++;
            unscaledDeltaTime = d;
            dt = d * timeScale;
            t += dt;
            ut += d;
        }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], pDown = new bool[3], pUp = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), kpDown = new HashSet<KeyCode>(), kpUp = new HashSet<KeyCode>(), kDown = new HashSet<KeyCode>(), kUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return kDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return kUp.Contains(key); }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool isHeld)
        {
            if (held[button] == isHeld) return;
            held[button] = isHeld;
            (isHeld ? pDown : pUp)[button] = true;
        }
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld ? !keys.Add(key) : !keys.Remove(key)) return;
            (isHeld ? kpDown : kpUp).Add(key);
        }

        internal static void Advance()
        {
            for (int i = 0; i < 3; i++) { down[i] = pDown[i]; up[i] = pUp[i]; pDown[i] = pUp[i] = false; }
            kDown.Clear(); kDown.UnionWith(kpDown); kpDown.Clear();
            kUp.Clear(); kUp.UnionWith(kpUp); kpUp.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The fullscreen argument is ignored and the size changes at once, while Unity also
        /// applies the fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static string dataPath;

        /// <summary>
        /// The platform is fixed to Android and isPlaying is always true, while Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get; set; } = "com.fold.puzzle";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from the UNITY_PERSISTENT_DATA_PATH environment variable, or a
                // PersistentData folder under the working directory, and is created on first read;
                // Unity uses a path chosen per platform.
                if (dataPath == null)
                {
                    var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData") : p;
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static void Quit() { EngineHost.Quit(); }
        /// <summary>
        /// The URL is only written to the console; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            foreach (LogCallback d in h.GetInvocationList())
                try { d(condition, stackTrace, type); } catch (Exception e) { Console.WriteLine("[Exception] " + e); }
        }
    }

    public static class Debug
    {
        static bool raising;
        public static ILogger unityLogger { get; } = new UnityLogger();

        public static void Log(object message) { Emit(LogType.Log, Str(message), ""); }
        public static void LogWarning(object message) { Emit(LogType.Warning, Str(message), ""); }
        public static void LogError(object message) { Emit(LogType.Error, Str(message), ""); }
        public static void LogException(Exception exception)
        {
            var st = exception.StackTrace ?? "";
            int cut = st.IndexOf("  at (wrapper managed-to-native) System.Reflection", StringComparison.Ordinal);
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, cut > 0 ? st.Substring(0, cut).TrimEnd() : st);
        }
        /// <summary>
        /// Nothing is drawn here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static string Str(object m) { return m == null ? "Null" : m.ToString(); }
        static void Emit(LogType type, string message, string stackTrace)
        {
            Console.WriteLine("[" + type + "] " + message + (type == LogType.Exception && stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            if (raising) return;
            raising = true;
            try { Application.Raise(message, stackTrace, type); } finally { raising = false; }
        }
    }

    public interface ILogger
    {
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
    }

    sealed class UnityLogger : ILogger
    {
        public void LogWarning(string tag, object message) { Debug.LogWarning(tag + ": " + message); }
        public void LogError(string tag, object message) { Debug.LogError(tag + ": " + message); }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table rather than from the project's layer settings as
        /// in Unity, so only the listed names resolve.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "HideUI" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] ?? "" : ""; }
    }
}
