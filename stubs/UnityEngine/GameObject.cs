// Stand-in for the Unity engine (UnityEngine.GameObject): a named node holding components, active or not,
// found by name or path; SendMessage calls the named method on every component that has it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// SetActive lists the objects in the subtree that are active in the hierarchy before and after
    /// the change, and sends Engine.Deactivated or Engine.Activated only to the components of
    /// objects whose state changed. Because activeInHierarchy walks up through the parents, a
    /// parent's flag decides the lifecycle messages of every object under it. An object built while
    /// a prefab loads is an asset and never counts as active.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        readonly Transform tf;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Engine.Register(this);
            tf = new Transform();
            Attach(tf);
        }

        public Transform transform
        {
            get { return tf; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed)
                    return false;
                for (Transform t = tf; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfFlag)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            var before = new List<GameObject>();
            CollectActive(tf, before);
            activeSelfFlag = value;
            var after = new List<GameObject>();
            CollectActive(tf, after);
            ActiveChanged(before, after);
        }

        internal static void ActiveChanged(List<GameObject> before, List<GameObject> after)
        {
            foreach (GameObject go in before)
            {
                if (after.Contains(go))
                    continue;
                foreach (Component c in go.components.ToArray())
                    Engine.Deactivated(c);
            }
            foreach (GameObject go in after)
            {
                if (before.Contains(go))
                    continue;
                foreach (Component c in go.components.ToArray())
                    Engine.Activated(c);
            }
        }

        internal static void CollectActive(Transform t, List<GameObject> into)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            into.Add(t.gameObject);
            foreach (Transform c in t.children)
                CollectActive(c, into);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, true);
        }

        // [RequireComponent] types are added first when missing, as Unity does (not when copying a tree).
        internal Component AddComponent(Type componentType, bool required)
        {
            if (required)
            {
                foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (GetComponent(r.m_Type0) == null)
                        AddComponent(r.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                    list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        // Active objects only (in a prefab: those active themselves).
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(tf, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> into)
        {
            GameObject go = t.gameObject;
            if (go.isAsset ? !go.activeSelfFlag : !go.activeInHierarchy)
                return;
            into.AddRange(go.GetComponents<T>());
            foreach (Transform c in t.children)
                Collect(c, into);
        }

        public void SendMessage(string methodName, object value)
        {
            Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Send(methodName, value, true, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Send(methodName, null, false, options);
        }

        // Calls methodName (public or not, with no parameter or with one the value fits) on every
        // MonoBehaviour of this object, as Unity does.
        void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour))
                    continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value, hasValue);
                if (m == null)
                    continue;
                received = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // By name anywhere, or by a path of names from a root object ("Root/Child").
        public static GameObject Find(string name)
        {
            bool isPath = name.Contains("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.Objects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (isPath && go.transform.parent != null))
                    continue;
                Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }
}
