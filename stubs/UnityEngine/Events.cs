// Stand-in of the Unity engine: UnityEngine.Events (UnityAction, UnityEvent).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Instantiate gives every UnityEvent field of a clone a fresh event with no listeners but the persistent calls
    /// (set in the layout, as Unity's inspector sets them), their targets remapped to the clone.
    /// </summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, MethodInfo method, object[] args)> persistent = new List<(Object, MethodInfo, object[])>();
        protected void InvokePersistent() { foreach (var call in persistent) call.method.Invoke(call.target, call.args); }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}
