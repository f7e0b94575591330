// Stand-in for Unity Analytics' UnityEngine.Analytics.Analytics (not Unity's code): custom events are accepted and not kept.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
        }
    }
}
