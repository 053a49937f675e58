// Stand-in for Unity Analytics: events are logged through Debug.Log instead of being sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only Ok here; Unity's AnalyticsResult also has failures such as NotInitialized.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("Analytics event: " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics event: " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult FlushEvents()
        {
            return AnalyticsResult.Ok;
        }
    }
}
