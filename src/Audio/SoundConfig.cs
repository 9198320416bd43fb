using System;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// A clip with its volume, pitch and stereo pan. The distance calculation scales the played
    /// volume (currentVolume) and leaves volume itself as the top.
    /// </summary>
    [Serializable]
    public class SoundConfig
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        [Range(-1f, 1f)]
        public float pan;

        // Set by CalculateVolumeFromDistanceLinear; until then the sound plays at full volume.
        private bool hasDistanceFactor;
        private float distanceFactor;

        public float currentVolume
        {
            get { return hasDistanceFactor ? volume * distanceFactor : volume; }
        }

        /// <summary>
        /// Full volume at the main camera, falling linearly to 0 at maxDistance from it.
        /// </summary>
        public void CalculateVolumeFromDistanceLinear(Vector3 position, float maxDistance)
        {
            float distance = Vector3.Distance(Camera.main.transform.position, position);
            distanceFactor = maxDistance > 0f ? Mathf.Clamp01(1f - distance / maxDistance) : 0f;
            hasDistanceFactor = true;
        }

        /// <summary>
        /// -1 fully left of the main camera, 1 fully right, 0 straight ahead or behind.
        /// </summary>
        public void CalculatePanStereoFromPosition(Vector3 position)
        {
            Transform camera = Camera.main.transform;
            Vector3 direction = (position - camera.position).normalized;
            pan = Vector3.Dot(direction, camera.right);
        }
    }
}
