// Stand-in for UnityEngine.SystemInfo: plain values for a desktop running the Android build.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS (stand-in)"; }
        }

        public static int maxTextureSize
        {
            get { return 4096; }
        }

        /// <summary>
        /// This stub always returns the same number; Unity reports the device's memory in
        /// megabytes.
        /// </summary>
        public static int systemMemorySize
        {
            get { return 4096; }
        }
    }
}
