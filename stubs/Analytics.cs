// Stands in for Unity Analytics, a service that can't be had here: each custom event is logged with its values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics event " + customEventName + ": " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
    }
}
