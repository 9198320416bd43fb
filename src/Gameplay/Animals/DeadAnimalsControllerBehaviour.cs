/*
 * Handles the bodies of killed animals in two stages. Falling animals registered by Die are slowed
 * and checked against the terrain each fixed step until they land, then kept as landed dead
 * animals. RegisterDeadAnimal caps the combined count at maxDeadAnimals by despawning the oldest
 * entries, landed ones first. Coroutines disable each animator after its dying duration and again
 * half a second after landing. DespawnAll clears both lists and stops those coroutines.
 */
using Gameplay.Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Animals
{
	public class DeadAnimalsControllerBehaviour :
		MonoBehaviourSingleton<DeadAnimalsControllerBehaviour>
	{
		/// <summary>
		/// Raycasts start this far above the animal and reach twice as far down, so terrain up to
		/// 999 units above or below it is found.
		/// </summary>
		private const int HEIGHT_ABOVE_TERRAIN = 999;

		private int terrainLayerMask;

		private Vector3 aboveTerrainVector;

		private List<DeadAnimalInfo>
			fallingAnimals = new List<DeadAnimalInfo> ();

		private List<GameObject> deadAnimals = new List<GameObject> ();

		public struct DeadAnimalInfo
		{
			public GameObject animal;
			public Animator animator;
			public Rigidbody body;
			public float startFallingAtTime;
			public float registerTime;
			public float dyingDuration;
			public float baseAnimatorSpeed;
		}

		public void RegisterDeadAnimal (DeadAnimalInfo info)
		{
			StartCoroutine (StopAnimatorAfter (info.animator,
				info.dyingDuration));
			fallingAnimals.Add (info);
			// With a limit of 5, three landed and three falling bodies, the oldest landed one is
			// removed; falling ones are removed only when no landed ones remain.
			while (fallingAnimals.Count + deadAnimals.Count >
				GlobalConfigurationBehaviour.get.maxDeadAnimals) {
				if (deadAnimals.Count > 0) {
					// An entry may already be destroyed, and it is still removed from the list.
					if (deadAnimals [0] != null) {
						UnitySpawningExtensions.Despawn (deadAnimals [0]);
					}
					deadAnimals.RemoveAt (0);
				} else if (fallingAnimals.Count > 0) {
					DeadAnimalInfo animalInfo = fallingAnimals [0];
					if (animalInfo.animal != null) {
						UnitySpawningExtensions.Despawn (fallingAnimals [0].animal);
					}
					fallingAnimals.RemoveAt (0);
				}
			}
		}

		public void DespawnAll ()
		{
			foreach (DeadAnimalInfo info in fallingAnimals) {
				UnitySpawningExtensions.Despawn (info.animal);
			}
			foreach (GameObject animal in deadAnimals) {
				UnitySpawningExtensions.Despawn (animal);
			}
			// A despawned body may come back as a live animal, so nothing here may act on it again.
			fallingAnimals.Clear ();
			deadAnimals.Clear ();
			StopAllCoroutines ();
		}

		private void Awake ()
		{
			terrainLayerMask = LayerMask.GetMask ("Terrain");
			aboveTerrainVector = Vector3.up * HEIGHT_ABOVE_TERRAIN;
		}

		private void FixedUpdate ()
		{
			// The index advances only when the current entry stays, because RemoveAt shifts the
			// next entry into slot i.
			int i = 0;
			while (i < fallingAnimals.Count) {
				DeadAnimalInfo info = fallingAnimals [i];
				if (info.animal == null) {
					fallingAnimals.RemoveAt (i);
				} else if (Time.time < info.startFallingAtTime) {
					++i;
				} else {
					// While the animator runs, its speed is reduced by the eased fraction of its
					// base speed, clamped at zero, and drag is set to the ease-out value. Both are
					// timed from registration rather than from the start of the fall.
					if (info.animator.enabled) {
						info.animator.speed = Mathf.Max (0, info.baseAnimatorSpeed - Easing
							.ease(Easing.EasingType.EASE_IN, Time.time - info.registerTime, info.dyingDuration) * info.baseAnimatorSpeed);
						info.body.drag = Easing
							.ease (Easing.EasingType.EASE_OUT, Time.time -
						info.registerTime, info.dyingDuration);
					}
					Vector3 pos = info.animal.transform.position;
					Vector3 raycastFrom = aboveTerrainVector + pos;
					RaycastHit hit;
					if (Physics.Raycast (raycastFrom, Vector3.down,
						out hit,
						HEIGHT_ABOVE_TERRAIN * 2f, terrainLayerMask)) {
						// Landing is detected once the terrain surface is above the animal; the
						// body is snapped onto it, made kinematic and leveled to keep only its
						// yaw.
						if (hit.point.y > pos.y) {
							info.body.MovePosition (new Vector3 (pos.x,
								hit.point.y, pos.z));
							info.body.useGravity = false;
							info.body.isKinematic = true;
							info.animal.transform.eulerAngles =
								new Vector3 (0f, info.animal.transform.eulerAngles.y, 0f);
							StartCoroutine (StopAnimatorAfter (info.animator, 0.5f));
							deadAnimals.Add (info.animal);
							fallingAnimals.RemoveAt (i);
						} else {
							++i;
						}
					} else {
						// With no terrain below, the body is destroyed only while the player is
						// higher than this controller; otherwise it keeps falling and is checked
						// again next step.
						if (PlayerBehaviour.get.transform.position.y >
							transform.position.y) {
							Destroy (info.animal);
							fallingAnimals.RemoveAt (i);
						} else {
							++i;
						}
					}
				}
			}
		}

		private IEnumerator StopAnimatorAfter (Animator animator,
			float duration)
		{
			yield return new WaitForSeconds (duration);
			// Covers animators destroyed during the wait.
			if (animator != null) {
				animator.enabled = false;
			}
		}
	}
}
