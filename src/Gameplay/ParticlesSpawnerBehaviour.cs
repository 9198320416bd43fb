/*
 * Spawns named particle prefabs at a transform, lets each new system follow that transform for its
 * duration, and destroys it once it is both past its duration and empty. Prefabs are looked up by
 * GameObject name in particlesPrefabs and cached in a dictionary; spawned systems are tracked in a
 * list that FixedUpdate walks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gameplay
{
    public class ParticlesSpawnerBehaviour : MonoBehaviourSingleton<ParticlesSpawnerBehaviour>
    {
        public List<GameObject> particlesPrefabs = new List<GameObject>();

        Dictionary<string, GameObject> particlesNameToPrefab = new Dictionary<string, GameObject>();

        List<SpawnedParticlesInfo> spawnedParticlesInfos = new List<SpawnedParticlesInfo>();

        public void SpawnParticles(string particlesName, Transform parent)
        {
            GameObject particlesPrefab;

            //try return cached prefab
            if (!particlesNameToPrefab.TryGetValue(particlesName, out particlesPrefab))
            {
                //get prefab and cache it
                foreach (var prefab in particlesPrefabs)
                {
                    // The first prefab whose name matches wins and later duplicates are never
                    // reached. A name with no match is not cached, so every call with it rescans
                    // the list and logs an error.
                    if (prefab.name == particlesName)
                    {
                        particlesPrefab = prefab;
                        particlesNameToPrefab.Add(particlesName, particlesPrefab);
                        break; //found - break
                    }
                }
            }

            if (particlesPrefab == null)
            {
                Debug.LogError("There's no particles prefab named: " + particlesName + "!");
                return;
            }

            ParticleSystem particles = Instantiate(particlesPrefab).GetComponent<ParticleSystem>();
            particles.transform.position = parent.transform.position;
            particles.transform.rotation = parent.transform.rotation;
            // Reparenting under the spawner with world position kept means the effect outlives the
            // parent and only follows its position, not its rotation, through FixedUpdate.
            particles.transform.SetParent(transform, true);
            particles.Play();

            spawnedParticlesInfos.Add(new SpawnedParticlesInfo() { followTransform = parent, followTransformDuration = particles.duration, startTime = Time.time, system = particles });
        }

        void FixedUpdate()
        {
            // i advances only when an element stays; after RemoveAt the next element has shifted
            // into slot i.
            for(int i = 0; i < spawnedParticlesInfos.Count; )
            {
                var info = spawnedParticlesInfos[i];

                //destroy partilces with 0 particle count and that has exceeded its duration
                if(info.system.particleCount == 0 && Time.time > info.startTime + info.system.duration)
                {
                    Destroy(info.system.gameObject);
                    spawnedParticlesInfos.RemoveAt(i);
                }

                else
                {
                    //move to transform's position
                    if(info.followTransform != null && Time.time < info.startTime + info.followTransformDuration)
                    {
                        // A system started at 10.0 with duration 2 follows until 12.0. The null
                        // check also catches a destroyed parent, since Unity's overloaded ==
                        // reports destroyed objects as null.
                        info.system.transform.position = info.followTransform.position;
                    }
                    
                    //move to next element
                    ++i;
                }
            }
        }

        struct SpawnedParticlesInfo
        {
            public Transform followTransform; //transform will be allocated to its position
            public float followTransformDuration; //for what time will the particles follow followTransform
            public float startTime;
            public ParticleSystem system;
        }
    }
}
