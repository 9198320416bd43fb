/*
 * Follows a straight line from a start point to a target whose height oscillates as a sine of the
 * distance traveled. Wavelength and amplitude are read from the global configuration on every
 * sample. Each instance draws a random phase in its constructor, so animals with the same
 * endpoints move out of step. distance is the straight-line length, so the vertical wave does not
 * change when an animal stops.
 */
using UnityEngine;

namespace Gameplay.Animals.Spawners.PathCalculators
{
    public class SinusoidalPathCalculator : IPathCalculator
    {
        private Vector3 startPosition;
        private Vector3 targetPosition;
        private float randomOffset;
        private float distanceSum = 0;

        public SinusoidalPathCalculator(Vector3 start, Vector3 target)
        {
            startPosition = start;
            targetPosition = target;
            distanceSum = (targetPosition - startPosition).magnitude;
            randomOffset = Random.value * Mathf.PI * 2f;
        }

        public float distance
        {
            get
            {
                return distanceSum;
            }
        }

        public Vector3 GetPositionByDistance(float distance)
        {
            Vector3 normalized = (targetPosition - startPosition).normalized;
            Vector3 calculatedPosition = startPosition + normalized * distance;
            float sinusLength = GlobalConfigurationBehaviour.get.powerupStampedeSinusLength;
            float sinusMultiplier = GlobalConfigurationBehaviour.get.powerupStampedeSinusMultiplier;
            // Distance is wrapped to one wavelength and turned into an angle; for example, a
            // length of 4 and a distance of 5 give 1/4 of 2π, which is π/2, before the phase is
            // added.
            distance = Mathf.Repeat(distance, sinusLength) / sinusLength *
                (Mathf.PI * 2f);
            float sinus = sinusMultiplier *
                Mathf.Sin(distance + randomOffset);
            return calculatedPosition + Vector3.up * sinus;
        }
    }
}
