// Stand-in for the ad networks (IronSource, AdMob): nothing is shown; each request is logged and kept.
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
    public static class AdNetwork
    {
        private static readonly List<string> requests = new List<string>();

        public static IReadOnlyList<string> Requests
        {
            get { return requests; }
        }

        public static bool ShowInterstitial(string network)
        {
            Ask("ShowInterstitial " + network);
            return false;
        }

        public static void ShowBanner(string network)
        {
            Ask("ShowBanner " + network);
        }

        public static void HideBanner(string network)
        {
            Ask("HideBanner " + network);
        }

        public static void Reset()
        {
            requests.Clear();
        }

        private static void Ask(string request)
        {
            requests.Add(request);
            Debug.Log("AdNetwork." + request + ": nothing shown");
        }
    }
}
