// Stand-in for Unity's UnityEngine.Object: identity, names, Unity's null semantics (a destroyed object
// equals null), deferred Destroy, Instantiate and the object searches. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInInspector = 2,
        NotEditable = 8,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public partial class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;
        private string objectName = string.Empty;
        internal bool isDestroyed;
        internal bool destroyPending;

        public Object()
        {
            EngineHost.allObjects.Add(this);
        }

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objectName; }
            set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) { c.gameObject.name = value; } else { objectName = value; } }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override int GetHashCode() { return instanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) { return false; }
            return this == o;
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) { return an && bn; }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>Destroys at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) { return; }
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            // allowDestroyingAssets is ignored in this stub, so anything is destroyed. Unity
            // refuses to destroy an asset unless the argument is true.
            if (IsNull(obj)) { return; }
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This stub moves the root of a child object without a word. Unity logs a warning that
            // DontDestroyOnLoad only works for root GameObjects or components on them.
            if (go != null) { go.transform.root.gameObject.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle; }
        }

        internal virtual void OnDestroyInternal() { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate<T>(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Instantiate((Object)original, parent, false);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) { throw new ArgumentException("The Object you want to instantiate is null."); }
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                Object copy = (Object)original.MemberwiseCloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = go.CloneHierarchy(map);
            clone.name = go.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Value is Component) { RemapFields(pair.Value, map); }
            }
            if (parent != null) { clone.transform.SetParent(parent, worldPositionStays); }
            else { clone.sceneHandle = SceneManagement.SceneManager.NewObjectHandle; }
            clone.ActivateTree();
            return original is GameObject ? clone : map[original];
        }

        private object MemberwiseCloneObject()
        {
            // Every field is copied here, private and [NonSerialized] ones too. Unity's
            // Instantiate copies only serialized fields and leaves the rest as a fresh instance
            // has them.
            Object copy = (Object)MemberwiseClone();
            typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, nextInstanceId++);
            EngineHost.allObjects.Add(copy);
            return copy;
        }

        internal Object CloneRaw() { return (Object)MemberwiseCloneObject(); }

        private static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(target);
                    if (v is Object || IsCopiedByValue(v)) { f.SetValue(target, Remapped(v, map)); }
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        // Only arrays of Object elements get a new array. An int[] or string[]
                        // field stays the same array, shared by the original and the copy, whereas
                        // Unity gives each instance its own.
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++) { copy.SetValue(Remapped(copy.GetValue(i), map), i); }
                        f.SetValue(target, copy);
                    }
                    else if (v is System.Collections.IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        // A serialized list belongs to its instance, as Unity copies it, with references into the copy remapped.
                        System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) { copy.Add(Remapped(e, map)); }
                        f.SetValue(target, copy);
                    }
                }
            }
        }

        /// <summary>A value as the copy holds it: a reference into the copied hierarchy remapped, a plain serialized object copied, anything else as it is.</summary>
        private static object Remapped(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) { return map.TryGetValue(o, out Object n) ? n : o; }
            return IsCopiedByValue(v) ? CopyByValue(v, map) : v;
        }

        /// <summary>A [Serializable] plain class of the program or the engine (a UnityEvent among them) is serialized by value, so each copy gets its own.</summary>
        private static bool IsCopiedByValue(object v)
        {
            Type t = v?.GetType();
            return t != null && t.IsClass && !(v is Object) && !(v is Delegate) && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? string.Empty).StartsWith("System");
        }

        /// <summary>
        /// The copy's own object, its references into the copied hierarchy remapped; a UnityEvent keeps
        /// its persistent listeners (targets remapped) but, as in Unity, not the runtime ones.
        /// </summary>
        private static object CopyByValue(object v, Dictionary<Object, Object> map)
        {
            object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            RemapFields(copy, map);
            (copy as Events.UnityEventBase)?.RemoveAllListeners();
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.allObjects.Where(o => !o.isDestroyed && type.IsInstanceOfType(o) && IsFindable(o)).ToArray();
        }

        private static bool IsFindable(Object o)
        {
            if (o is Component c) { return !ReferenceEquals(c.gameObject, null) && c.gameObject.activeInHierarchy; }
            if (o is GameObject g) { return g.activeInHierarchy; }
            return o is ScriptableObject;
        }
    }
}
