// Stand-in for the Unity engine's Time (not Unity's code): simulated time, advanced by Host.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realNow;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            now += deltaTime;
            realNow += dt;
        }

        internal static void Reset()
        {
            now = realNow = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
