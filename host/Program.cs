// The host's console: starts the game, then reads commands from standard input, one a line, and prints what they show.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // Both flags are matched anywhere among the arguments, and --platform takes the argument
        // right after it.
        bool offline = Array.IndexOf(args, "--offline") >= 0;
        int platform = Array.IndexOf(args, "--platform");
        // The platforms the game's SceneLoad has a prefab for.
        string[] platforms = Enum.GetNames<NorvitiaPlatform.PlatformType>()
            .Where(n => typeof(SceneLoad).GetField("PrefabPlatform" + n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null).ToArray();
        // Without --platform the default skips the check. Otherwise the next argument must match,
        // ignoring case, a platform that has a prefab field; for example "--platform googleplay"
        // gives "GooglePlay". A missing or unmatched argument gives null and exit code 1.
        string name = platform < 0 ? "GooglePlay"
            : platform + 1 < args.Length ? Array.Find(platforms, p => p.Equals(args[platform + 1], StringComparison.OrdinalIgnoreCase)) : null;
        if (name == null)
        {
            Console.Error.WriteLine("unknown platform; the game's platforms are " + string.Join(", ", platforms));
            return 1;
        }
        GameHost.Start(offline, Enum.Parse<NorvitiaPlatform.PlatformType>(name));
        // This comes after Start so it overrides the reachability Start set, and it wins over
        // --offline.
        if (Array.IndexOf(args, "--mobile-data") >= 0)
        {
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        }
        string line;
        // Input ends at end of stream or once the game asks to quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // "quit" stops here without running Run's extra frames; the Quit below then sends the
            // quit message once.
            if (line.Trim() == "quit")
            {
                break;
            }
            string output = GameHost.Run(line);
            // Commands such as key or pause return empty text and print nothing.
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        GameHost.Quit();
        return 0;
    }
}
