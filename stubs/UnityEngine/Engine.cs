// Stand-in for the Unity player loop (Unity engine): object registry, Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy
// in Unity's order, coroutines, deferred Destroy, Instantiate's deep copy, and building scenes from the host's scene list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Engine keeps every GameObject, coroutine and pending Destroy in static lists and drives them
    /// from Frame, which the host calls once per simulated frame, advancing game time by a fixed
    /// 1/60 s each call. Message methods are found by reflection and cached per type, name and
    /// argument count, including misses. While Build runs, toAwake holds new behaviours back from
    /// Awake and OnEnable until the whole scene or copy exists. Instantiate copies fields by
    /// reflection and points references at the copies.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<Behaviour> toAwake; // set while a scene or a copy is being built: Awake waits until it is whole
        internal static Action endOfFrame;
        public static event Action physicsStep;
        internal static event Action animationStep;

        internal static void Register(GameObject go) { objects.Add(go); }

        // Live objects of the scene (and those kept across scenes); prefabs and assets are left out.
        internal static IEnumerable<Object> SceneObjects(bool includeInactive)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.IsAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                yield return go;
                foreach (Component c in go.components.ToArray()) if (!c.destroyed) yield return c;
            }
        }
        public static IEnumerable<T> AllOfType<T>(bool includeInactive) { return SceneObjects(includeInactive).OfType<T>(); }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            return methods[(type, name, argCount)] = found;
        }

        static void Call(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour mb)) return;
            MethodInfo m = FindMethod(b.GetType(), message, 0);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, null);
                // Any message method that returns IEnumerator is started as a coroutine here, even
                // Awake or an Update called every frame; Unity lets Start run as a coroutine but
                // not Awake or Update.
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (toAwake != null || c.gameObject.IsAsset) { toAwake?.Add(b); return; }
            if (c.gameObject.activeInHierarchy) Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.enableCalled && b.gameObject.activeInHierarchy) { b.enableCalled = true; Call(b, "OnEnable"); }
        }

        internal static void SetEnabled(Behaviour b, bool on)
        {
            if (on && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable"); }
            else if (!on && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (toAwake != null) return;
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (nowActive) Activate(b);
                else if (b.enableCalled && !b.gameObject.activeInHierarchy)
                {
                    b.enableCalled = false;
                    Call(b, "OnDisable");
                    StopCoroutines(b as MonoBehaviour, c => true);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step(false);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner && which(c)) c.done = true;
        }

        internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

        public static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.Skip(1).ToArray()) DestroyNow(c);
                go.destroyed = go.transform.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform && !c.gameObject.destroyed) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b)
                {
                    if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                    StopCoroutines(b as MonoBehaviour, x => true);
                }
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // One frame of the player loop, 1/60 s of game time scaled by Time.timeScale.

        public static void Frame() { RunOnMainThread(FrameBody); }

        // Runs game code as the main thread does: task continuations it starts come back to the main thread.
        public static void RunOnMainThread(Action body)
        {
            Task task = new Task(body);
            MainThreadScheduler.Instance.mainThread = System.Threading.Thread.CurrentThread;
            task.RunSynchronously(MainThreadScheduler.Instance);
            if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        static void FrameBody()
        {
            MainThreadScheduler.Instance.Drain();
            Time.frameCount++;
            // Unlike Unity, deltaTime never varies with real frame time: it is always 1/60 s times
            // timeScale.
            Time.deltaTime = Time.frameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.frameStep;
            Input.BeginFrame();
            List<Behaviour> live = AllOfType<Behaviour>(false).Where(b => b.enabled && b.awoken).ToList();
            foreach (Behaviour b in live)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Focus(b, applicationFocused); Call(b, "Start"); }
            // One fixed step a frame: FixedUpdate, then the physics and its trigger messages.
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "FixedUpdate");
            physicsStep?.Invoke();
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            StepCoroutines(false);
            animationStep?.Invoke();
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            StepCoroutines(true);
            foreach (var pair in destroyQueue.ToArray())
                if (pair.Value <= Time.time) { destroyQueue.Remove(pair); DestroyNow(pair.Key); }
            Action pending = endOfFrame;
            endOfFrame = null;
            pending?.Invoke();
        }

        static bool applicationFocused = true;

        // The player gains or loses focus (an ad playing over it): every running behaviour gets OnApplicationFocus, as
        // each one also gets the current focus when it starts.
        public static void SetApplicationFocus(bool focus)
        {
            applicationFocused = focus;
            foreach (Behaviour b in AllOfType<Behaviour>(false).ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Focus(b, focus);
        }

        static void Focus(Behaviour b, bool focus)
        {
            if (!(b is MonoBehaviour)) return;
            MethodInfo m = FindMethod(b.GetType(), "OnApplicationFocus", 1);
            if (m == null || m.GetParameters()[0].ParameterType != typeof(bool)) return;
            try { m.Invoke(b, new object[] { focus }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Step(endOfFrame);
            coroutines.RemoveAll(c => c.done);
        }

        // Runs build with Awake held back, then wakes every behaviour it made, as a loaded scene or a copy wakes.
        public static void Build(Action build)
        {
            List<Behaviour> outer = toAwake;
            toAwake = new List<Behaviour>();
            List<Behaviour> made = toAwake;
            try { build(); }
            finally { toAwake = outer; }
            foreach (Behaviour b in made) if (outer != null) outer.Add(b); else Activate(b);
        }

        // Instantiate: a deep copy of the object and its children, references inside it pointing at the copies.
        internal static GameObject Clone(GameObject src, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CopyTree(src, map);
                foreach (var pair in map.ToArray())
                    if (pair.Value is Component c && !(c is Transform)) CopyFields(pair.Key, c, map);
                if (parent != null) copy.transform.SetParent(parent, false);
            });
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name + (src.transform.parent == null ? "(Clone)" : "")) { tag = src.tag, layer = src.layer };
            go.SetActive(src.activeSelf);
            map[src] = go;
            Transform t = go.transform, st = src.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
            ((RectTransform)t).pivot = ((RectTransform)st).pivot;
            foreach (Component c in src.components.Skip(1))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, map).transform.SetParent(t, false);
            foreach (Component nc in go.components.Skip(1)) ComponentAdded(nc);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(Behaviour)
                        && (t.Assembly == typeof(Object).Assembly || SceneFill.Serialized(f)))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (v is Delegate) return null; // listeners added at run time are not serialized
            if (v != null && v.GetType().IsClass && v.GetType().IsSerializable && !(v is string) && !(v is Array) && !(v is Delegate)
                && !v.GetType().IsGenericType)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                CopyFields(v, copy, map);
                return copy;
            }
            if (v is Array arr)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) if (!(item is Delegate)) copy.Add(CopyValue(item, map));
                return copy;
            }
            return v;
        }

        // Scene loading: everything not kept by DontDestroyOnLoad goes, the scene's root objects are built.
        internal static void LoadScene(SceneManagement.BuildScene scene)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.persistent && !go.isAsset) DestroyNow(go);
            destroyQueue.RemoveAll(p => p.Key.destroyed);
            Build(() =>
            {
                List<GameObject> made = scene.roots.Select(t => new GameObject(t.Name, t)).ToList();
                scene.sizes?.Invoke();
                SceneFill.sceneName = scene.name;
                SceneFill.Fill(made);
                SceneFill.sceneName = null;
                scene.setup?.Invoke();
            });
        }
    }

    // The main thread's task scheduler: continuations and awaits of game code queue here and run at the next frame.
    public sealed class MainThreadScheduler : TaskScheduler
    {
        public static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        readonly Queue<Task> queue = new Queue<Task>();
        internal System.Threading.Thread mainThread;

        protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return System.Threading.Thread.CurrentThread == mainThread && TryExecuteTask(task);
        }
        protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

        internal void Drain()
        {
            while (true)
            {
                Task task;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    task = queue.Dequeue();
                }
                TryExecuteTask(task);
            }
        }
    }
}
