// Part of the plain Unity engine stand-in: Random, a seedable xorshift128 generator with Unity's ranges.
namespace UnityEngine
{
    public static class Random
    {
        // Unity seeds from the clock at start-up; the stand-in starts from a fixed seed so runs repeat.
        const int DefaultSeed = 0x1234;

        static uint _s0, _s1, _s2, _s3;

        static Random()
        {
            InitState(DefaultSeed);
        }

        // For the host's Reset: back to the start-up state.
        internal static void ResetState() => InitState(DefaultSeed);

        public static void InitState(int seed)
        {
            _s0 = (uint)seed;
            _s1 = _s0 * 1812433253u + 1u;
            _s2 = _s1 * 1812433253u + 1u;
            _s3 = _s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            var t = _s0 ^ (_s0 << 11);
            _s0 = _s1;
            _s1 = _s2;
            _s2 = _s3;
            _s3 = _s3 ^ (_s3 >> 19) ^ t ^ (t >> 8);
            return _s3;
        }

        // 0 to 1, both ends included.
        public static float value => (Next() & 0x007FFFFFu) * (1f / 8388607f);

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // The upper bound is excluded; when max < min the range runs (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - Next() % (uint)((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
