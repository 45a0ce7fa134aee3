// Stand-in for Unity's media components (UnityEngine), plain: no sound and no pixels. Clips have a
// name and a length; Animation plays them by time; AudioSource plays for the clip's length;
// renderers hold materials whose float properties can be set and read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Once;
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public WrapMode wrapMode = WrapMode.Default;
        public int layer;
        public float time;
        public bool enabled;

        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationState> states = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        /// <summary>Plays the clip and stops the others on its layer; a clip already playing keeps its time.</summary>
        public void CrossFade(string name)
        {
            AnimationState s = this[name];
            if (s == null)
            {
                Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
                return;
            }
            // Unlike Unity's CrossFade, which blends over a fade length of 0.3 seconds by default,
            // the other states on the layer stop at once here and their time resets to 0.
            foreach (AnimationState other in states)
                if (other != s && other.layer == s.layer) { other.enabled = false; other.time = 0; }
            s.enabled = true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states) { s.enabled = false; s.time = 0; }
        }

        internal override void Tick(float dt)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (AnimationState s in states)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? s.clip.wrapMode : s.wrapMode;
                if ((mode == WrapMode.Once || mode == WrapMode.Default) && s.time >= s.length)
                {
                    s.enabled = false;
                    s.time = 0;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        double startTime;
        bool playing;

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            playing = true;
            startTime = Engine.time + delay;
        }

        public void Stop() { playing = false; }

        /// <summary>From the start of play until the clip's length has passed.</summary>
        public bool isPlaying
        {
            get { return playing && clip != null && Engine.time >= startTime - 1e-6 && Engine.time < startTime + clip.length; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        internal Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public float GetFloat(string propertyName)
        {
            float v;
            return floats.TryGetValue(propertyName, out v) ? v : 0f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] shared = new Material[0];
        bool own;

        /// <summary>The renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!own)
                {
                    shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    own = true;
                }
                return shared;
            }
            set
            {
                shared = (Material[])value.Clone();
                own = false;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        double startTime;

        /// <summary>
        /// Aliveness here rests on duration alone, while Unity's IsAlive depends on whether
        /// particles remain or the system is still emitting.
        /// </summary>
        internal override void Activated() { startTime = Engine.time; }

        /// <summary>Alive until its duration has passed since it became active.</summary>
        public bool IsAlive() { return Engine.time - startTime < duration - 1e-6; }
    }

    public class Texture : Object { }

    /// <summary>No pixels: a named asset.</summary>
    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored, while a Unity Texture2D keeps them as its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is dropped, unlike Unity, where the created sprite keeps it.
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;
    }
}
