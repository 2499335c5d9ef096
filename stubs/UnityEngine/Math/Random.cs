// Stand-in for UnityEngine (Unity engine): random numbers (Random), seeded so runs repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 12345;
        static System.Random s_Rng = new System.Random(DefaultSeed);

        // In [0, 1], both ends included.
        public static float value => (float)(s_Rng.Next(0, 0x1000001) / (double)0x1000000);

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // max excluded; equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return minInclusive + (int)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive));
            if (maxExclusive < minInclusive) return minInclusive - (int)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
