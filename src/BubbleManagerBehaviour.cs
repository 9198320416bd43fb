/*
 * Cycles each configured particle system between a burst of random length and a pause of random
 * length, the two per-entry timers handing control to each other inside Update. Each length comes
 * from Mathf.Lerp with Random.value, a uniform pick between min and max: min 2, max 4 and a roll
 * of 0.25 give 2.5 seconds.
 */
using UnityEngine;

public class BubbleManagerBehaviour : MonoBehaviour
{
    [System.Serializable]
    public class BubblesInfo
    {
        public ParticleSystem particles;

        public float minDuration;
        public float maxDuration;
        public float minCooldown;
        public float maxCooldown;

        float durationTimer;
        float cooldownTimer;

        public float GetDurationTimer() { return durationTimer; }
        public void SetDurationTimer(float t) { durationTimer = t; }
        public float GetCooldownTimer() { return cooldownTimer; }
        public void SetCooldownTimer(float t) { cooldownTimer = t; }
    }
    
    public BubblesInfo[] bubblesArray;

    void Awake()
    {
        foreach (var info in bubblesArray)
        {
            // Each entry starts in a pause, with a random cooldown before its first burst and no
            // duration left.
            info.SetCooldownTimer(Mathf.Lerp(info.minCooldown, info.maxCooldown, Random.value));
            info.SetDurationTimer(0.0f);
        }
    }

    void Update()
    {
        foreach (var info in bubblesArray)
        {
            if (info.GetCooldownTimer() <= 0.0f)
            {
                if (!info.particles.isPlaying)
                {
                    info.particles.Play();
                    // The fresh positive duration makes the stop block below skip this frame.
                    info.SetDurationTimer(Mathf.Lerp(info.minDuration, info.maxDuration, Random.value));
                }
                else
                {
                    info.SetDurationTimer(info.GetDurationTimer() - Time.deltaTime);
                }
            }

            if (info.GetDurationTimer() <= 0.0f)
            {
                if (info.particles.isPlaying)
                {
                    info.particles.Stop();
                    // A new random cooldown is rolled only at the moment of stopping, so each
                    // pause gets its own length.
                    info.SetCooldownTimer(Mathf.Lerp(info.minCooldown, info.maxCooldown, Random.value));
                }
                else
                {
                    info.SetCooldownTimer(info.GetCooldownTimer() - Time.deltaTime);
                }
            }
        }
    }
}
