// Stand-in for the Unity engine's GameObject (not Unity's code): components, active state with the
// lifecycle messages it triggers, tags and the scene-wide FindGameObjectWithTag (live, active scene objects only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool asset;
        private Transform m_Transform;

        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when a tag is set
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform { m_GameObject = this };
            components.Add(m_Transform);
            Host.objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.m_Parent is null || m_Transform.m_Parent.gameObject.activeInHierarchy);
        internal bool IsAsset => m_Transform.root.gameObject.asset;
        // Takes part in the lifecycle: active, in the scene (not a prefab asset) and not destroyed.
        internal bool Live => !destroyed && activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Host.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            Component c = Attach(type);
            if (c is MonoBehaviour mb) Host.Refresh(mb);
            return c;
        }

        // Adds a component without lifecycle messages.
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Host.behaviours.Add(mb);
            return c;
        }

        // A RectTransform takes the place of the plain Transform (same parent, children and sibling index).
        internal Transform ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(m_Transform)) return m_Transform;
            Transform old = m_Transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.CopyFrom(old);
            t.m_Parent = old.m_Parent;
            if (t.m_Parent is not null) t.m_Parent.children[t.m_Parent.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (Transform child in t.children) child.m_Parent = t;
            old.children.Clear();
            old.destroyed = true;
            components[components.IndexOf(old)] = t;
            m_Transform = t;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in go.m_Transform.children) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// Here an undefined tag finds nothing and gives null, whereas Unity throws for it; only
        /// live, active scene objects are searched, in the order they were created.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.LiveObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
    }
}
