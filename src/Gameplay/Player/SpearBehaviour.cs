/*
 * Moves a fired spear in a straight line from its launch position toward the shot's target over a
 * fixed travel time, stepping in FixedUpdate. On arrival it parents itself to the target animal
 * and kills it, or stops its particles on a miss. It then plans its own despawn after the
 * configured bubbles duration. Initialize resets it after spawning, and ShootAt sets all travel
 * state before flight.
 */
using UnityEngine;

using Gameplay.Animals;

namespace Gameplay.Player {
	public class SpearBehaviour : MonoBehaviour {

		public ParticleSystem particles;

		private bool isFired;

		private float spearTravelTime;
		private float currentTravelTime;
		private Vector3 originalPosition;
		private Vector3 travelVector;
		private AnimalBehaviour targetAnimal;

		public void Initialize() {
			particles.Stop();
			isFired = false;
		}

		void FixedUpdate() {
			if (isFired) {
				if (currentTravelTime >= spearTravelTime) {
					isFired = false;
					if (targetAnimal != null) {
						transform.SetParent(targetAnimal.transform);
						targetAnimal.Die(travelVector.normalized, 0.25f);
					} else {
						particles.Stop();
					}
					RealtimeDelayDelegator.get.Plan(GlobalConfigurationBehaviour.get.bubblesAfterFishDeathDuration, Despawn);
				} else {
					// Position follows the elapsed fraction of travel time, e.g. 0.1 of 0.2
					// seconds puts it halfway along travelVector.
					transform.position = originalPosition + travelVector * (currentTravelTime / spearTravelTime);
					currentTravelTime += Time.deltaTime;
				}
			}
		}

		public void ShootAt(ShotInfo shotInfo, float travelTime) {
			spearTravelTime = travelTime;
			currentTravelTime = 0f;
			transform.LookAt(shotInfo.targetPoint);
			transform.Rotate(new Vector3(90, 0, 0));
			originalPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			targetAnimal = shotInfo.animalHit;
			// The flight starts from wherever the spear is when fired, not from the weapon's spawn
			// point.
			travelVector = shotInfo.targetPoint - originalPosition;
			particles.Play();
			isFired = true;
		}

		private void Despawn() {
			if (particles != null) {
				particles.Stop();
			}
			gameObject.Despawn();
		}

	}
}
