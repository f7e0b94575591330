// Stand-in for the Unity engine's Random (not Unity's code): a seedable generator over System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // A float in [0, 1], both ends included.
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        // min included, max excluded; equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max) return rng.Next(min, max);
            if (min > max) return min - (int)(rng.NextInt64((long)min - max));
            return min;
        }
    }
}
