// Stand-in for the Unity engine's PlayerPrefs (not Unity's code): typed key/values kept in a file under
// Application.persistentDataPath, written on every change and reloaded when the data folder changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, object> prefs;
        private static string loadedFrom;

        private static Dictionary<string, object> Prefs
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (prefs == null || loadedFrom != dir) Load(dir);
                return prefs;
            }
        }

        // One entry a line: type TAB key TAB value, with \ escapes for tab, newline and backslash.
        private static void Load(string dir)
        {
            prefs = new Dictionary<string, object>();
            loadedFrom = dir;
            string path = Path.Combine(dir, FileName);
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), val = Unescape(parts[2]);
                if (parts[0] == "i") prefs[key] = int.Parse(val, CultureInfo.InvariantCulture);
                else if (parts[0] == "f") prefs[key] = float.Parse(val, CultureInfo.InvariantCulture);
                else prefs[key] = val;
            }
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                if (kv.Value is float f) val = f.ToString("R", CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
            }
            File.WriteAllText(Path.Combine(loadedFrom, FileName), sb.ToString(), Encoding.UTF8);
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Every change rewrites the whole file at once in this stub, whereas Unity keeps changes
        /// in memory until Save is called or the application quits normally.
        /// </summary>
        private static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    }
}
