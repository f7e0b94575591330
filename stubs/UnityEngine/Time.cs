// Stand-in for the Unity engine's Time (not Unity's code): simulated time, advanced by Host.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realNow;

        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            now += deltaTime;
            realNow += dt;
        }

        internal static void Reset()
        {
            now = realNow = 0;
            deltaTime = 0f;
            frameCount = 0;
        }
    }
}
