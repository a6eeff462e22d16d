// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvents whose persistent
// listeners (set as a scene file would, through AddPersistentListener) and runtime listeners invoke
// for real. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState
    {
        Off = 0,
        RuntimeOnly = 2
    }

    [Serializable]
    public abstract partial class UnityEventBase
    {
        [Serializable]
        private sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
            public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
        }

        private List<PersistentCall> persistent = new List<PersistentCall>();

        /// <summary>Host call: adds a listener as a scene file holds it (target, method, optional fixed argument).</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Host call: a persistent listener with a fixed argument (int, float, string, bool or Object).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        public int GetPersistentEventCount() { return persistent.Count; }
        public Object GetPersistentTarget(int index) { return persistent[index].target; }
        public string GetPersistentMethodName(int index) { return persistent[index].methodName; }
        public void SetPersistentListenerState(int index, UnityEventCallState state) { persistent[index].state = state; }

        public abstract void RemoveAllListeners();

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in persistent.ToArray())
            {
                if (call.state == UnityEventCallState.Off || call.target == null) { continue; }
                MethodInfo method = FindMethod(call, eventArgs);
                if (method == null)
                {
                    Debug.LogError("Persistent listener " + call.methodName + " not found on " + call.target.GetType().Name);
                    continue;
                }
                int n = method.GetParameters().Length;
                object[] args = n == 0 ? null : call.hasArgument ? new[] { call.argument } : eventArgs.Take(n).ToArray();
                method.Invoke(call.target, args);
            }
        }

        private static MethodInfo FindMethod(PersistentCall call, object[] eventArgs)
        {
            IEnumerable<MethodInfo> candidates = call.target.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == call.methodName);
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (call.hasArgument)
                {
                    if (ps.Length == 1 && (call.argument == null || ps[0].ParameterType.IsInstanceOfType(call.argument))) { return m; }
                }
                else if (ps.Length == 0 || ps.Length == eventArgs.Length) { return m; }
            }
            return null;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        private UnityAction listeners;

        public void AddListener(UnityAction call) { listeners += call; }
        public void RemoveListener(UnityAction call) { listeners -= call; }
        public override void RemoveAllListeners() { listeners = null; }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            listeners?.Invoke();
        }
    }
}
