// Stand-in for UnityEngine (Unity engine): Time, advanced by the frame loop (EngineHost)
// by a fixed step per frame, never by the wall clock.
namespace UnityEngine
{
    public class Time
    {
        internal const float DefaultStep = 1f / 60f;
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        // Game time advanced per frame (Unity's captureDeltaTime); the host may change it.
        public static float captureDeltaTime { get; set; } = DefaultStep;
        public static int captureFramerate
        {
            get { return captureDeltaTime > 0f ? (int)System.Math.Round(1f / captureDeltaTime) : 0; }
            set { captureDeltaTime = value > 0 ? 1f / value : DefaultStep; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_InFixed ? fixedUnscaledDeltaTime : s_UnscaledDeltaTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static double timeAsDouble { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static double unscaledTimeAsDouble { get { return s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static double realtimeSinceStartupAsDouble { get { return s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = DefaultStep;
        public static float fixedUnscaledDeltaTime { get { return s_TimeScale > 0f ? fixedDeltaTime / s_TimeScale : fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static bool inFixedTimeStep { get { return s_InFixed; } }
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount { get { return frameCount; } }

        internal static void ResetAll()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixed = false;
            s_TimeScale = 1f;
            captureDeltaTime = DefaultStep;
            fixedDeltaTime = DefaultStep;
            maximumDeltaTime = 1f / 3f;
            frameCount = 0;
        }
    }
}
