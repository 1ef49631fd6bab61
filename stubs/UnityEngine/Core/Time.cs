// Stand-in for the Unity engine: Time, advanced by Engine.Step (scaled and unscaled time, fixed step, frame count).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Time, this stub has no fixedTime or timeSinceLevelLoad property;
    /// fixedTimeValue and levelLoadTime are readable only inside this assembly.
    /// </summary>
    public static class Time
    {
        internal static float timeValue;
        internal static float deltaTimeValue;
        internal static float fixedTimeValue;
        internal static float unscaledTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static float realtimeValue;
        internal static float levelLoadTime;
        internal static int frameCountValue;
        internal static bool inFixedStep;
        private static float timeScaleValue = 1f;

        internal static void Reset()
        {
            timeValue = 0f;
            deltaTimeValue = 0f;
            fixedTimeValue = 0f;
            unscaledTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            realtimeValue = 0f;
            levelLoadTime = 0f;
            frameCountValue = 0;
            inFixedStep = false;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            captureFramerate = 0;
        }

        public static float time => inFixedStep ? fixedTimeValue : timeValue;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTimeValue;

        public static float unscaledTime => unscaledTimeValue;

        public static float unscaledDeltaTime => unscaledDeltaTimeValue;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float realtimeSinceStartup => realtimeValue;

        public static int frameCount => frameCountValue;

        public static int captureFramerate { get; set; }

        public static float timeScale
        {
            get => timeScaleValue;
            set => timeScaleValue = value < 0f ? 0f : value;
        }
    }
}
