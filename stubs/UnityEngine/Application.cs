// Stand-in for the Unity engine's Application (not Unity's code): platform and data folder are settable;
// Quit and OpenURL are reported to the host. Platform and data folder survive Host.Unload (as on a device).
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer, IPhonePlayer, Android
    }

    public static class Application
    {
        private static string dataPath;

        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool quitRequested;
        public static int targetFrameRate = -1;
        public static string bundleIdentifier = "com.example.roguelike";

        static Application()
        {
            Host.Unloading += () => { quitRequested = false; targetFrameRate = -1; };
        }

        // Default: a folder under the temp dir; the folder is created when read.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "UnityStubData");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static void Quit()
        {
            quitRequested = true;
            Host.Report("quit");
        }

        public static void OpenURL(string url) { Host.Report("url: " + url); }
    }
}
