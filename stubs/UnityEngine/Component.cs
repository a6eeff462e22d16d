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
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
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
