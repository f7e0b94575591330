// Stand-in for Unity's EventSystems.EventSystem (not Unity's code): current is the EventSystem set by its Awake,
// or one created on demand; nothing gets selected unless SetSelectedGameObject is called.
using System;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        static EventSystem()
        {
            Host.Unloading += () => s_Current = null;
        }

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        protected virtual void Awake()
        {
            if (s_Current == null)
                s_Current = this;
        }
    }
}
