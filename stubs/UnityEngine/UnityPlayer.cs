// Stand-in for the Unity player itself (not a Unity API): the host drives it. It keeps every live
// GameObject and script, and Frame runs one frame in Unity's order: the device plugins' calls, Start
// for new scripts, Update, Invoke timers, coroutines, LateUpdate, the objects destroyed during the frame,
// then a pending Application.LoadLevel. An exception from a script is logged through Debug.LogException
// and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        public static string ResourcesRoot;                       // folder Resources.Load reads; if null, src/Assets/Resources found upward from the program
        public static string PersistentDataPath;                  // Application.persistentDataPath; if null a folder under the temp dir
        public static Action<string> OnLoadLevel;                 // builds a scene's root objects, after the old scene's are destroyed
        public static Action<string> LogSink = Console.WriteLine; // where Debug.Log* lines go
        public static Func<string, GameObject> OnLoadPrefab;      // builds the prefab at a Resources path that has no file (null: none; then art gets a placeholder)

        internal static bool s_buildingPrefab;
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        // A prefab is built once by the host, out of the scene, and then only cloned by Instantiate.
        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (s_prefabs.TryGetValue(path, out prefab)) return prefab;
            if (OnLoadPrefab == null) return null;
            s_buildingPrefab = true;
            try { prefab = OnLoadPrefab(path) ?? Resources.ArtPrefab(path); }
            finally { s_buildingPrefab = false; }
            s_prefabs[path] = prefab;
            return prefab;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_routines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<Object> s_doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static string s_pendingLevel;
        internal static AsyncOperation s_pendingOp;
        internal static int s_frame;
        static readonly ConcurrentQueue<Action> s_pluginCalls = new ConcurrentQueue<Action>();

        // A device plugin's call back into the game from one of its own threads (what its UnitySendMessage does):
        // run at the start of the next frame, as the Unity player runs it on its main thread.
        public static void Post(Action call)
        {
            s_pluginCalls.Enqueue(call);
        }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string name;
            public readonly float at;
            public Invocation(MonoBehaviour owner, string name, float at) { this.owner = owner; this.name = name; this.at = at; }
        }

        public static void Frame(float deltaTime)
        {
            s_frame++;
            Time.Advance(deltaTime);
            for (Action call; s_pluginCalls.TryDequeue(out call); ) call();
            foreach (MonoBehaviour mb in s_scripts.ToArray())
                if (!mb.m_started && mb.m_awake && Live(mb))
                {
                    mb.m_started = true;
                    if (Callback(mb, "Start") is IEnumerator e) StartRoutine(mb, e, null);
                }
            foreach (MonoBehaviour mb in s_scripts.ToArray()) if (mb.m_started && Live(mb)) Callback(mb, "Update");
            foreach (Invocation inv in s_invokes.ToArray())
                if (Time.time >= inv.at && s_invokes.Remove(inv) && !inv.owner.m_destroyed)
                {
                    MethodInfo m = Find(inv.owner.GetType(), inv.name, null, false);
                    if (m != null) Invoke(inv.owner, m, null);
                    else Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
                }
            foreach (Coroutine c in s_routines.ToArray()) if (!c.m_done && c.m_frame < s_frame && c.Ready) c.Step();
            s_routines.RemoveAll(c => c.m_done);
            foreach (MonoBehaviour mb in s_scripts.ToArray()) if (mb.m_started && Live(mb)) Callback(mb, "LateUpdate");
            while (s_doomed.Count > 0)
            {
                Object[] doomed = s_doomed.ToArray();
                s_doomed.Clear();
                foreach (Object o in doomed) DestroyNow(o);
            }
            if (s_pendingLevel != null) LoadLevelNow();
        }

        // Destroys every object and forgets all state (time, scene, timers), keeping the host's settings.
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
            s_objects.Clear(); s_scripts.Clear(); s_routines.Clear(); s_invokes.Clear(); s_doomed.Clear();
            s_pendingLevel = null; s_pendingOp = null; s_frame = 0;
            Time.Reset();
            Application.SetLoaded(null);
        }

        static bool Live(MonoBehaviour mb) => mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy;

        static void LoadLevelNow()
        {
            string level = s_pendingLevel;
            AsyncOperation op = s_pendingOp;
            s_pendingLevel = null; s_pendingOp = null;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keepOnLoad) DestroyNow(go);
            Application.SetLoaded(level);
            Time.timeSinceLevelLoad = 0f;
            try { OnLoadLevel?.Invoke(level); }
            catch (Exception ex) { Debug.LogException(ex); }
            int index = Application.loadedLevel;
            foreach (MonoBehaviour mb in s_scripts.ToArray())
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                {
                    MethodInfo m = Find(mb.GetType(), "OnLevelWasLoaded", index, true);
                    if (m != null) Invoke(mb, m, index);
                }
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        // ---- script calls by name ----

        // The methods of that name with at most one parameter, from the most derived class down.
        static MethodInfo[] Methods(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && !m.ContainsGenericParameters && (ps.Length == 0 || (ps.Length == 1 && !ps[0].ParameterType.IsByRef))) list.Add(m);
                }
            return s_methods[(type, name)] = list.ToArray();
        }

        // The method a message reaches: one taking the value when it is given and fits, else one taking
        // nothing, else (no value) one taking one argument, which then gets null or its default.
        internal static MethodInfo Find(Type type, string name, object value, bool allowArg)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (allowArg && one == null && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) one = m;
            }
            return value != null ? one ?? none : none ?? one;
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(mb, null);
                Type pt = ps[0].ParameterType;
                return m.Invoke(mb, new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, mb); }
            catch (Exception ex) { Debug.LogException(ex, mb); }
            return null;
        }

        // A lifecycle callback (no parameters); null when the script has none.
        internal static object Callback(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, null, false);
            return m != null ? Invoke(mb, m, null) : null;
        }

        internal static object Call(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Find(mb.GetType(), name, value, true);
            return m != null ? Invoke(mb, m, value) : null;
        }

        // SendMessage to one object: every script on it that has the method (disabled ones too); inactive objects get nothing.
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                MethodInfo m = Find(mb.GetType(), name, value, true);
                if (m == null) continue;
                got = true;
                Invoke(mb, m, value);
            }
            return got;
        }

        // ---- lifecycle ----

        internal static void Awaken(MonoBehaviour mb)
        {
            mb.m_awake = true;
            Callback(mb, "Awake");
            if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Callback(mb, "OnEnable");
        }

        // The object's activeInHierarchy turned to 'on': Awake/OnEnable or OnDisable down its tree.
        internal static void Activate(GameObject go, bool on)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed || go.activeInHierarchy != on) continue;
                if (on && !mb.m_awake) Awaken(mb);
                else if (on && mb.m_enabled) Callback(mb, "OnEnable");
                else if (!on)
                {
                    if (mb.m_awake && mb.m_enabled) Callback(mb, "OnDisable");
                    StopRoutines(mb);
                }
            }
            foreach (Transform t in go.transform.m_children.ToArray())
                if (t.gameObject.m_activeSelf) Activate(t.gameObject, on);
        }

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(mb, routine, name);
            s_routines.Add(c);
            c.Step();
            return c;
        }

        static void StopRoutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in s_routines) if (c.m_owner == mb) c.m_done = true;
        }

        internal static void QueueDestroy(Object o)
        {
            if (o != null && !s_doomed.Contains(o)) s_doomed.Add(o);
        }

        // Destroys now: OnDisable then OnDestroy for the scripts of the object and its children, then detaches them.
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                var tree = new List<GameObject>();
                Subtree(go, tree);
                foreach (GameObject g in tree)
                {
                    bool active = g.activeInHierarchy;
                    foreach (Component c in g.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awake && mb.m_enabled && active) Callback(mb, "OnDisable");
                }
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awake && !mb.m_destroyed) Callback(mb, "OnDestroy");
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                foreach (GameObject g in tree)
                {
                    s_objects.Remove(g);
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components) Forget(c);
                }
            }
            else if (o is Transform)
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.m_awake)
                {
                    if (mb.m_enabled && comp.m_gameObject.activeInHierarchy) Callback(mb, "OnDisable");
                    Callback(mb, "OnDestroy");
                }
                comp.m_gameObject.m_components.Remove(comp);
                Forget(comp);
            }
            else o.m_destroyed = true;
        }

        static void Subtree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform t in go.transform.m_children) Subtree(t.gameObject, tree);
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            if (!(c is MonoBehaviour mb)) return;
            s_scripts.Remove(mb);
            StopRoutines(mb);
            s_invokes.RemoveAll(i => i.owner == mb);
        }
    }
}
