// Stand-in for UnityEngine.Random: a System.Random seeded anew at each start, as Unity's is; InitState fixes the seed.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        internal static void Reseed()
        {
            rng = new System.Random();
        }

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return rng.Next(min, max);
        }
    }
}
