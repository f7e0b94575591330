// Stand-in for the Unity engine's UnityEngine.Events (UnityEvent, UnityAction) (not Unity's code): persistent
// listeners (wired by the scene, like inspector-wired ones) survive RemoveAllListeners and run before runtime ones.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // A persistent call keeps its target object and method name, so a clone can point it at the cloned target.
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string methodName;
            public UnityAction call;   // used when the target is not an engine object (e.g. a lambda's closure)
        }

        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public abstract void RemoveAllListeners();

        // For Instantiate: a copy whose persistent targets are mapped to the clone's objects; runtime listeners are not copied.
        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall pc in persistentCalls)
                copy.persistentCalls.Add(new PersistentCall { target = pc.target == null ? pc.target : remap(pc.target), methodName = pc.methodName, call = pc.call });
            return copy;
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall pc in persistentCalls.ToArray())
            {
                if (pc.call != null)
                {
                    pc.call();
                    continue;
                }
                if (pc.target == null)
                    continue;
                MethodInfo m = null;
                for (Type t = pc.target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(pc.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                m.Invoke(pc.target, null);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public override void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // Stand-in only: what wiring a listener in the Unity editor does.
        public void AddPersistentListener(UnityAction call)
        {
            if (call.Target is Object target && !call.Method.IsStatic && call.Method.GetParameters().Length == 0 && call.GetInvocationList().Length == 1)
                persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
            else
                persistentCalls.Add(new PersistentCall { call = call });
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in listeners.ToArray())
                a();
        }
    }
}
