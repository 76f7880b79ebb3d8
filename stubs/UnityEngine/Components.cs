// Stand-in for Unity's built-in components and assets: sprites, renderers, text meshes, the camera,
// particle systems, legacy Animation, audio sources, materials. Nothing is drawn or heard; each keeps
// its settings. Animation clips have a length and an end event, and play at their speed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A blank asset that has only its name.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Shader : Object
    {
        public bool isSupported
        {
            // Always false here, whereas Unity answers whether the shader can run on the current
            // graphics hardware.
            get { return false; }
        }
    }

    public class Material : Object
    {
        public Shader shader;

        /// <summary>
        /// These setters drop the name and value, so nothing set here can be read back, whereas a
        /// Unity material keeps each property that is set on it.
        /// </summary>
        public void SetVector(string name, Vector4 value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void SetColor(string name, Color value)
        {
        }
    }

    public class RenderTexture : Object
    {
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing, so dest is left as it was, whereas Unity renders source through the
        /// material into dest.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();

        public float orthographicSize = 5f;
        public Color backgroundColor;

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return enabledCameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// Orthographic projection onto a screen of Screen.width by Screen.height pixels.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Neither the camera's rotation nor its viewport rect is applied here, unlike Unity,
            // and z is the plain world-space difference, which matches Unity's depth only for an
            // unrotated camera.
            Vector3 offset = position - transform.position;
            return new Vector3(
                Screen.width / 2f + offset.x / (orthographicSize * aspect) * Screen.width / 2f,
                Screen.height / 2f + offset.y / orthographicSize * Screen.height / 2f,
                offset.z);
        }

        internal override void EngineEnabled(bool on)
        {
            if (on)
            {
                enabledCameras.Add(this);
            }
            else
            {
                enabledCameras.Remove(this);
            }
        }
    }

    /// <summary>
    /// Plays when its object becomes active, if it plays on awake (Unity's default), and stops when
    /// the game stops it, its object turns off or, unless it loops, its duration ends.
    /// </summary>
    public class ParticleSystem : Component
    {
        [SerializeField] Color startColor = Color.white;
        [SerializeField] float radius = 1f;
        [SerializeField] float rateOverDistance;
        [SerializeField] bool playOnAwake = true;
        [SerializeField] bool loop = true;
        [SerializeField] float duration = 5f;
        bool playing;
        float playStart;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            get { return playing && gameObject.activeInHierarchy && (loop || Time.time - playStart < duration); }
        }

        public void Play()
        {
            playing = true;
            playStart = Time.time;
        }

        internal void Awaken()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Alive while it plays; nothing here emits particles that could outlive it.
        /// </summary>
        public bool IsAlive()
        {
            return isPlaying;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }

            public bool playOnAwake
            {
                set { system.playOnAwake = value; }
            }

            public bool loop
            {
                set { system.loop = value; }
            }

            public float duration
            {
                set { system.duration = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float radius
            {
                get { return system.radius; }
                set { system.radius = value; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float rateOverDistance
            {
                get { return system.rateOverDistance; }
                set { system.rateOverDistance = value; }
            }
        }
    }

    /// <summary>
    /// A clip of a given length; the method named by endEvent is sent to the object's scripts
    /// when forward playback reaches the end.
    /// </summary>
    public class AnimationClip : Object
    {
        public float length;
        public string endEvent;

        public AnimationClip()
        {
        }

        public AnimationClip(string name, float length, string endEvent = null)
        {
            this.name = name;
            this.length = length;
            this.endEvent = endEvent;
        }
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal bool playing;

        public float speed = 1f;
        public float time;

        public string name
        {
            get { return clip.name; }
        }

        public float length
        {
            get { return clip.length; }
        }

        /// <summary>
        /// True while the clip plays.
        /// </summary>
        public bool enabled
        {
            get { return playing; }
        }
    }

    /// <summary>
    /// Legacy Animation: playback advances in scaled time after Update. A clip that ends stops
    /// and rewinds to 0, as clips that play once do.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> active = new List<Animation>();

        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        Dictionary<string, AnimationState> states;

        public AnimationClip clip
        {
            get { return clips.FirstOrDefault(); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            // The shared clip itself is renamed, whereas Unity only gives the new state the name
            // newName; setting states to null rebuilds the table, which also resets the time,
            // speed and playing flag of every state, unlike Unity.
            clip.name = newName;
            clips.Add(clip);
            states = null;
        }

        Dictionary<string, AnimationState> stateTable
        {
            get
            {
                if (states == null)
                {
                    states = clips.ToDictionary(c => c.name, c => new AnimationState { clip = c });
                }
                return states;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return stateTable.TryGetValue(name, out state) ? state : null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return stateTable.Values.ToList().GetEnumerator();
        }

        public bool isPlaying
        {
            get { return stateTable.Values.Any(s => s.playing); }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in stateTable.Values)
            {
                other.playing = false;
            }
            state.playing = true;
            return true;
        }

        internal override void EngineEnabled(bool on)
        {
            if (on)
            {
                active.Add(this);
            }
            else
            {
                active.Remove(this);
            }
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animation animation in active.ToList())
            {
                if (animation.isDestroyed || animation.states == null)
                {
                    continue;
                }
                foreach (AnimationState state in animation.states.Values.Where(s => s.playing).ToList())
                {
                    state.time += state.speed * deltaTime;
                    if (state.speed > 0 && state.time >= state.length)
                    {
                        state.playing = false;
                        state.time = 0f;
                        if (!string.IsNullOrEmpty(state.clip.endEvent))
                        {
                            EngineLoop.SendToObject(animation.gameObject, state.clip.endEvent);
                        }
                    }
                    else if (state.speed < 0 && state.time <= 0f)
                    {
                        state.playing = false;
                        state.time = 0f;
                    }
                }
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float volume = 1f;
        bool playing;
        bool paused;

        public bool isPlaying
        {
            // Clips have no length here, so a source that is not looping stays playing until it is
            // stopped, whereas Unity's isPlaying turns false when the clip ends.
            get { return playing && !paused; }
        }

        public void Play()
        {
            playing = clip != null;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
