using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Plays its sound config; meant to be called from animation events or other behaviours.
    /// </summary>
    public class PlaySoundFromAnimationBehaviour : MonoBehaviour
    {
        public SoundConfig soundConfig = new SoundConfig();

        // Candidates for PlayWithRandomClip.
        public AudioClip[] clips;

        public void Play()
        {
            SoundsManagerBehaviour.get.PlaySound(soundConfig);
        }

        public void PlayWithRandomClip()
        {
            if (clips != null && clips.Length > 0)
            {
                soundConfig.clip = clips[Random.Range(0, clips.Length)];
            }
            else
            {
                Debug.LogWarning("No clips to pick from on " + name);
            }

            Play();
        }
    }
}
