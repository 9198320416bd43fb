/*
 * Holds tuning values for misc gameplay, animals, powerups, weapon and audio as serialized fields
 * on one singleton component, grouped under Inspector headers. It has no logic of its own; other
 * code reads these fields.
 */
using UnityEngine;

namespace Gameplay
{
    public class GlobalConfigurationBehaviour : MonoBehaviourSingleton<GlobalConfigurationBehaviour>
    {
        [Header("Misc")]
        public int locationIndexToLoad = 0;
        /// <summary>
        /// Its layout comes from TimeManagerBehaviour.TimeScaleMultiplierInfo, so that type's
        /// serialized fields show up here in the Inspector.
        /// </summary>
        public TimeManagerBehaviour.TimeScaleMultiplierInfo angryAnimalsTimeMultiplierConfiguration;
        public float tooMuchTimeOnAdsDownload = 9.0f;
        public float bubblesAfterFishDeathDuration = 3.0f;

        [Header("Animals")]
        public float animalLocalScaleMaxSubtraction = 0.5f;
        public float animalLocalScaleMaxAddition = 0.5f;
        public float animalBaseSpeedMin = 10.0f;
        public float animalBaseSpeedMax = 15.0f;
        public float animalUpSpeedMultiplier = 0.75f;
        public float animalDownSpeedMultiplier = 0.75f;
        public float animalBlowPowerBase = 1.2f;
        public float animalBlowPowerFrom = 25.0f;
        public float animalBlowPowerTo = 50.0f;
        public float animalDieDelay = 0.25f;
        /// <summary>
        /// Unsigned, so a negative limit cannot be entered.
        /// </summary>
        public uint maxDeadAnimals = 10;
        public float animalParticlesMinDistanceFromPlayer = 8.0f;
        
        public float angryAnimalsDistanceToSlowMo = 8.0f;
        public float angryAnimalsDistanceToDie = 3.0f;
        public float animalDieSoundLinearMaxDistance = 50.0f;
        public float animalDieSoundRandomChance = 0.75f;

        [Header("Powerups")]
        public Color powerupStampedeOutlineColor = Color.green;
        /// <summary>
        /// Range only limits the Inspector slider; a value assigned from code is not clamped.
        /// </summary>
        [Range(0.001f, 0.03f)]
        public float powerupOutlineWidth = 0.02f;
        public float powerupStampedeSinusMultiplier = 2.0f;
        public float powerupStampedeSinusLength = 1.0f;
        public float powerupStampedeDuration = 8.5f;
        public float powerupStampedeSpawnDuration = 5;

        /// <summary>
        /// As with the outline width, the 0 to 1 range on the next field binds only the Inspector
        /// slider.
        /// </summary>
        [Header("Weapon")]
        [Range(0.0f, 1.0f)]
        public float weaponRotationFactor = 0.5f;
        public float weaponRotationDuration = 0.5f;
        public float weaponAnimatorSpeed = 3.0f;
        public float weaponAutomaticShootDelay = 0.25f;
        public float casualModeReloadMultiplier = 3.0f;

        [Header("Audio")]
        public float audioTimeScaleToPitchMin = 0.65f;
    }
}
