// Stands in for Unity's engine API: UnityEngine.Random, deterministic (System.Random behind it,
// seeded by InitState; a fresh start uses seed 0 so every run repeats).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        // [0, 1], both ends included as in Unity.
        public static float value => (float)(s_Random.Next(0, 16777217) / 16777216.0);

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Max excluded; returns min when they are equal.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_Random.Next(minInclusive, maxExclusive);
            return s_Random.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
