// Stand-in for the ad networks (IronSource, AdMob): nothing is shown, but an interstitial is reported as shown;
// each request is logged and kept.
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
            Ask("ShowInterstitial " + network, "shown (blank)");
            return true;
        }

        public static void ShowBanner(string network)
        {
            Ask("ShowBanner " + network, "nothing shown");
        }

        public static void HideBanner(string network)
        {
            Ask("HideBanner " + network, "nothing shown");
        }

        public static void Reset()
        {
            requests.Clear();
        }

        private static void Ask(string request, string answer)
        {
            requests.Add(request);
            Debug.Log("AdNetwork." + request + ": " + answer);
        }
    }
}
