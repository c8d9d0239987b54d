// Stand-in for UnityEngine's Transform: position, rotation and scale relative to the parent, with the
// world values computed for real through the parent chain; the children, found by name or path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition;
            set => m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation;
            set => m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Here right and up can only be read, while Unity's Transform also lets both be set.
        /// </summary>
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = LookRotation(value, Vector3.up); }

        /// <summary>
        /// Unity makes these public as lossyScale and localToWorldMatrix; in this stub they are
        /// private.
        /// </summary>
        Vector3 LossyScale => m_parent != null ? Mul(m_parent.LossyScale, m_localScale) : m_localScale;
        Matrix4x4 LocalToWorld => m_parent != null ? m_parent.LocalToWorld * Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale) : Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
        public Matrix4x4 worldToLocalMatrix => LocalToWorld.inverse;

        /// <summary>
        /// These are internal in this stub, while Unity's TransformPoint and InverseTransformPoint
        /// are public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localRotation * Mul(m_localScale, p) + m_localPosition;
            return m_parent != null ? m_parent.TransformPoint(v) : v;
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent != null ? m_parent.InverseTransformPoint(p) : p) - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }

        static float Div(float a, float b) => b != 0f ? a / b : 0f;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        // Moves along the object's own axes.
        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = LookRotation(worldPosition - position, worldUp); }

        // The rotation whose forward is 'forward' and whose up is as close to 'upwards' as it can be.
        static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f == Vector3.zero) return Quaternion.identity;
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r == Vector3.zero) r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.right, f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
            if (tr > 0f)
            {
                float s = (float)Math.Sqrt(tr + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float q = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
            return new Quaternion((f.x + r.z) / q, (f.y + u.z) / q, 0.25f * q, (r.y - u.x) / q);
        }

        // Setting the parent keeps the world position, rotation and scale, as Unity does.
        public Transform parent { get => m_parent; set => SetParent(value); }

        /// <summary>
        /// Only the one-argument form exists here, keeping world values as Unity's default does;
        /// Unity also has SetParent(parent, worldPositionStays).
        /// </summary>
        public void SetParent(Transform p)
        {
            if (p == m_parent) return;
            for (Transform t = p; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("Can't make " + name + " a child of itself or of its own child"); return; }
            Vector3 pos = position, scale = LossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            position = pos; rotation = rot;
            m_localScale = p == null ? scale : new Vector3(Div(scale.x, p.LossyScale.x), Div(scale.y, p.LossyScale.y), Div(scale.z, p.LossyScale.z));
            if (was != gameObject.activeInHierarchy) UnityPlayer.Activate(gameObject, !was);
        }

        public void DetachChildren() { foreach (Transform c in m_children.ToArray()) c.SetParent(null); }

        public int childCount => m_children.Count;
        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException that the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_children[index];

        // A direct child by name, or a path of names ("a/b/c"); inactive children are found too.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);
    }
}
