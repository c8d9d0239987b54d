// Stand-in for UnityEngine's assets (textures, materials, shaders, meshes, animation and audio clips):
// art is a blank placeholder, so each asset only holds its values; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        internal Texture2D() { }   // for placeholders made by type (Resources)
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
        }

        // Takes the size from a PNG or JPEG header (the pixels stay blank); false if the bytes are neither.
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BE(data, 16, 4); height = BE(data, 20, 4);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) { i++; continue; }
                int m = data[i + 1];
                if (m == 0xFF || m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += m == 0xFF ? 1 : 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    height = BE(data, i + 5, 2); width = BE(data, i + 7, 2);
                    return true;
                }
                i += 2 + BE(data, i + 2, 2);
            }
            return false;
        }

        static int BE(byte[] d, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
            return v;
        }
    }

    public class RenderTexture : Texture { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        // Every shader name is known: each is a blank placeholder, shared by name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Shader shader;
        internal Material() { }   // for placeholders made by type (Resources)
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value;
        }
        public Texture mainTexture { get => m_props.TryGetValue("_MainTex", out object t) ? t as Texture : null; set => m_props["_MainTex"] = value; }
        public void SetFloat(string prop, float value) { m_props[prop] = value; }
        public float GetFloat(string prop) => m_props.TryGetValue(prop, out object v) && v is float f ? f : 0f;
        public void SetColor(string prop, Color value) { m_props[prop] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Color32[] colors32
        {
            get => Array.ConvertAll(colors, c => (Color32)c);
            set => colors = Array.ConvertAll(value, c => (Color)c);
        }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        // Nothing reads a mesh's bounds or uploads it to a GPU here: both hints are no-ops.
        public void RecalculateBounds() { }
        public void MarkDynamic() { }
    }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode;
        public float length { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        // A sound file (RIFF WAVE; silence stands in for the art) as a clip of the length its header gives:
        // the data chunk's size over the format's bytes a second. Any other bytes: null.
        internal static AudioClip FromWav(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
            int byteRate = 0;
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4) + (BitConverter.ToInt32(b, i + 4) & 1))
            {
                string chunk = Encoding.ASCII.GetString(b, i, 4);
                if (chunk == "fmt ") byteRate = BitConverter.ToInt32(b, i + 16);
                if (chunk == "data" && byteRate > 0) return new AudioClip { length = (float)BitConverter.ToInt32(b, i + 4) / byteRate };
            }
            return null;
        }
    }
}
