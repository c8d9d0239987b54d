// Stand-in for UnityEngine.Object: the base of every engine object. As in Unity, a destroyed object
// compares equal to null and converts to false; Instantiate clones a whole GameObject hierarchy, copying
// the fields Unity serializes and pointing references inside the hierarchy at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, NotEditable = 8, DontSave = 52 }

    public class Object
    {
        static int s_nextId;
        int m_id = ++s_nextId;
        string m_name = "";
        internal bool m_destroyed;
        public HideFlags hideFlags;

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;

        static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && m_destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Destruction happens at the end of the frame, as in Unity.
        public static void Destroy(Object obj) { UnityPlayer.QueueDestroy(obj); }
        public static void DestroyObject(Object obj) { UnityPlayer.QueueDestroy(obj); }
        /// <summary>
        /// Assets are destroyed here like anything else, and the flag of the overload below is
        /// ignored; Unity refuses to destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj) { UnityPlayer.DestroyNow(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { UnityPlayer.DestroyNow(obj); }

        // A root object so marked survives Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.m_keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // MemberwiseClone is shallow, so reference fields stay shared with the original;
                // Unity copies the serialized data into the new object instead.
                var o = (Object)original.MemberwiseClone();
                o.m_id = ++s_nextId;
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(go, null, map);
            copy.name = go.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            if (copy.activeInHierarchy) UnityPlayer.Activate(copy, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name) { layer = src.layer, hideFlags = src.hideFlags };
            dst.m_activeSelf = src.m_activeSelf;
            Transform s = src.transform, d = dst.transform;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            if (parent != null) { d.m_parent = parent; parent.m_children.Add(d); }
            map[src] = dst; map[s] = d;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = dst.Attach(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                map[c] = n;
            }
            foreach (Transform child in s.m_children) CloneTree(child.gameObject, d, map);
            return dst;
        }

        // Copies the fields Unity serializes: public ones not [NonSerialized], and [SerializeField] ones.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Readonly fields are copied here too, though Unity does not serialize them.
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
            || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t));

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return o != null && map.TryGetValue(o, out Object n) ? n : o;
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                for (int i = 0; i < b.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) n.Add(CopyValue(x, map));
                return n;
            }
            // Any other reference, such as a [Serializable] class instance, stays shared between
            // original and clone here; Unity gives the clone its own copy.
            return v;
        }
    }
}
