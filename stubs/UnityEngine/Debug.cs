// Stand-in for the Unity engine's Debug (not Unity's code): log lines are kept in Debug.Lines, not printed
// unless Debug.Echo is set (then they go to stderr).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static List<string> Lines = new List<string>();
        public static bool Echo;

        static Debug()
        {
            Host.Unloading += () => Lines.Clear();
        }

        private static void Add(string line)
        {
            Lines.Add(line);
            if (Echo) Console.Error.WriteLine(line);
        }

        public static void Log(object message) { Add(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Add("Error: " + message); }
    }
}
