// A stand-in of the Unity engine (no rendering, no audio device): Object and GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality treats a destroyed object as null, as the engine does. GameObjects register in
    /// World's root and component lists as they are built. Lookups, messages and Find walk the
    /// transform tree, skipping inactive objects and destroyed components.
    /// </summary>
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public Object()
        {
        }

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;

        public static Object Instantiate(Object original) => World.Instantiate(original, Vector3.zero);

        /// <summary>
        /// The rotation is ignored here, while Unity applies it to the clone.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => World.Instantiate(original, position);

        public static T Instantiate<T>(T original) where T : Object
        {
            var clone = World.Instantiate((original as Component)?.gameObject ?? (Object)original, Vector3.zero);
            if (clone is T t)
                return t;
            return (T)(object)clone.GetComponent(typeof(T));
        }

        public static void Destroy(Object obj)
        {
            if (obj)
                World.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                World.DestroyNow(obj);
        }

        /// <summary>
        /// The root of the hierarchy is marked even when a child is passed, unlike Unity, which
        /// accepts only root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go)
                go.transform.root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        internal Func<GameObject> prefab;    // set on a template loaded from a registered prefab
        bool active = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        /// <summary>
        /// Every object gets a RectTransform, where Unity gives a plain Transform unless a
        /// RectTransform is asked for.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            World.roots.Add(this);
            foreach (var t in components)
                AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            World.HierarchyChanged(this, was);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            World.components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b)
                World.Awaken(b);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Tree())
                    yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Broadcast(methodName, null, false, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Broadcast(methodName, value, true, options);

        void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            if (!Receive(methodName, value, hasValue) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        void Broadcast(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (var g in Tree())
                received |= g.Receive(methodName, value, hasValue);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Calls the method on every behaviour of this object; true when one had it.
        internal bool Receive(string methodName, object value, bool hasValue)
        {
            if (!activeInHierarchy || destroyed)
                return false;
            bool received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                var m = FindMethod(b.GetType(), methodName, value, hasValue);
                if (m == null)
                    continue;
                received = true;
                var args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
                World.Call(() => m.Invoke(b, args));
            }
            return received;
        }

        static MethodInfo FindMethod(Type type, string methodName, object value, bool hasValue)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var methods = t.GetMethods(flags).Where(m => m.Name == methodName).ToArray();
                var withArg = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && hasValue &&
                    (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                var m0 = withArg ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (m0 != null)
                    return m0;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in World.AllObjects().Where(g => g.activeInHierarchy))
            {
                var t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!rooted || t == null))
                    return g;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// An undefined tag just gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            World.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }
}
