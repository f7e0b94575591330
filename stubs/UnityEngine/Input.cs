// Stand-in for the Unity engine's Input, Touch, TouchPhase, KeyCode and DeviceOrientation (not Unity's code):
// touches and keys come from the host (Host.Swipe, Host.PressKey, Host.SetOrientation), one state per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum DeviceOrientation { Portrait, LandscapeLeft }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly Queue<Touch> queued = new Queue<Touch>();
        private static List<KeyCode> pressed = new List<KeyCode>();
        private static List<KeyCode> down = new List<KeyCode>();
        private static Touch[] current = new Touch[0];

        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;

        // One touch per frame: began, moved by delta (for as many frames as the finger keeps moving), ended.
        internal static void QueueSwipe(Vector2 delta, int moves)
        {
            queued.Enqueue(new Touch { phase = TouchPhase.Began });
            for (int i = 0; i < moves; i++) queued.Enqueue(new Touch { phase = TouchPhase.Moved, deltaPosition = delta });
            queued.Enqueue(new Touch { phase = TouchPhase.Ended });
        }

        internal static void QueueKey(KeyCode key) => pressed.Add(key);

        internal static void Advance()
        {
            current = queued.Count > 0 ? new[] { queued.Dequeue() } : new Touch[0];
            down = pressed;
            pressed = new List<KeyCode>();
        }

        internal static void Reset()
        {
            queued.Clear();
            pressed.Clear();
            down.Clear();
            current = new Touch[0];
            deviceOrientation = DeviceOrientation.Portrait;
        }
    }
}
