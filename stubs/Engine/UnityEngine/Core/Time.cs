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
        internal static float s_FixedDeltaTime = 0.02f;

        public static float deltaTime => s_InFixedUpdate ? s_FixedDeltaTime : FrameStep * s_TimeScale;
        public static float time => s_InFixedUpdate ? (float)s_FixedTime : (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        /// <summary>
        /// realtimeSinceStartup here moves only when a frame advances, by 1/60 s each time, and
        /// ignores the wall clock, unlike Unity, which reads real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static int frameCount => s_FrameCount;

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
            s_InFixedUpdate = false;
        }
    }
}
