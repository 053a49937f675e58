// Stand-in for UnityEngine (core): Time, advanced by the host's frames with a fixed step of 1/60 s.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        static float s_TimeScale = 1f;
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;

        public static float deltaTime => s_InFixedUpdate ? fixedDeltaTime : FrameStep * s_TimeScale;
        public static float unscaledDeltaTime => FrameStep;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float time => s_InFixedUpdate ? (float)s_FixedTime : (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float fixedTime => (float)s_FixedTime;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static double realtimeSinceStartupAsDouble => s_UnscaledTime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        internal static double s_LevelLoadTime;
        public static int frameCount => s_FrameCount;
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep => s_InFixedUpdate;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Advance()
        {
            s_FrameCount++;
            s_Time += FrameStep * s_TimeScale;
            s_UnscaledTime += FrameStep;
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            s_FrameCount = 0;
            s_LevelLoadTime = 0;
            fixedDeltaTime = 0.02f;
            s_InFixedUpdate = false;
        }
    }
}
