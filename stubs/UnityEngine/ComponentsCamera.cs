// Stand-in for UnityEngine's Camera: draws nothing, but its projection and its world/screen mappings are
// computed for real from its transform, field of view (or orthographic size) and the screen's size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        public Camera() { s_all.Add(this); }

        // There are no tags here: the main camera is the enabled one on the active object named "MainCamera".
        public static Camera main
        {
            get
            {
                s_all.RemoveAll(c => c == null || c.gameObject == null);
                return s_all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.name == "MainCamera");
            }
        }

        float m_aspect = -1f;
        // The screen's width / height unless a value was set.
        public float aspect { get => m_aspect > 0f ? m_aspect : Screen.width / (float)Screen.height; set => m_aspect = value; }

        // World to camera space (OpenGL convention: the camera looks down -z).
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                float n = nearClipPlane, f = farClipPlane;
                var p = new Matrix4x4();
                if (orthographic)
                {
                    p.m00 = 1f / (orthographicSize * aspect); p.m11 = 1f / orthographicSize;
                    p.m22 = -2f / (f - n); p.m23 = -(f + n) / (f - n); p.m33 = 1f;
                }
                else
                {
                    float c = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
                    p.m00 = c / aspect; p.m11 = c;
                    p.m22 = -(f + n) / (f - n); p.m23 = -2f * f * n / (f - n); p.m32 = -1f;
                }
                return p;
            }
        }

        // Pixels from the bottom-left corner; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint(p);
            Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            if (c.w == 0f) return new Vector3(0f, 0f, -v.z);
            return new Vector3((c.x / c.w + 1f) * 0.5f * Screen.width, (c.y / c.w + 1f) * 0.5f * Screen.height, -v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float half = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var v = new Vector3((2f * p.x / Screen.width - 1f) * half * aspect, (2f * p.y / Screen.height - 1f) * half, -p.z);
            return worldToCameraMatrix.inverse.MultiplyPoint(v);
        }
    }
}
