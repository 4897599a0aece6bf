/*
 * Stand-in for UnityEngine.Random: Range with Unity's bounds (the int form excludes max, the float
 * form includes it), on one seeded generator that InitState restarts.
 */
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random s_Generator = new System.Random();

        public static void InitState(int seed) { s_Generator = new System.Random(seed); }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { return s_Generator.Next(0, 0x1000001) / (float)0x1000000; } }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_Generator.Next(minInclusive, maxExclusive);
            return s_Generator.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
