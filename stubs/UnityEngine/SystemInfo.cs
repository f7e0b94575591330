// Stand-in for the Unity engine's SystemInfo (not Unity's code): the device id is a random id stored in
// a file in Application.persistentDataPath on first use, so it is stable per data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (File.Exists(path))
                {
                    string id = File.ReadAllText(path).Trim();
                    if (id.Length > 0) return id;
                }
                string newId = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, newId);
                return newId;
            }
        }
    }
}
