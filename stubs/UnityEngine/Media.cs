// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource (playing for the clip's
// length), AudioListener, ParticleSystem, Renderer/Material/Shader/Texture/MovieTexture, Animator
// (parameters, layer weights; each layer's state is what the host plays), Animation (legacy clips).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
        public AudioClip() { }
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
    }

    /// <summary>Plays nothing aloud: isPlaying holds from Play until a non-looping clip's length has passed (real time).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public int priority = 128;
        /// <summary>The clip of the last PlayOneShot (for the host).</summary>
        [NonSerialized] public AudioClip lastOneShot;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        void Awake() { if (playOnAwake && clip != null) Play(); }
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch))); }
        }
        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) { playing = true; startedAt = Time.realtimeSinceStartup + delay; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; }
        public void Stop() { playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    /// <summary>Emits nothing: isPlaying holds from Play until Stop, or for startDelay + duration when not looping.</summary>
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float emissionRate = 10f, startLifetime = 5f, startDelay, duration = 5f, startSize = 1f;
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public uint randomSeed;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        void Awake() { if (playOnAwake) Play(); }
        public bool isPlaying { get { return playing && (loop || Time.time - startedAt < startDelay + duration); } }
        public void Play() { if (!isPlaying) startedAt = Time.time; playing = true; }
        public void Stop() { playing = false; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public static Shader Find(string name) { if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name }; return s; }
    }

    public class Texture : Object { public int width = 256, height = 256; }
    public class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public bool loop, isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return props.TryGetValue("_MainTex", out object v) ? v as Texture : null; } set { props["_MainTex"] = value; } }
        public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
        public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
        public Color GetColor(string propertyName) { return props.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
        public float GetFloat(string propertyName) { return props.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool instanced;
        /// <summary>The renderer's own material: the shared one is copied on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!instanced) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    /// <summary>The state a layer is in; IsName takes "Layer.State" (or the bare state name).</summary>
    public struct AnimatorStateInfo
    {
        /// <summary>The state's name as the host played it (stand-in only).</summary>
        public string name;
        public float normalizedTime;
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(this.name) || name == null) return false;
            return this.name == name || (name.IndexOf('.') < 0 && this.name.EndsWith("." + name)) || name.EndsWith("." + this.name);
        }
    }

    /// <summary>
    /// Parameters and layer weights are stored; the controller asset is not here, so each layer is in
    /// the state the host plays: animator.Play("layerFull.noAction", 2). A layer never played is in no state.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, string> states = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, float> playedAt = new Dictionary<int, float>();
        public float speed = 1f;

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { return weights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f; }

        /// <summary>Host side: puts a layer (-1: layer 0) in the named state; normalizedTime then runs with the scaled time.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            if (layer < 0) layer = 0;
            states[layer] = stateName;
            playedAt[layer] = Time.time - normalizedTime;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!states.TryGetValue(layerIndex, out string s)) return new AnimatorStateInfo { name = "" };
            return new AnimatorStateInfo { name = s, normalizedTime = (Time.time - playedAt[layerIndex]) * speed };
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool loop;
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>Legacy animation: clips (set by the host) play by name for their length, or loop.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public bool playAutomatically = true;
        [NonSerialized] AnimationClip current;
        [NonSerialized] float time;

        void Awake() { if (playAutomatically && clip != null) Play(); }
        void Update()
        {
            if (current == null) return;
            time += Time.deltaTime;
            if (time >= current.length && !current.loop) current = null;
        }
        public bool isPlaying { get { return current != null; } }
        public bool IsPlaying(string name) { return current != null && current.name == name; }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationClip c = clip != null && clip.name == animation ? clip : Array.Find(clips, x => x != null && x.name == animation);
            if (c == null) return false;
            current = c;
            time = 0f;
            return true;
        }
        public void Stop() { current = null; }
    }
}
