/*
 * Handles the player's touch input each frame while alive, aiming the camera and weapon at the
 * FakeWall layer and firing spears at animals. UpdateInput polls GameInput, aims with
 * ShootingController.WeaponRotationTest, and on a touch's first frame asks the current weapon to
 * shoot. Only when the weapon accepts does it play effects and call Shoot, which turns the hit
 * test into a ShotInfo for the weapon's spear. In survive mode, kills are counted in SessionInfo
 * and pushed to the gameplay UI state. After Die, input stays off until
 * InitializeWithPositionAndRotationFrom runs again.
 */
using Audio;

using UnityEngine;

using Gameplay.Animals.Spawners;
using GameUI.States;

namespace Gameplay.Player {
	public class PlayerBehaviour : MonoBehaviourSingleton<PlayerBehaviour> {

		public CameraModifiersBehaviour cameraModifiers;
		public WeaponLoaderBehaviour weaponController;
		public Transform angryAnimalsDestinationTransform;

		private bool alive = true;

		public Vector3 angryAnimalsDestinationPosition {
			get {
				return angryAnimalsDestinationTransform.position;
			}
		}

		public bool isAlive {
			get {
				return alive;
			}
		}

		/// <summary>
		/// Copies the origin's horizontal position and rotation but keeps the player's own height.
		/// The camera's base rotation comes from the result, so later aim turns are relative to it.
		/// It then restarts spawning, equips the "Speargun", resets the gameplay state and marks
		/// the player alive.
		/// </summary>
		public void InitializeWithPositionAndRotationFrom(Transform origin) {
			transform.position = new Vector3(origin.position.x, transform.position.y, origin.position.z);
			transform.rotation = origin.rotation;
			cameraModifiers.SetBaseRotation(transform.rotation);

			SpawnersControllerBehaviour.get.FullRestart();
			SpawnersControllerBehaviour.get.StartSpawning();
			weaponController.SetWeaponWithName("Speargun");
			StateMachine.get.GetCurrentStateAs<GameplayStateBehaviour>().Reset();
			alive = true;
		}

		/// <summary>
		/// Clearing alive stops Update from polling input until the next initialization.
		/// </summary>
		public void Die() {
			StateMachine.get.ChangeStateTo("Game Over", null);
			alive = false;
		}

		void Update() {
			if (isAlive) {
				UpdateInput();
			}
		}

		private void UpdateInput() {
			GameInput.get.Update();
			if (GameInput.get.started || GameInput.get.holding) {
				// Aiming and firing need both the gameplay state and that state's approval of the
				// touch position through CheckIfCanShootOver.
				if (IsCorrectState()) {
					ShootingController.WeaponTestResult testResult = ShootingController.WeaponRotationTest(transform.position, GameInput.get.position);
					if (testResult != null) {
						cameraModifiers.RotateTowardsHitPoint(testResult.fakeHitPoint);
					}
					// The hold shake, which nothing started, runs while a touch is held past its first frame.
					if (!GameInput.get.started) cameraModifiers.holdScreenShakeModifier.StartShake();
					// testResult may be null here when the ray misses the FakeWall layer;
					// ShowShootAnimations then leaves the weapon's aim as it is.
					if (GameInput.get.started && weaponController.currentWeaponBehaviour.TryToShoot()) {
						// Reached only on a touch's first frame with the weapon not reloading.
						// TryToShoot has already started the reload, so holding the touch cannot
						// fire again.
						ShowShootAnimations(testResult);
						Shoot();
					}
				}
			}
		}

		private bool IsCorrectState() {
			return StateMachine.get.CurrentStateIs<GameplayStateBehaviour>()
				&& StateMachine.get.GetCurrentStateAs<GameplayStateBehaviour>().CheckIfCanShootOver(GameInput.get.position);
		}

		private void ShowShootAnimations(ShootingController.WeaponTestResult result) {
			cameraModifiers.ShotShake();
			weaponController.weaponAnimator.ShootEffect();
			if (result != null)
				weaponController.weaponAnimator.RotateTowards(result.fakeHitPoint);
		}

		/// <summary>
		/// The spear is launched with the result even on a miss; only a hit in SURVIVE mode
		/// increments animalsKilled and refreshes the points text.
		/// </summary>
		private void Shoot() {
			ShotInfo shootingResults = ShootingController.Shoot(transform.position, GameInput.get.position);
			weaponController.currentWeaponBehaviour.ShootSpearAt(shootingResults);
			if (shootingResults.isAnimalHit && SessionInfo.gameMode == SessionInfo.GameMode.SURVIVE) {
				++SessionInfo.animalsKilled;
				StateMachine.get.GetCurrentStateAs<GameplayStateBehaviour>().SetPointsCount(SessionInfo.animalsKilled);
				StateMachine.get.GetCurrentStateAs<GameplayStateBehaviour>().BumpPointsText();
			}
		}

	}

	public static class ShootingController {
		private const float MAX_DISTANCE = 9999f;
		private const float SPEAR_MISS_RANGE = 100f;

		/// <summary>
		/// A hit counts only if the chosen collider's parent AnimalBehaviour accepts GotShot.
		/// Otherwise the target is 100 units from the player along the ray, e.g. player at the
		/// origin with ray direction (0,0,1) gives (0,0,100).
		/// </summary>
		public static ShotInfo Shoot(Vector3 playerPosition, Vector2 cameraPoint) {
			Ray ray = GetRay(cameraPoint);
			Collider hitCollider = GetHitAnimalCollider(ray, playerPosition, cameraPoint);
			if (hitCollider != null) {
				Gameplay.Animals.AnimalBehaviour animalBehaviour = hitCollider.GetComponentInParent<Gameplay.Animals.AnimalBehaviour>();
				if (animalBehaviour != null && animalBehaviour.GotShot()) {
					return new ShotInfo(true, animalBehaviour, animalBehaviour.transform.position);
				}
			}

			return new ShotInfo(false, null, playerPosition + ray.direction.normalized * SPEAR_MISS_RANGE);
		}

		/// <summary>
		/// Moving the origin 100 units back along the direction lets the cast also cross colliders
		/// lying between that point and the camera.
		/// </summary>
		private static Ray GetRay(Vector2 cameraPoint) {
			Ray ray = Camera.main.ScreenPointToRay(cameraPoint);
			ray.origin -= ray.direction * SPEAR_MISS_RANGE;
			return ray;
		}

		/// <summary>
		/// Collects every Animal-layer hit rather than the first and lets GetBestHit choose. If no
		/// hit is shootable, GetBestHit falls back to index 0, which fails the CanBeShot check here
		/// and yields null.
		/// </summary>
		private static Collider GetHitAnimalCollider(Ray ray, Vector3 playerPosition, Vector2 cameraPoint) {
			int combinedMask = LayerMask.GetMask("Animal");
			RaycastHit[] hitInfo = Physics.RaycastAll(ray, MAX_DISTANCE, combinedMask);
			if (hitInfo != null && hitInfo.Length > 0) {
				RaycastHit correctedHit = GetBestHit(hitInfo, playerPosition, cameraPoint);
				if (correctedHit.collider.GetComponentInParent<Gameplay.Animals.AnimalBehaviour>().CanBeShot()) {
					return correctedHit.collider;
				}
			}

			return null;
		}

		/// <summary>
		/// Scores each shootable hit by the screen distance in pixels between the touch and the
		/// collider's projected position; the lowest score wins. An angry animal closer to the
		/// player than the current best gets 1000 subtracted. For example, a calm animal 30 px away
		/// is beaten by a later angry one 200 px away (score -800), because the check compares
		/// against the best kept so far, so hit order matters.
		/// </summary>
		private static RaycastHit GetBestHit(RaycastHit[] hitInfo, Vector3 playerPosition, Vector2 cameraPoint) {
			float closestDistance = MAX_DISTANCE;
			float closestAbsoluteDistance = MAX_DISTANCE;
			int closestIndex = 0;
			for (int i = 0; i < hitInfo.Length; i++) {
				Collider hitCollider = hitInfo[i].collider;
				Gameplay.Animals.AnimalBehaviour hitBehaviour = hitCollider.GetComponentInParent<Gameplay.Animals.AnimalBehaviour>();
				if (!hitBehaviour.CanBeShot())
					continue;

				// WorldToScreenPoint's depth is dropped by the conversion to Vector2, so only
				// on-screen offset counts.
				float distance = Vector2.Distance(cameraPoint, Camera.main.WorldToScreenPoint(hitCollider.transform.position));
				float absoluteDistance = Vector3.Distance(playerPosition, hitCollider.transform.position);

				if (hitBehaviour is Gameplay.Animals.AngryAnimalBehaviour && absoluteDistance < closestAbsoluteDistance) {
					distance -= 1000;
				}

				if (distance < closestDistance) {
					closestDistance = distance;
					closestAbsoluteDistance = absoluteDistance;
					closestIndex = i;
				}
			}

			return hitInfo[closestIndex];
		}

		/// <summary>
		/// Casts from the camera without the origin shift, against FakeWall only, and returns the
		/// first hit point or null when nothing is hit.
		/// </summary>
		public static WeaponTestResult WeaponRotationTest(Vector3 playerPosition, Vector2 cameraPoint) {
			int decorGeometryMask = LayerMask.GetMask("FakeWall");

			Ray ray = Camera.main.ScreenPointToRay(cameraPoint);
			RaycastHit decorHit;
			if (Physics.Raycast(ray, out decorHit, MAX_DISTANCE, decorGeometryMask)) {
				WeaponTestResult result = new WeaponTestResult();
				result.fakeHitPoint = decorHit.point;
				return result;
			} else {
				return null;
			}
		}

		public class WeaponTestResult {
			public Vector3 fakeHitPoint;
		}

	}

	/// <summary>
	/// targetPoint is the hit animal's position, or the miss point 100 units out along the ray.
	/// </summary>
	public class ShotInfo {

		public bool isAnimalHit;
		public Gameplay.Animals.AnimalBehaviour animalHit;
		public Vector3 targetPoint;

		public ShotInfo(bool isHit, Gameplay.Animals.AnimalBehaviour animal, Vector3 point) {
			isAnimalHit = isHit;
			animalHit = animal;
			targetPoint = point;
		}
	}


}
