// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): calls the scene's wired calls (persistent calls: a scene
// object's path and a public method of one of its components, from scene data), then the runtime listeners in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> calls;

        public PersistentCall[] m_PersistentCalls;

        // Calls each wired method with the event's arguments (one that takes none gets none), as the scene's calls run.
        internal void InvokePersistent(params object[] args)
        {
            if (m_PersistentCalls == null) return;
            foreach (PersistentCall call in m_PersistentCalls)
                foreach (Component c in Engine.AllOfType<Component>(true).Where(c => PathOf(c.transform) == call.target).ToList())
                {
                    MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                        .FirstOrDefault(x => x.Name == call.method && (x.GetParameters().Length == args.Length || x.GetParameters().Length == 0));
                    if (m == null) continue;
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                    break;
                }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        internal void Add(Delegate call) { if (call != null) (calls ??= new List<Delegate>()).Add(call); }
        public void RemoveAllListeners() { calls?.Clear(); }

        // The listeners at the time of the call; as in Unity, one whose target object was destroyed is skipped.
        internal IEnumerable<Delegate> Listeners()
        {
            if (calls == null) yield break;
            foreach (Delegate call in calls.ToArray())
                if (!(call.Target is UnityEngine.Object o) || o) yield return call;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokePersistent(); foreach (Delegate call in Listeners()) ((UnityAction)call)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate call in Listeners()) ((UnityAction<T0>)call)(arg0); }
    }

    // A call the scene wires to an event: the target object's path from its scene root and the method's name.
    [Serializable]
    public class PersistentCall
    {
        public string target;
        public string method;
    }
}
