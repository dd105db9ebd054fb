// Stand-in for UnityEngine.Caching: there is no download cache to clean.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool CleanCache()
        {
            return true;
        }
    }
}
