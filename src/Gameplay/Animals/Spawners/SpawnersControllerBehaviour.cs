/*
 * Switches the child animal spawners between three modes: all off after a restart, normal
 * spawning, and a timed stampede in which only the assigned stampede spawners run. Awake restarts,
 * so nothing spawns until StartSpawning is called, and FixedUpdate returns from a stampede to
 * normal spawning once its end time passes.
 */
using UnityEngine;

namespace Gameplay.Animals.Spawners
{
    public class SpawnersControllerBehaviour : MonoBehaviourSingleton<SpawnersControllerBehaviour>
    {
        public AnimalsSpawnerBehaviour[] stampedeSpawners;

        AnimalsSpawnerBehaviour[] allSpawners;

        bool stampedeActive;
        float stampedeEndTime;

        void Awake()
        {
            FullRestart();
        }

        public void FullRestart()
        {
            DeadAnimalsControllerBehaviour.get.DespawnAll();
            allSpawners = GetComponentsInChildren<AnimalsSpawnerBehaviour>();

            foreach (var spawner in allSpawners)
            {
                spawner.RestartAndDespawnAnimals();
            }

            AllSpawnersOff();
            stampedeActive = false;
        }

        public void StartSpawning()
        {
            SpawnersOnWithoutStampede();
        }

        public void PlayStampedeFor(float duration)
        {
            // A second call during a stampede only moves the end time to now plus the new
            // duration, which can also shorten it.
            if (!stampedeActive)
                SpawnersOffWithStampede();
            stampedeEndTime = Time.time + duration;
            stampedeActive = true;
        }

        void FixedUpdate()
        {
            // Time.time is scaled time, so a slowed time scale stretches the stampede in real
            // seconds.
            if (Time.time > stampedeEndTime && stampedeActive)
            {
                stampedeActive = false;
                SpawnersOnWithoutStampede();
            }
        }

        void SpawnersOffWithStampede()
        {
            foreach (var spawner in allSpawners)
            {
                spawner.enabled = false;
            }

            // Enabling after the blanket disable keeps stampede spawners on even if they are also
            // children in allSpawners; SpawnersOnWithoutStampede uses the opposite order, so there
            // they end off.
            foreach (var stampedeSpawner in stampedeSpawners)
            {
                stampedeSpawner.enabled = true;
            }
        }

        void SpawnersOnWithoutStampede()
        {
            foreach (var spawner in allSpawners)
            {
                spawner.enabled = true;
            }

            foreach (var stampedeSpawner in stampedeSpawners)
            {
                stampedeSpawner.enabled = false;
            }
        }

        void AllSpawnersOff()
        {
            foreach (var spawner in allSpawners)
            {
                spawner.enabled = false;
            }
        }
    }

}
