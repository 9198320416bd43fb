/*
 * Moves its object to a random point inside a box collider's volume, first in Awake and then
 * whenever game time passes the next scheduled moment. Each wait is drawn between delayFrom and
 * delayTo seconds.
 */
using UnityEngine;

namespace Gameplay {

	public class RandomizePositionPeriodicalyBehaviour : MonoBehaviour {

		public float delayFrom = 1f;
		public float delayTo = 5f;

		public BoxCollider randomPositionBox;

		private float nextTeleportTime;

		void Awake() {
			Teleport();
		}

		void FixedUpdate() {
			if (Time.time > nextTeleportTime) {
				Teleport();
			}
		}

		private void Teleport() {
			// The next time is scheduled even without a box, so the timer keeps running while the
			// object stays put.
			nextTeleportTime = Time.time + UnityEngine.Random.Range(delayFrom, delayTo);
			if (randomPositionBox != null) {
				transform.position = RandomPositionFromBoxCollider(randomPositionBox);
			}
		}

		private Vector3 RandomPositionFromBoxCollider(BoxCollider box) {
			// Picks a uniform point within the box's size around its center in local space;
			// TransformPoint then applies the box's position, rotation and scale.
			Vector3 localBoxPoint = box.center + new Vector3(UnityEngine.Random.Range(-box.size.x / 2, box.size.x / 2), UnityEngine.Random.Range(-box.size.y / 2, box.size.y / 2), UnityEngine.Random.Range(-box.size.z / 2, box.size.z / 2));
			return box.transform.TransformPoint(localBoxPoint);
		}

	}
}
