// Stand-in for UnityEngine's leaf components (renderers, mesh filter, colliders, animation, audio source,
// render settings): they hold their values and draw or sound nothing. Animation states and audio keep
// their play position on the game clock (Time.time), so a clip ends after its length as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public class Renderer : Component
    {
        bool m_instanced;
        Material m_shared;
        public bool enabled = true;
        public bool receiveShadows = true;
        public bool useLightProbes = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;
        public Material sharedMaterial { get => m_shared; set { m_shared = value; m_instanced = false; } }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_instanced && m_shared != null)
                {
                    m_shared = new Material(m_shared) { name = m_shared.name + " (Instance)" };
                    m_instanced = true;
                }
                return m_shared;
            }
            set { m_shared = value; m_instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone;
        public Transform[] bones = new Transform[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    // A play position: a base time plus the game time passed since it started, scaled by speed.
    internal class Playhead
    {
        float m_base, m_at, m_speed = 1f;
        public bool playing;
        float Raw => playing ? m_base + (Time.time - m_at) * m_speed : m_base;
        public float speed { get => m_speed; set { Set(Raw); m_speed = value; } }
        public void Set(float t) { m_base = t; m_at = Time.time; }
        public void Start() { if (!playing) { m_at = Time.time; playing = true; } }
        public void Pause() { m_base = Raw; playing = false; }
        public void Stop() { playing = false; m_base = 0f; }

        // Current time for a clip of this length; a clip that is not wrapped stops (and rewinds) at its end.
        public float Get(float length, WrapMode mode)
        {
            float t = Raw;
            if (!playing || t < length) return t;
            switch (mode)
            {
                case WrapMode.Loop: return length > 0f ? t % length : 0f;
                case WrapMode.PingPong: return length > 0f ? Mathf.PingPong(t, length) : 0f;
                case WrapMode.ClampForever: return length;
                default: Stop(); return 0f;
            }
        }
    }

    public class AnimationState
    {
        internal readonly Playhead m_head = new Playhead();
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public WrapMode wrapMode;
        public float length => clip != null ? clip.length : 0f;
        public float speed { get => m_head.speed; set => m_head.speed = value; }
        public float time { get => m_head.Get(length, wrapMode); set => m_head.Set(value); }
        internal bool playing { get { _ = time; return m_head.playing; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        WrapMode m_wrap;
        public AnimationClip clip;
        public bool playAutomatically = true;

        // Setting the component's wrap mode sets it on every state, as Unity does.
        public WrapMode wrapMode { get => m_wrap; set { m_wrap = value; foreach (var s in m_states) s.wrapMode = value; } }
        public AnimationState this[string name] => m_states.Find(s => s.name == name);
        public bool isPlaying => m_states.Exists(s => s.playing);
        public int GetClipCount() => m_states.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public IEnumerator GetEnumerator() => m_states.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            m_states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_wrap });
        }
        public void RemoveClip(string name) { m_states.RemoveAll(s => s.name == name); }

        // Plays the default clip; false if it was never added.
        public bool Play() => clip != null && Play(m_states.Find(s => s.clip == clip)?.name ?? clip.name);
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);

        // All states share one layer, so either mode stops the others; a playing state is not rewound.
        public bool Play(string name, PlayMode mode)
        {
            AnimationState st = this[name];
            if (st == null)
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in m_states) if (s != st) s.m_head.Stop();
            st.m_head.Start();
            return true;
        }
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fadeLength) { Play(name); }

        // Stopping rewinds every state.
        public void Stop() { foreach (var s in m_states) s.m_head.Stop(); }
    }

    public class AudioSource : Behaviour
    {
        readonly Playhead m_head = new Playhead();
        AudioClip m_clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public AudioClip clip { get => m_clip; set { m_head.Stop(); m_clip = value; } }
        float Length => m_clip != null ? m_clip.length : 0f;
        public float time { get => m_head.Get(Length, loop ? WrapMode.Loop : WrapMode.Once); set => m_head.Set(value); }
        public bool isPlaying { get { _ = time; return m_head.playing; } }
        // Starts at the kept position (0 after Stop, where Pause left it, or as set); a playing source restarts.
        public void Play()
        {
            if (m_clip == null) return;
            if (isPlaying) m_head.Set(0f);
            m_head.Start();
        }
        public void Pause() { m_head.Pause(); }
        public void Stop() { m_head.Stop(); }
        // A one-shot sound does not touch the source's clip or play position; there is no mixer to hear it.
        public void PlayOneShot(AudioClip clip) { }
    }
}
