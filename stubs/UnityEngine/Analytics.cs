// Stand-in for UnityEngine.Analytics.Analytics and AnalyticsResult: events are logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>
        /// Only logs and always returns Ok, where Unity sends the event and can report a failure.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string parameters = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + parameters + "}");
            return AnalyticsResult.Ok;
        }
    }
}
