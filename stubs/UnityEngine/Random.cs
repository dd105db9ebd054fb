// Stand-in for UnityEngine.Random (a seeded System.Random, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random(12345);

        internal static void Reseed()
        {
            rng = new System.Random(12345);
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
