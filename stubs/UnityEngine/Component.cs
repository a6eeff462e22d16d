// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lifecycle state, enabling, component
// lookups and coroutines run by the host's frame loop. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;
        internal bool enabledCalled;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner?.transform; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        internal void ResetLifecycle() { awoken = false; started = false; enabledCalled = false; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return owner.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { owner.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.BroadcastMessage(methodName, parameter, options); }
    }

    public partial class Behaviour : Component
    {
        private bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) { return; }
                enabledFlag = value;
                if (owner != null && owner.activeInHierarchy && awoken) { EngineHost.SetEnabledState(this, value); }
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && owner != null && owner.activeInHierarchy && !isDestroyed; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { throw new NullReferenceException("routine is null"); }
            if (!isActiveAndEnabled && (owner == null || !owner.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            System.Reflection.MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
            object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine((IEnumerator)r);
        }

        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutine(this, null, routine); }
        public void StopCoroutine(string methodName) { EngineHost.StopCoroutineByName(this, methodName); }
        public void StopAllCoroutines() { EngineHost.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { EngineHost.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.InvokeMessage(so, "Awake", null);
            EngineHost.InvokeMessage(so, "OnEnable", null);
            return so;
        }
    }
}
