// Stand-in for the Unity engine's animation, particles, rendering, audio and UI components. There
// are no clips, meshes or pixels: an Animator keeps its triggers, a particle system has particles
// for its duration, a material keeps the values set on it, a sprite or clip is a blank
// placeholder with a name, and an AudioSource prints what it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        /// <summary>No animation clips here, so no transition is ever running.</summary>
        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] public readonly List<string> triggers = new List<string>();

        /// <summary>
        /// Triggers are only appended, in call order, and never consumed. Unity's Animator resets a
        /// trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        float playTime;
        bool played, playing;

        public void Play()
        {
            played = playing = true;
            playTime = Time.time;
        }

        public void Stop() { playing = false; }

        bool WithinDuration { get { return played && Time.time < playTime + duration; } }
        public bool isPlaying { get { return playing && (loop || WithinDuration); } }
        /// <summary>
        /// Reports a fixed 10 particles while playing or inside the duration after Play, and 0
        /// otherwise. Unity counts the particles that are actually alive.
        /// </summary>
        public int particleCount { get { return isPlaying || WithinDuration ? 10 : 0; } }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) { return floats.TryGetValue(property, out float f) ? f : 0f; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool instanced;

        /// <summary>As in Unity, the first read makes this renderer's own copy of a shared material.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = false;
            }
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        float startTime = float.NegativeInfinity;

        public bool isPlaying
        {
            // No sound is produced, so isPlaying is timed from Play: a 2 s clip at pitch 0.5 reads
            // as playing for 4 s of real time. Unity reports the source's actual playback state.
            get { return clip != null && Time.realtimeSinceStartup < startTime + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f); }
        }

        public void Play()
        {
            if (clip == null) return;
            startTime = Time.realtimeSinceStartup;
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "sound: {0} volume {1:0.00} pan {2:0.00} pitch {3:0.00}", clip.name, volume, panStereo, pitch));
        }

        public void Stop() { startTime = float.NegativeInfinity; }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
