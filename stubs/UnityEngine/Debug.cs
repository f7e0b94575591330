// Stand-in for the Unity engine's Debug (not Unity's code): log lines are kept in Debug.Lines, not printed.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static List<string> Lines = new List<string>();

        static Debug()
        {
            Host.Unloading += () => Lines.Clear();
        }

        private static void Add(string line)
        {
            Lines.Add(line);
        }

        public static void Log(object message) { Add(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Add("Error: " + message); }
    }
}
