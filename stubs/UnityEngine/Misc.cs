// Stand-in for the Unity engine's services and small types: Time, Input, KeyCode, Screen,
// Application, Debug, the inspector attributes, AnimationCurve, SceneManager, UnityEvent and the
// pointer-click interface of the event system.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDeltaTime;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        /// <summary>The scaled frame time; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
        public static float unscaledDeltaTime { get; internal set; }
        internal static float time { get; set; }
        internal static float realtimeSinceStartup { get; set; }
        internal static int frameCount { get; set; }

        internal static void Reset()
        {
            frameDeltaTime = 0;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            unscaledDeltaTime = 0;
            time = 0;
            realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>True during the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Press(KeyCode key) => pressed.Add(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame() => down.Clear();

        internal static void Reset()
        {
            pressed.Clear();
            down.Clear();
        }
    }

    /// <summary>The screen in pixels; the host may set its size.</summary>
    public static class Screen
    {
        /// <summary>
        /// Settable here, with a fixed default; in Unity, width and height are read-only and report
        /// the real screen.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset()
        {
            width = 720;
            height = 1280;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    /// <summary>The running app; platform, reachability and data path may be set by the host.</summary>
    public static class Application
    {
        static readonly string defaultDataPath = Path.Combine(Path.GetTempPath(), "engine-persistent-data");

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Settable here so the host can choose them; in Unity, platform and internetReachability
        /// are read-only and come from the device.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; set; } = defaultDataPath;

        /// <summary>Quitting: OnApplicationQuit goes to every running script.</summary>
        public static void Quit()
        {
            // The game keeps running after Quit in this stub: only the flag is set and
            // OnApplicationQuit is sent at once, while a Unity player shuts down.
            Engine.QuitRequested = true;
            Engine.SendApplicationQuit();
        }

        public static void OpenURL(string url)
        {
            // Only recorded for the host and nothing is opened, unlike Unity, which passes the URL
            // to the system.
            Engine.LastOpenedUrl = url;
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            persistentDataPath = defaultDataPath;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        internal static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>A curve through two keys, straight between them (what Linear makes).</summary>
    public class AnimationCurve
    {
        readonly float timeStart, valueStart, timeEnd, valueEnd;

        AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            this.timeStart = timeStart;
            this.valueStart = valueStart;
            this.timeEnd = timeEnd;
            this.valueEnd = valueEnd;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        public float Evaluate(float time)
        {
            if (timeEnd == timeStart)
            {
                return valueEnd;
            }
            float t = Mathf.Clamp01((time - timeStart) / (timeEnd - timeStart));
            return valueStart + (valueEnd - valueStart) * t;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Starts loading the scene; it is done on the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.pendingLoad = op;
            Engine.pendingLoadIndex = sceneBuildIndex;
            return op;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A list of callbacks invoked together.</summary>
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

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

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>The tap's screen position in pixels.</summary>
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
