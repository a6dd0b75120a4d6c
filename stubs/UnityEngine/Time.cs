// Stands in for UnityEngine.Time: a simulated clock advanced by the Host's frame loop
// (fixed 1/60 s per frame, scaled by timeScale; fixed steps at fixedDeltaTime).
namespace UnityEngine
{
    /// <summary>
    /// Keeps the clock in internal static fields that Reset zeroes; inside a fixed step, time and
    /// deltaTime report the fixed-step values instead.
    /// </summary>
    public static class Time
    {
        internal static double s_Time;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        internal static int s_FrameCount;
        private static float s_FixedDeltaTime = 0.02f;
        private static float s_TimeScale = 1f;

        internal static void Reset()
        {
            s_Time = 0;
            s_FixedTime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_InFixedStep = false;
            s_FrameCount = 0;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
        }

        public static float time => s_InFixedStep ? (float)s_FixedTime : (float)s_Time;

        public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;

        public static float unscaledDeltaTime => s_UnscaledDeltaTime;

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}
