// Stand-in for UnityEngine static services (Unity engine): Application, Time, Screen, Input, Debug, SystemInfo, settings, Caching, ScreenCapture, Android bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string msg, string stack, LogType t) => logMessageReceived?.Invoke(msg, stack, t);
        internal static void Show(string line) => Player.Print(line);

        /// <summary>
        /// The platform is fixed at Android, and isEditor is always false; Unity reports the
        /// platform the build is actually running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "cache");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Both version and identifier are fixed strings, where Unity returns the project's own
        /// version and bundle identifier.
        /// </summary>
        public static string version => "1.0";
        public static string identifier => "app";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only Chinese cultures are mapped, and every other UI culture gives English; Unity
        /// reports the device language, such as French.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                return SystemLanguage.English;
            }
        }
        public static void Quit() { Engine.QuitRequested = true; }
        public static void Quit(int exitCode) => Quit();
        /// <summary>
        /// This only prints the link, where Unity opens it in the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Show("OpenURL " + url);
        public static void ExternalCall(string functionName, params object[] args) =>
            Show("ExternalCall " + functionName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
    }

    public static class Time
    {
        static float s_Time, s_Delta, s_LevelStart;
        static int s_Frames;
        static readonly System.Diagnostics.Stopwatch s_Real = System.Diagnostics.Stopwatch.StartNew();
        public static float time => s_Time;
        public static float unscaledTime => s_Time;
        public static float deltaTime => s_Delta;
        public static float unscaledDeltaTime => s_Delta;
        public static float smoothDeltaTime => s_Delta;
        public static float fixedTime => s_Time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad => s_Time - s_LevelStart;
        public static int frameCount => s_Frames;
        public static float realtimeSinceStartup => (float)s_Real.Elapsed.TotalSeconds;
        internal static void Advance(float dt) { s_Delta = dt; s_Time += dt; s_Frames++; }
        internal static void LevelLoaded() => s_LevelStart = s_Time;
        internal static void ResetTime() { s_Time = s_Delta = s_LevelStart = 0; s_Frames = 0; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi => 480f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_Mouse;
        static readonly bool[] s_Buttons = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_KeyDown = new HashSet<KeyCode>(), s_KeyUp = new HashSet<KeyCode>();

        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => s_Mouse;
        public static bool GetMouseButton(int button) => button < 3 && s_Buttons[button];
        public static bool GetMouseButtonDown(int button) => button < 3 && s_Down[button];
        public static bool GetMouseButtonUp(int button) => button < 3 && s_Up[button];
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeyDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_KeyUp.Contains(key);
        public static bool anyKey => s_Held.Count > 0 || s_KeyDown.Count > 0;
        public static bool anyKeyDown => s_KeyDown.Count > 0;
        /// <summary>
        /// Every axis name gives 0, where Unity reads the named axis from its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;   // no mouse or joystick on the phone
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        // ---- fed by the player (host); edges last for the next frame, then clear
        internal static void SetTouches(params Touch[] touches) => s_Touches = touches ?? new Touch[0];
        internal static void SetMouse(Vector3 position, bool down) { s_Mouse = position; SetMouseButton(0, down); }
        internal static void SetMouseButton(int button, bool down)
        {
            if (s_Buttons[button] == down) return;
            s_Buttons[button] = down;
            if (down) s_Down[button] = true; else s_Up[button] = true;
        }
        internal static void PressKey(KeyCode key) { s_KeyDown.Add(key); s_KeyUp.Add(key); }
        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) { if (s_Held.Add(key)) s_KeyDown.Add(key); }
            else if (s_Held.Remove(key)) s_KeyUp.Add(key);
        }
        internal static void EndFrame()
        {
            Array.Clear(s_Down, 0, 3); Array.Clear(s_Up, 0, 3);
            s_KeyDown.Clear(); s_KeyUp.Clear();
        }
        internal static void ResetInput() { EndFrame(); Array.Clear(s_Buttons, 0, 3); s_Held.Clear(); s_Touches = new Touch[0]; s_Mouse = Vector3.zero; }
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        static void Write(LogType t, string prefix, object message)
        {
            var s = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(prefix + s);
            // Listeners always get an empty stack trace, where Unity can pass the call stack of
            // the log call.
            Application.RaiseLog(s, "", t);
        }
        public static void Log(object message) => Write(LogType.Log, "[Log] ", message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, "[Warning] ", message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, "[Error] ", message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, "[Exception] ", exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "[Assert] ", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, "[Assert] ", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
        public static void Break() { }
    }

    public static class SystemInfo
    {
        // The phone the player plays: an Android phone that can find a floor.
        public static string deviceModel => "Google Pixel";
        public static string deviceName => "Google Pixel";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string deviceUniqueIdentifier
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "device-id");
                // The id is a random GUID kept in a file under persistentDataPath, so it changes
                // whenever that folder is wiped; Unity derives the id from the device.
                if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(f).Trim();
            }
        }
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        /// <summary>
        /// This is the memory available to the .NET garbage collector in megabytes, not the
        /// device's RAM as in Unity.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "Null Device";
        public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType => UnityEngine.Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor => "None";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int supportedRenderTargetCount => 1;
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public enum LightmapsMode { NonDirectional, CombinedDirectional }
    public static class RenderSettings
    {
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; }
        public static UnityEngine.Rendering.AmbientMode ambientMode { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; } = 128;
        public static float flareFadeSpeed { get; set; } = 3f;
        public static float flareStrength { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogStartDistance { get; set; }
        public static float haloStrength { get; set; } = 0.5f;
        public static int reflectionBounces { get; set; } = 1;
        public static float reflectionIntensity { get; set; } = 1f;
        public static Material skybox { get; set; }
    }
    public static class DynamicGI
    {
        public static float indirectScale { get; set; } = 1f;
        public static bool synchronousMode { get; set; }
        public static float updateThreshold { get; set; }
    }
    public static class LightmapSettings { public static LightmapsMode lightmapsMode { get; set; } }

    public static class Caching
    {
        public static bool ready => true;
        internal static string Folder => Path.Combine(Application.persistentDataPath, "UnityCache");
        public static bool ClearCache()
        {
            try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; }
            catch (IOException) { return false; }
        }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            int s = Math.Max(1, superSize);
            // The file is a blank PNG sized to the screen times superSize, where Unity saves the
            // rendered frame.
            File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width * s, Screen.height * s, false));
        }
    }

    public delegate void AndroidJavaRunnable();
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_Class;
        public AndroidJavaObject(string className, params object[] args) { m_Class = className; }
        // No Java VM here: a call prints what the phone's Java side is asked to do.
        public void Call(string methodName, params object[] args) => Application.Show("Android: " + m_Class + "." + methodName + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.m_Class : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
        /// <summary>
        /// The generic calls always return the type's default, where Unity returns the Java
        /// method's result.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { Call(methodName, args); return default; }
        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { Call(methodName, args); return default; }
        public FieldType Get<FieldType>(string fieldName) => default;
        public FieldType GetStatic<FieldType>(string fieldName) => typeof(FieldType) == typeof(AndroidJavaObject) ? (FieldType)(object)new AndroidJavaObject(m_Class + "." + fieldName) : default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
