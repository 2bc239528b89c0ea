// Stand-in for Unity's Time (UnityEngine), written for this project: every frame is 0.02 s of unscaled time.
namespace UnityEngine
{
    public static class Time
    {
        internal const double Frame = 0.02, Eps = 1e-5;
        internal static double timeD, fixedTimeD, fixedD = Frame, lastDelta = Frame;
        internal static bool inFixed;

        internal static double Now => inFixed ? fixedTimeD : timeD;
        internal static double UnscaledNow => frameCount * Frame;

        // Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
        public static float time => (float)Now;
        public static float deltaTime => (float)(inFixed ? fixedD : lastDelta);
        public static float unscaledTime => (float)UnscaledNow;
        public static float unscaledDeltaTime => (float)Frame;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get => (float)fixedD; set => fixedD = value; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeD = fixedTimeD = 0;
            fixedD = lastDelta = Frame;
            inFixed = false;
            timeScale = 1;
            frameCount = 0;
        }
    }
}
