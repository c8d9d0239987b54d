// Stand-in for UnityEngine's GameObject: a named node with components and a real Transform hierarchy.
// Find works by name or by path ("a/b", "/root/a"); SendMessage, BroadcastMessage and SendMessageUpwards
// call script methods by name through reflection (private ones too), as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject keeps its components in m_components, with its Transform first. Objects go into
    /// UnityPlayer.s_objects and scripts into UnityPlayer.s_scripts, except those made while
    /// UnityPlayer.s_buildingPrefab is set. A change to whether an object is active in the
    /// hierarchy goes to UnityPlayer.Activate, and a script added to an active object goes to
    /// UnityPlayer.Awaken. Lookups scan components in attach order, and children depth first.
    /// Messages go through UnityPlayer.Send, and an error is logged when nothing received one and a
    /// receiver is required.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_keepOnLoad;
        internal bool m_asset;      // part of a prefab: kept out of the scene, its scripts asleep
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.m_gameObject = this;
            m_components.Add(transform);
            m_asset = UnityPlayer.s_buildingPrefab;
            if (!m_asset) UnityPlayer.s_objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) UnityPlayer.Activate(this, !was);
        }

        // Finds an active object by name; a name with '/' is a path whose last parts must match the
        // object and its parents (a leading '/' anchors it at a root object).
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            string last = parts[parts.Length - 1];
            foreach (GameObject go in UnityPlayer.s_objects)
            {
                if (go.name != last || !go.activeInHierarchy) continue;
                Transform t = go.transform.m_parent;
                int i = parts.Length - 2;
                for (; i >= 0 && t != null && t.name == parts[i]; i--) t = t.m_parent;
                if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // This stub adds only the first type (m_Type0) named by each RequireComponent, while
            // Unity adds every type the attribute names.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = Attach(type);
            if (c is MonoBehaviour mb && activeInHierarchy && !m_asset) UnityPlayer.Awaken(mb);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && !m_asset) UnityPlayer.s_scripts.Add(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        // Self first, then the children depth first; objects that are not active are skipped unless asked for.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components) if (c is T t) list.Add(t);
            foreach (Transform child in go.transform.m_children) Collect(child.gameObject, includeInactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Check(UnityPlayer.Send(this, methodName, value), methodName, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            for (Transform t = transform; t != null; t = t.m_parent) got |= UnityPlayer.Send(t.gameObject, methodName, value);
            Check(got, methodName, options);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Check(Broadcast(this, methodName, value), methodName, options);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        static bool Broadcast(GameObject go, string methodName, object value)
        {
            bool got = UnityPlayer.Send(go, methodName, value);
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.activeInHierarchy) got |= Broadcast(child.gameObject, methodName, value);
            return got;
        }

        static void Check(bool got, string methodName, SendMessageOptions options)
        {
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
