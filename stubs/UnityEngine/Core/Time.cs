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

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_InFixed ? fixedUnscaledDeltaTime : s_UnscaledDeltaTime; } }
        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static double timeAsDouble { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        /// <summary>
        /// This reads the simulated unscaled time that advances a fixed step per frame, not the
        /// wall clock since startup as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float fixedDeltaTime { get; set; } = DefaultStep;
        public static float fixedUnscaledDeltaTime { get { return s_TimeScale > 0f ? fixedDeltaTime / s_TimeScale : fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; internal set; }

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
