// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions (not Unity's code):
// coroutines and Invoke run in simulated time, driven by Host.Step; methods are found by name on the
// runtime type and its base types, private ones included.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object[] args = { value };
            var m = Host.FindMethod(GetType(), methodName, 1);
            if (m == null) {
                m = Host.FindMethod(GetType(), methodName, 0);
                args = null;
            }
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, m, args), methodName);
        }

        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.methodName == methodName);

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time, 0f);

        public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Polled once a frame through MoveNext; the coroutine resumes when keepWaiting turns false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame;
        internal double waitTime;
        internal Coroutine waitFor;
    }
}
