// Stand-in for the Unity engine's UnityEvent family (UnityEngine.Events): runtime listeners only,
// called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> _calls;

        private List<UnityAction> Calls { get { return _calls ?? (_calls = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void RemoveAllListeners() { Calls.Clear(); }

        public void Invoke()
        {
            // A listener added or removed while invoking takes effect from the next Invoke.
            foreach (var call in Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> _calls;

        private List<UnityAction<T0>> Calls { get { return _calls ?? (_calls = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls.ToArray()) call(arg0);
        }
    }
}
