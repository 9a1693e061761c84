// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): keeps runtime listeners and calls them in order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> calls;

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
        public void Invoke() { foreach (Delegate call in Listeners()) ((UnityAction)call)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (Delegate call in Listeners()) ((UnityAction<T0>)call)(arg0); }
    }
}
