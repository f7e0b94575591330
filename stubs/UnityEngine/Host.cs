// Stand-in only (no Unity counterpart): the scene runtime (lifecycle messages, frames, coroutines, Invoke,
// deferred Destroy) and the driver the console host and the tests use to load a scene and play it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Frames default to a fixed length of 1/30 s, while Unity measures each frame's time.
        /// </summary>
        private const float FrameTime = 1f / 30f;

        private class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<string> reports = new List<string>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool loading, unloading;

        // Raised by Unload; stand-ins with static state subscribe (in their static constructor) and clear it.
        public static event Action Unloading;

        // --- driver ---

        public static void LoadScene(Action build)
        {
            loading = true;
            try { build(); } finally { loading = false; }
            foreach (MonoBehaviour mb in behaviours.ToArray()) Refresh(mb);
        }

        // A root object that is an asset: no lifecycle, not found by Find*; anything parented under it is asset too.
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.asset = true;
            return go;
        }

        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => !o.destroyed && !o.IsAsset).ToList();

        /// <summary>
        /// In one frame, time and input advance, then pending Starts run, then Update, due Invoke
        /// calls, coroutines, LateUpdate and queued destroys. The Start pass repeats, so a
        /// behaviour enabled by another's Start also starts this frame. There is no FixedUpdate or
        /// physics step as in Unity's player loop.
        /// </summary>
        public static void Step(float dt = FrameTime)
        {
            Time.Advance(dt);
            Input.Advance();
            for (bool again = true; again; ) {
                again = false;
                foreach (MonoBehaviour mb in behaviours.ToArray()) {
                    if (mb.started || !mb.onEnabled || mb.destroyed) continue;
                    mb.started = again = true;
                    if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
                }
            }
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
                if (behaviours[i].started && behaviours[i].onEnabled) Send(behaviours[i], "Update");
            RunInvokes();
            RunCoroutines();
            n = behaviours.Count;
            for (int i = 0; i < n; i++)
                if (behaviours[i].started && behaviours[i].onEnabled) Send(behaviours[i], "LateUpdate");
            RunDestroys();
        }

        public static void Run(float seconds)
        {
            double end = Time.realNow + seconds - 1e-6;
            while (Time.realNow < end) Step();
        }

        // Steps frames until cond holds (checked before each frame) or maxSeconds passed; returns cond's last value.
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = Time.realNow + maxSeconds - 1e-6;
            while (!cond()) {
                if (Time.realNow >= end) return false;
                Step();
            }
            return true;
        }

        public static void Swipe(Vector2 delta, int moves = 1) => Input.QueueSwipe(delta, moves);
        public static void PressKey(KeyCode key) => Input.QueueKey(key);
        public static void SetOrientation(DeviceOrientation o) => Input.deviceOrientation = o;

        public static bool TapButton(string name)
        {
            // The button is found by object name, taking the first live one created, and its
            // onClick is invoked directly, without the EventSystem raycast and pointer events
            // Unity uses.
            foreach (GameObject go in LiveObjects()) {
                if (go.name != name || !go.activeInHierarchy) continue;
                Button b = go.GetComponent<Button>();
                if (b == null || !b.interactable || !b.enabled) continue;
                b.onClick.Invoke();
                return true;
            }
            return false;
        }

        // OnMouseUpAsButton on the object whose enabled BoxCollider2D sits at (x, y); the nearest to the camera
        // (smallest z, then the newest) among those with a handler.
        public static bool TapTile(int x, int y)
        {
            // A hit is matched by rounding each object's position to whole tiles, so the
            // collider's size and offset are not used, unlike Unity, which raycasts from the
            // camera against colliders.
            var hits = new List<GameObject>();
            foreach (GameObject go in LiveObjects()) {
                if (!go.activeInHierarchy) continue;
                BoxCollider2D col = go.GetComponent<BoxCollider2D>();
                Vector3 p = go.transform.position;
                if (col != null && col.enabled && (int)Math.Round(p.x) == x && (int)Math.Round(p.y) == y) hits.Add(go);
            }
            hits.Reverse();
            foreach (GameObject go in hits.OrderBy(g => g.transform.position.z)) {
                var handlers = go.components.OfType<MonoBehaviour>()
                    .Where(mb => mb.enabled && FindMethod(mb.GetType(), "OnMouseUpAsButton", 0) != null).ToList();
                if (handlers.Count == 0) continue;
                foreach (MonoBehaviour mb in handlers) Send(mb, "OnMouseUpAsButton");
                return true;
            }
            return false;
        }

        public static void Pause() => Broadcast("OnApplicationPause", true);
        public static void Resume() => Broadcast("OnApplicationPause", false);
        public static void Quit() => Broadcast("OnApplicationQuit", null);

        private static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && mb.gameObject.Live) Send(mb, message, arg);
        }

        // Destroys every object (OnDisable/OnDestroy as on leaving a scene), clears the runtime, Time and Input,
        // then raises Unloading so other stand-ins clear their static state; reports are cleared last.
        public static void Unload()
        {
            unloading = true;
            try {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.m_Parent is null) DestroyNow(go);
            } finally {
                unloading = loading = false;
                objects.Clear();
                behaviours.Clear();
                coroutines.Clear();
                invokes.Clear();
                destroys.Clear();
                Time.Reset();
                Input.Reset();
                Unloading?.Invoke();
                reports.Clear();
            }
        }

        public static void Report(string line) => reports.Add(line);

        public static List<string> TakeReports()
        {
            var taken = new List<string>(reports);
            reports.Clear();
            return taken;
        }

        // --- lifecycle ---

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed && !o.IsAsset).ToList();

        internal static IEnumerable<T> FindLive<T>() where T : Object
        {
            foreach (GameObject go in LiveObjects()) {
                if (!go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.components.ToArray())
                    if (c is T t && !c.destroyed) yield return t;
            }
        }

        // Brings a behaviour's messages in line with its state: Awake on first becoming live, OnEnable/OnDisable
        // as it becomes active and enabled or stops being so; deactivation stops its coroutines.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || unloading) return;
            bool live = mb.gameObject.Live;
            if (!live) StopCoroutines(mb, c => true);
            if (loading) return;
            if (live && !mb.awoken) {
                mb.awoken = true;
                Send(mb, "Awake");
                live = mb.gameObject.Live;
            }
            bool want = live && mb.awoken && mb.enabled && !mb.destroyed;
            if (want == mb.onEnabled) return;
            mb.onEnabled = want;
            Send(mb, want ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject go)
        {
            var all = new List<MonoBehaviour>();
            Collect(go, all);
            foreach (MonoBehaviour mb in all) Refresh(mb);
        }

        private static void Collect(GameObject go, List<MonoBehaviour> all)
        {
            all.AddRange(go.components.OfType<MonoBehaviour>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        // The method of that name and parameter count on the type or its base types (private too); cached.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
            return methods[key] = found;
        }

        // Exceptions thrown by scripts are not wrapped, so they surface where the frame runs.
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args) =>
            m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);

        private static object Send(MonoBehaviour mb, string message) => Send(mb, message, null);

        private static object Send(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, arg == null ? 0 : 1);
            return m == null ? null : Call(mb, m, arg == null ? null : new[] { arg });
        }

        // --- coroutines ---

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.Live) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner) && !c.done && match(c)) c.done = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator (a nested routine, or a
        // CustomYieldInstruction polled through MoveNext) runs on top of it.
        private static void Advance(Coroutine c)
        {
            while (!c.done) {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext()) { c.stack.Pop(); continue; }
                if (c.done) return;
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                // Any yielded value other than an IEnumerator resumes no sooner than the next
                // frame's coroutine pass. WaitForSeconds adds a time limit and a yielded Coroutine
                // waits until it is done. Nothing resumes later in the same frame, as Unity's
                // WaitForEndOfFrame does.
                c.waitFrame = Time.frameCount + 1;
                c.waitTime = 0;
                c.waitFor = y as Coroutine;
                if (y is WaitForSeconds w) c.waitTime = Time.now + w.seconds;
                return;
            }
        }

        private static void RunCoroutines()
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++) {
                Coroutine c = coroutines[i];
                if (c.done || Time.frameCount < c.waitFrame || Time.now + 1e-5 < c.waitTime
                    || (c.waitFor != null && !c.waitFor.done)) continue;
                c.waitFor = null;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // --- Invoke ---

        internal static void Invoke(MonoBehaviour owner, string name, float delay, float repeat)
        {
            MethodInfo m = FindMethod(owner.GetType(), name, 0);
            if (m == null) {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, name = name, method = m, due = Time.now + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (Invocation inv in invokes)
                if (ReferenceEquals(inv.owner, owner) && (name == null || inv.name == name)) inv.cancelled = true;
        }

        // Invokes keep running while the object is inactive; they end with Destroy.
        private static void RunInvokes()
        {
            var ready = invokes.Where(inv => !inv.cancelled && inv.due <= Time.now + 1e-5).OrderBy(inv => inv.due).ToList();
            foreach (Invocation inv in ready) {
                if (inv.cancelled) continue;
                if (inv.repeat > 0f) inv.due += inv.repeat; else inv.cancelled = true;
                Call(inv.owner, inv.method, null);
            }
            invokes.RemoveAll(inv => inv.cancelled);
        }

        // --- Destroy ---

        internal static void QueueDestroy(Object obj, float delay) =>
            destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));

        private static void RunDestroys()
        {
            bool any = false;
            while (true) {
                var due = destroys.Where(d => d.Value <= Time.now + 1e-5).ToList();
                if (due.Count == 0) break;
                destroys = destroys.Where(d => d.Value > Time.now + 1e-5).ToList();
                foreach (var d in due) DestroyNow(d.Key);
                any = true;
            }
            if (!any) return;
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void DestroyNow(Object obj)
        {
            // Destroying a Transform is ignored here without a message; Unity also refuses it but
            // logs an error.
            if (obj.destroyed || obj is Transform) return;
            var dying = new List<Component>();
            var tree = new List<MonoBehaviour>();
            GameObject go = obj as GameObject;
            if (go is not null) {
                Collect(go, tree);
                var all = new List<GameObject> { go };
                for (int i = 0; i < all.Count; i++) all.AddRange(all[i].transform.children.Select(t => t.gameObject));
                foreach (GameObject g in all) dying.AddRange(g.components);
            } else if (obj is Component comp) {
                dying.Add(comp);
                if (comp is MonoBehaviour mb) tree.Add(mb);
            }
            foreach (MonoBehaviour mb in tree)
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            foreach (MonoBehaviour mb in tree)
                if (mb.awoken) Send(mb, "OnDestroy");
            foreach (Component c in dying) {
                c.destroyed = true;
                if (c is MonoBehaviour mb) {
                    StopCoroutines(mb, x => true);
                    CancelInvoke(mb, null);
                }
                if (go is null) c.gameObject.components.Remove(c);
                else c.gameObject.destroyed = true;
            }
            obj.destroyed = true;
            if (go is not null && go.transform.m_Parent is not null) go.transform.m_Parent.children.Remove(go.transform);
        }
    }
}
