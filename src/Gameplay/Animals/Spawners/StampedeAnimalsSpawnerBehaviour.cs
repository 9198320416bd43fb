/*
 * Spawns animals at a random point in one box collider and sends them along a sinusoidal path to a
 * random point in the opposite box. The direction is rolled once per enable, so every animal
 * spawned during one enabled stretch crosses the same way.
 */
using UnityEngine;

namespace Gameplay.Animals.Spawners
{
    public class StampedeAnimalsSpawnerBehaviour : AnimalsSpawnerBehaviour
    {
        public BoxCollider spawnLeftCollider;
        public BoxCollider spawnRightCollider;
        bool leftToRight = true;

        void OnEnable()
        {
            // Random.value lies in [0, 1], so each direction comes up about half the time.
            leftToRight = Random.value <= 0.5f;
        }

        protected override bool CanSpawn()
        {
            return true;
        }

        protected override void AfterSpawn(AnimalBehaviour behaviour)
        {
            Vector3 startPosition = RandomStartPosition();
            Vector3 endPosition = RandomTargetPosition();
            behaviour.transform.position = startPosition;

            var pathCalculator = new PathCalculators.SinusoidalPathCalculator(startPosition, endPosition);
            behaviour.Initialize(pathCalculator);
        }

        Vector3 RandomStartPosition()
        {
            if (leftToRight)
                return RandomPositionFromBoxCollider(spawnLeftCollider);
            else
                return RandomPositionFromBoxCollider(spawnRightCollider);
        }

        Vector3 RandomTargetPosition()
        {
            if (leftToRight)
                return RandomPositionFromBoxCollider(spawnRightCollider);
            else
                return RandomPositionFromBoxCollider(spawnLeftCollider);
        }

        Vector3 RandomPositionFromBoxCollider(BoxCollider box)
        {
            // The offset is a uniform point inside the box in the collider's local space, and
            // TransformPoint applies the collider transform's position, rotation and scale. A box
            // of size (4, 2, 0) gives x in [-2, 2] and y in [-1, 1] around the center.
            Vector3 sizeOffset = new Vector3(Random.Range(-box.size.x / 2.0f, box.size.x / 2.0f),
                                             Random.Range(-box.size.y / 2.0f, box.size.y / 2.0f),
                                             Random.Range(-box.size.z / 2.0f, box.size.z / 2.0f));

            return box.transform.TransformPoint(box.center + sizeOffset);
        }
    }
}
