// Stand-in for the Unity engine (UnityEngine): Random, the engine's shared random number generator.
namespace UnityEngine
{
    public static class Random
    {
        // Seeded the same way each run, as game time is, so that a run repeats exactly.
        private static readonly System.Random s_Random = new System.Random(1);
        private const int Steps = 1 << 24;

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { lock (s_Random) { return s_Random.Next(Steps + 1) / (float)Steps; } } }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min, max): max is excluded; min when the two are equal.</summary>
        public static int Range(int min, int max)
        {
            lock (s_Random)
            {
                if (min < max) return (int)(min + s_Random.NextInt64((long)max - min));
                if (min > max) return (int)(min - s_Random.NextInt64((long)min - max));
                return min;
            }
        }
    }
}
