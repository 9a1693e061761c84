// Stand-in for UnityEngine.Random (Unity engine): only the members the game calls.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // In [0, 1], both ends included.
        public static float value
        {
            get { lock (rng) return (float)((double)(uint)rng.NextInt64(0, 1L << 32) / uint.MaxValue); }
        }

        // Inclusive of both ends.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min inclusive, max exclusive; reversed bounds give (max, min]; equal bounds give min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            long offset;
            lock (rng) offset = rng.NextInt64(0, span < 0 ? -span : span);
            return (int)(span > 0 ? min + offset : min - offset);
        }
    }
}
