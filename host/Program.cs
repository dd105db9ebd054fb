// The host's console: starts the game, then reads commands from standard input, one a line, and prints what they show.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        bool offline = Array.IndexOf(args, "--offline") >= 0;
        int platform = Array.IndexOf(args, "--platform");
        GameHost.Start(offline, platform >= 0 ? Enum.Parse<NorvitiaPlatform.PlatformType>(args[platform + 1], true) : NorvitiaPlatform.PlatformType.GooglePlay);
        if (Array.IndexOf(args, "--mobile-data") >= 0)
        {
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        }
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            string output = GameHost.Run(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        GameHost.Quit();
        return 0;
    }
}
