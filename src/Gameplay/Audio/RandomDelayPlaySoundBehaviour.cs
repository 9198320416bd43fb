/*
 * Plays a sound each time a random delay, drawn between delayFrom and delayTo, has passed since
 * the last playback, optionally moving the emitter to a random point in a box collider first.
 * FixedUpdate checks the deadline, and after each playback PlanNextPlaytime stamps the time and
 * rolls the next delay.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Gameplay.Audio
{
    public class RandomDelayPlaySoundBehaviour : global::Audio.PlaySoundFromAnimationBehaviour
    {
        public bool randomClip; //random audio from source or fixed

        //plays sound when random time between delayFrom and delayTo have passed
        public float delayFrom = 1.0f; //in seconds
        public float delayTo = 5.0f;
        public BoxCollider randomPositionFromBox; //teleport audio source to random point of this collider

        float currentDelay;
        float lastPlaytime;

        void Awake()
        {
            PlanNextPlaytime();
        }

        protected virtual void FixedUpdate()
        {
            //if time passed play sound and plan next playtime
            if (Time.time > lastPlaytime + currentDelay)
            {
                TeleportIfNeeded();
                PlaySetOrRandomClip();
                PlanNextPlaytime();
            }
        }

        void PlanNextPlaytime()
        {
            lastPlaytime = Time.time;
            RecalculateCurrentDelay();
        }

        /// <summary>
        /// Rerolls only the delay and keeps lastPlaytime, so a subclass that changes the bounds
        /// measures the new delay from the last playback, not from now. Bounds of float.MaxValue
        /// push the deadline out of reach, so nothing plays.
        /// </summary>
        protected void RecalculateCurrentDelay()
        {
            currentDelay = Random.Range(delayFrom, delayTo);
        }

        void TeleportIfNeeded()
        {
            if (randomPositionFromBox != null)
            {
                transform.position = RandomPositionFromBoxCollider(randomPositionFromBox);
                // The stereo pan is recomputed after the move so it matches the new position.
                soundConfig.CalculatePanStereoFromPosition(transform.position);
            }
        }

        Vector3 RandomPositionFromBoxCollider(BoxCollider box)
        {
            Vector3 sizeOffset = new Vector3(Random.Range(-box.size.x / 2.0f, box.size.x / 2.0f),
                                             Random.Range(-box.size.y / 2.0f, box.size.y / 2.0f),
                                             Random.Range(-box.size.z / 2.0f, box.size.z / 2.0f));

            return box.transform.TransformPoint(box.center + sizeOffset);
        }

        void PlaySetOrRandomClip()
        {
            if (randomClip)
            {
                PlayWithRandomClip();
            }

            else
            {
                Play();
            }
        }
    }
}
