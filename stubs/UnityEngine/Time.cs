// Stand-in for the Unity engine's Time: simulated clocks that the Engine frame loop advances (game time
// scaled by timeScale; unscaled time by the frame's real length).
namespace UnityEngine
{
    public static class Time
    {
        private static double s_Time;
        private static double s_UnscaledTime;
        private static float s_DeltaTime;
        internal static bool inFixedStep;

        /// <summary>The frame's scaled length; inside FixedUpdate, fixedDeltaTime, as in Unity.</summary>
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }

        internal static double timeAsDouble { get { return s_Time; } }

        internal static void BeginFrame(float realSeconds)
        {
            frameCount++;
            s_DeltaTime = realSeconds * timeScale;
            s_UnscaledTime += realSeconds;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0.0;
            s_UnscaledTime = 0.0;
            s_DeltaTime = 0f;
            frameCount = 0;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
