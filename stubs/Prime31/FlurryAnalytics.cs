// Stand-in for Prime31.FlurryAnalytics (Flurry plugin): sessions and events are logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// Only logs: no session is opened and no event reaches Flurry.
    /// </summary>
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey, bool isSecure)
        {
            Debug.Log("FlurryAnalytics.startSession");
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            string text = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("FlurryAnalytics.logEvent " + eventName + " {" + text + "}");
        }
    }
}
