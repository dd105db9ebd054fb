// Stand-in for UnityEngine.Screen and Resolution: a 1024x768 screen.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }

        /// <summary>
        /// This stub has a fixed single entry, unlike Unity, which lists the display's supported
        /// resolutions.
        /// </summary>
        public static Resolution[] resolutions => new Resolution[] { new Resolution { width = 1024, height = 768 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1024;
            height = 768;
            fullScreen = false;
        }
    }
}
