// Stand-in for UnityEngine.Application: paths, platform, language, reachability, OpenURL and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Settable here, unlike Unity's read-only property, and it starts as reachable by local
        /// network.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MAHJONG_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.CurrentDirectory, "persistent");
                }
                path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static RuntimePlatform platform
        {
            // Always Android, whichever system runs the code.
            get { return RuntimePlatform.Android; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English.
            get { return SystemLanguage.English; }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }
}
