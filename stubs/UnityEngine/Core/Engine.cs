// Part of the plain Unity engine stand-in: Time, Input, Application, Screen and Debug, all fed by the Host.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static double s_Time;
        static double s_UnscaledTime;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        /// <summary>
        /// This reads the sum of the deltas passed to the host's step, not a wall clock as in
        /// Unity, so it stands still between steps.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float fixedTime
        {
            get { return (float)s_Time; }
        }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            s_Time += deltaTime;
            s_UnscaledTime += dt;
        }

        internal static void Clear()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Input
    {
        internal static bool s_NextDown;
        internal static Vector3 s_NextPosition;
        static bool s_Down;
        static bool s_WasDown;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 is tracked; any other button always reads as not pressed here, unlike
        /// Unity, which reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Down;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Down && !s_WasDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_Down && s_WasDown;
        }

        internal static void Latch()
        {
            s_WasDown = s_Down;
            s_Down = s_NextDown;
            mousePosition = s_NextPosition;
        }

        internal static void Clear()
        {
            s_NextDown = s_Down = s_WasDown = false;
            s_NextPosition = Vector3.zero;
            mousePosition = Vector3.zero;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown,
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Host.PersistentDataPath; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Host.SystemLanguage; }
        }
    }

    /// <summary>
    /// Width and height are fixed at 1080 by 1920 in this stub, unlike Unity, which reports the
    /// size of the actual screen or window.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    // Prints the game's own log lines while logging is enabled; the stand-in adds none of its own.
    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogWarning(object message)
        {
            Write(message);
        }

        public static void LogException(Exception exception)
        {
            Write(exception);
        }

        static void Write(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.WriteLine(message);
            }
        }
    }
}
