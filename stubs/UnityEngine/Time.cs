// Stand-in for UnityEngine.Time (frame clock advanced by Engine.Step; deltaTime scaled by timeScale).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedUnscaledDeltaTime
        {
            get { return timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime; }
        }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            // No maximumDeltaTime cap is applied here, while Unity never lets deltaTime exceed
            // that value.
            deltaTime = unscaled * timeScale;
            unscaledTime += unscaled;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void ResetState()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
