// Stand-in for Unity Analytics' UnityEngine.Analytics.Analytics (not Unity's code): custom events are recorded in memory.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Every event sent, in order (name and its parameters); cleared when the host unloads the scene.
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        static Analytics()
        {
            Host.Unloading += () => { lock (Events) Events.Clear(); };
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            lock (Events)
                Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
        }
    }
}
