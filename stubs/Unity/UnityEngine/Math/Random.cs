// Stand-in for UnityEngine.Random (Unity engine): the shared random source, seeded by InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random source = new System.Random();

        /// <summary>
        /// The numbers come from System.Random, so a given seed yields another sequence here than
        /// in Unity, which uses its own xorshift generator.
        /// </summary>
        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        // 0 to 1, both ends included.
        public static float value { get { return source.Next(0x1000001) / (float)0x1000000; } }

        // The upper bound is excluded; with min > max the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return minInclusive + (int)(source.NextInt64((long)maxExclusive - minInclusive));
            }
            return minInclusive > maxExclusive ? minInclusive - (int)(source.NextInt64((long)minInclusive - maxExclusive)) : minInclusive;
        }

        // Both bounds are included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 v;
                do
                {
                    v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = insideUnitSphere;
                }
                while (v.sqrMagnitude < 1e-4f);
                return v.normalized;
            }
        }
    }
}
