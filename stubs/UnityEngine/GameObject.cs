// Stand-in for Unity's GameObject: components, activation (Awake/OnEnable on first activation), tags,
// layers and scene membership. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManagement.SceneManager.NewObjectHandle;
            bool rect = components.Any(c => typeof(RectTransform).IsAssignableFrom(c));
            AttachComponent(rect ? new RectTransform() : new Transform());
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) { AddComponent(t); }
            }
        }

        public Transform transform { get { return components.Count > 0 ? components[0] as Transform : null; } }

        /// <summary>
        /// Any string is stored as the tag in this stub, unlike Unity, which throws when the tag is
        /// not one defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept as the layer in this stub, unlike Unity, which rejects a layer outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfFlag) { return false; }
                Transform p = transform.parent;
                return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) { return; }
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            bool after = activeInHierarchy;
            if (before != after) { EngineHost.PropagateActivation(this, after); }
        }

        internal void ActivateTree()
        {
            if (activeInHierarchy) { EngineHost.PropagateActivation(this, true); }
        }

        internal void AttachComponent(Component c)
        {
            c.owner = this;
            if (c is Transform && components.Count > 0 && components[0] is Transform old)
            {
                ((Transform)c).CopyFrom(old);
                components[0] = c;
                EngineHost.allObjects.Remove(old);
                return;
            }
            if (c is Transform) { components.Insert(0, c); } else { components.Add(c); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)attr;
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null) { AddComponent(req); }
                }
            }
            if (activeInHierarchy) { EngineHost.AwakeAndEnable(c); }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.isDestroyed && c is T).Cast<T>().ToArray(); }

        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return EngineHost.Descendants(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) { found.AddRange(t.gameObject.GetComponents<T>()); }
            }
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                GameObject root = EngineHost.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && ReferenceEquals(g.transform.parent, null) && g.name == parts[0]);
                Transform t = root?.transform.Find(string.Join("/", parts.Skip(1)));
                return parts.Length == 1 ? root : t?.gameObject;
            }
            return EngineHost.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            GameObject copy = (GameObject)CloneRaw();
            map[this] = copy;
            typeof(GameObject).GetField("components", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, new List<Component>());
            foreach (Component c in components)
            {
                if (c.isDestroyed) { continue; }
                Component cc = (Component)c.CloneRaw();
                cc.ResetLifecycle();
                copy.components.Add(cc);
                cc.owner = copy;
                map[c] = cc;
            }
            Transform tcopy = copy.transform;
            // The copied transform shares the original's child list until it gets its own.
            Transform[] originalChildren = transform.children.ToArray();
            typeof(Transform).GetField("children", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(tcopy, new List<Transform>());
            tcopy.parentTransform = null;
            foreach (Transform child in originalChildren)
            {
                GameObject cg = child.gameObject.CloneHierarchy(map);
                cg.transform.parentTransform = tcopy;
                tcopy.children.Add(cg.transform);
            }
            return copy;
        }
    }
}
