/*
 * Plays the weapon's trigger animations and eases its rotation toward an aim point. RotateTowards
 * works out a target partway between the rest rotation and a full look-at, and FixedUpdate eases
 * from the previous rotation to it over weaponRotationDuration. ChangeWeaponEffect makes the
 * current rotation the new rest pose.
 */
using UnityEngine;

namespace Gameplay.Player {
	public class WeaponAnimator : MonoBehaviour {

		private Animator containerAnimator;
		private WeaponBehaviour currentWeaponBehaviour;
		private Quaternion baseRotation;
		private Quaternion targetRotation;
		private Quaternion lastTargetRotation;

		private float rotationStartTime;
		private float timeAfterShoot;

		void Awake() {
			containerAnimator = GetComponent<Animator>();
			baseRotation = targetRotation = lastTargetRotation = transform.rotation;
		}

		public void SetWeaponBehaviour(WeaponBehaviour weapon) {
			currentWeaponBehaviour = weapon;
		}

		public void ShootEffect() {
			containerAnimator.SetTrigger("Simple Shoot");
		}

		public void RotateTowards(Vector3 hitPoint) {
			// LookAt is used only to measure the full aim rotation; the old rotation is restored
			// so easing starts where the weapon was. With a factor of 0.3 the target turns 30
			// percent of the way from rest.
			lastTargetRotation = transform.rotation;
			transform.LookAt(hitPoint);
			targetRotation = Quaternion.Lerp(baseRotation, transform.rotation, GlobalConfigurationBehaviour.get.weaponRotationFactor);
			transform.rotation = lastTargetRotation;
			rotationStartTime = Time.time;
		}

		public void ChangeWeaponEffect() {
			containerAnimator.SetTrigger("Show");
			targetRotation = lastTargetRotation = baseRotation = transform.rotation;
		}

		public bool AnimatorIsTryingToShowWeapon() {
			return containerAnimator.GetAnimatorTransitionInfo(0).IsName("showing");
		}

		void FixedUpdate() {
			// Keeps blending every fixed step until the rotation matches the target exactly.
			if (transform.rotation != targetRotation) {
				float duration = GlobalConfigurationBehaviour.get.weaponRotationDuration;
				float blend = Easing.ease(Easing.EasingType.EASE_OUT, (Time.time - rotationStartTime) / duration, 1f);
				transform.rotation = Quaternion.Lerp(lastTargetRotation, targetRotation, blend);
			}
		}

	}
}
