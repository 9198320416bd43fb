/*
 * Runs one weapon's fire-and-reload cycle. TryToShoot accepts a shot only when not reloading and
 * starts a reload at once, and ShootSpearAt releases the held spear. FixedUpdate advances reload
 * time, pulls the weapon back and forward along local Z, spawns a new spear halfway and reports
 * progress to the gameplay UI. It also rescales the animator speed against Time.timeScale, and
 * InstantReload skips the cycle when a weapon is selected.
 */
using UnityEngine;

namespace Gameplay.Player {
	public class WeaponBehaviour : MonoBehaviour {

		public string weaponName = "Shotgun";
		public float reloadTime = 1f;
		public float spearTravelTime = 0.2f;

		public AudioClip shootAudioClip;

		public GameObject spearPrefab;
		public Transform spearSpawnPosition;

		private SpearBehaviour currentSpear;
		private bool isSpearSpawned;

		private bool reloading;
		private float reloadTravelDistance = 2f;
		private float currentLoadingTime;

		private float lastTimeScale;

		private float lastShootTime;

		private Animator animator;

		void Awake() {
			animator = GetComponent<Animator>();
			animator.speed = GlobalConfigurationBehaviour.get.weaponAnimatorSpeed;
			// Starting at reloadTime means the weapon reads as fully loaded before any shot.
			currentLoadingTime = reloadTime;
		}

		public bool TryToShoot() {
			if (!reloading) {
				currentLoadingTime = 0;
				StartReloading();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Needs a spear spawned since the last shot; detaching it lets it fly in world space
		/// rather than with the weapon.
		/// </summary>
		public void ShootSpearAt(ShotInfo shotInfo) {
			currentSpear.transform.SetParent(null);
			currentSpear.ShootAt(shotInfo, spearTravelTime);
			isSpearSpawned = false;
		}

		public void InstantReload() {
			if (!isSpearSpawned) {
				SpawnSpear();
			}
			reloading = false;
			currentLoadingTime = reloadTime;
			UpdateAmmoUI();
		}

		private void StartReloading() {
			reloading = true;
		}

		void FixedUpdate() {
			if (reloading) {
				float artificialTempTimeMultiplier = SessionInfo.gameMode == SessionInfo.GameMode.CASUAL ? GlobalConfigurationBehaviour.get.casualModeReloadMultiplier : 1f;
				// Dividing by timeScale advances the reload in unscaled time, and casual mode
				// stretches it. For example, deltaTime 0.01 at timeScale 0.5 with multiplier 2
				// adds 0.01.
				currentLoadingTime += Time.deltaTime / Time.timeScale / artificialTempTimeMultiplier;
				if (currentLoadingTime >= reloadTime) {
					currentLoadingTime = reloadTime;
					reloading = false;
				}

				// With reloadTime 1, the weapon eases back to -2 on Z during the first 0.5. At 0.5
				// a new spear appears, and the weapon eases back to 0 by 1.
				if (currentLoadingTime / reloadTime < 0.5f) {
					transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -reloadTravelDistance * Easing.ease(Easing.EasingType.EASE_OUT, currentLoadingTime, reloadTime / 2));
				} else {
					if (!isSpearSpawned) {
						SpawnSpear();
					}
					transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -reloadTravelDistance + reloadTravelDistance * Easing.ease(Easing.EasingType.EASE_OUT, currentLoadingTime - reloadTime / 2, reloadTime / 2));
				}

				UpdateAmmoUI();
			}

			// The animator speed is recomputed only when the time scale changes, so its animations
			// keep their real-time pace.
			if (lastTimeScale != Time.timeScale) {
				lastTimeScale = Time.timeScale;
				animator.speed = GlobalConfigurationBehaviour.get.weaponAnimatorSpeed / Time.timeScale;
			}
		}

		/// <summary>
		/// The spear is parented to the spawn point's parent so it moves with the weapon, with its
		/// scale reset to the prefab's.
		/// </summary>
		private void SpawnSpear() {
			GameObject spear = spearPrefab.Spawn(spearSpawnPosition.transform.position, spearSpawnPosition.transform.rotation);
			spear.transform.SetParent(spearSpawnPosition.parent);
			spear.transform.localScale = spearPrefab.transform.localScale;

			currentSpear = spear.GetComponent<SpearBehaviour>();
			currentSpear.Initialize();
			isSpearSpawned = true;
		}

		private void UpdateAmmoUI() {
			// Sends reload progress as a fraction from 0 (just fired) to 1 (ready).
			GameUI.States.StateMachine.get.GetCurrentStateAs<GameUI.States.GameplayStateBehaviour>().SetReloadState(currentLoadingTime / reloadTime);
		}


	}
}
