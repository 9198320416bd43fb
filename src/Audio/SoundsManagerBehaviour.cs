/*
 * Plays each SoundConfig on a reusable AudioSource on the manager's own object. PlaySound takes a
 * source that is not playing, or adds one if none is free. It copies the clip, currentVolume, pan
 * and pitch times masterPitch, then starts it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Plays sound configs on a pool of AudioSources on this object; masterPitch scales every pitch
    /// (slow motion lowers it).
    /// </summary>
    public class SoundsManagerBehaviour : MonoBehaviourSingleton<SoundsManagerBehaviour>
    {
        /// <summary>
        /// Applied only when a sound starts, so a change leaves sounds already playing at their old
        /// pitch.
        /// </summary>
        public float masterPitch = 1f;

        private List<AudioSource> sources = new List<AudioSource>();

        public void PlaySound(SoundConfig config)
        {
            // A null config or one with no clip is ignored silently.
            if (config == null || config.clip == null)
            {
                return;
            }

            AudioSource source = GetFreeSource();
            source.clip = config.clip;
            source.volume = config.currentVolume;
            source.panStereo = config.pan;
            source.pitch = config.pitch * masterPitch;
            source.Play();
        }

        private AudioSource GetFreeSource()
        {
            foreach (AudioSource source in sources)
            {
                if (source != null && !source.isPlaying)
                {
                    return source;
                }
            }

            // The pool only grows: sources are reused once finished and are never removed.
            AudioSource added = gameObject.AddComponent<AudioSource>();
            sources.Add(added);
            return added;
        }
    }
}
