/*
 * Moves a reused animal along an IPathCalculator path by accumulated distance, changing its speed
 * with the slope, and handles its shot, death and despawn. Initialize must be called after each
 * spawn. It draws a random speed and scale from the global configuration, resets the body to
 * kinematic and counts the animal in SessionInfo.animalsOnScreen. FixedUpdate advances the animal
 * until GotShot marks it dead. Die then hands the body to physics, plays particles and sound, and
 * registers it with DeadAnimalsControllerBehaviour. Reaching the path end calls Despawn, which
 * returns the object and decrements the on-screen count.
 */
using Audio;
using Gameplay.Animals.Spawners.PathCalculators;
using UnityEngine;

namespace Gameplay.Animals
{
	public class AnimalBehaviour : MonoBehaviour
	{
		public string fishName;

		public bool isSpecial;

		public float probabilityWeight;

		public Sprite icon;

		public float dyingDuration = 2f;

		public SoundConfig dieSoundConfig;

		protected IPathCalculator path;

		private bool revertPath;

		private float speed;

		private float upSpeedModifier;

		private float downSpeedModifier;

		private float metersTraveled;

		private float currentSpeed;

		private bool isDead;

		private Animator animator;

		private Rigidbody body;

		private SphereCollider hitBox;

		private float baseScale;

		private float baseMass;

		private float baseRadius;

		/// <summary>
		/// Records the prefab's scale, mass and collider radius once, so that Initialize can scale
		/// from them each time.
		/// </summary>
		private void Awake ()
		{
			animator = GetComponentInChildren<Animator> ();
			body = GetComponent<Rigidbody> ();
			hitBox = GetComponent<SphereCollider> ();
			baseScale = transform.localScale.x;
			baseMass = body.mass;
			baseRadius = hitBox.radius;
		}

		public virtual void Initialize (IPathCalculator path,
			bool revertPath = false)
		{
			speed = Random.Range (
				GlobalConfigurationBehaviour.get.animalBaseSpeedMin,
				GlobalConfigurationBehaviour.get.animalBaseSpeedMax);
			upSpeedModifier =
				GlobalConfigurationBehaviour.get.animalUpSpeedMultiplier;
			downSpeedModifier =
				GlobalConfigurationBehaviour.get.animalDownSpeedMultiplier;
			this.path = path;
			this.revertPath = revertPath;
			float minusScale =
				GlobalConfigurationBehaviour.get.animalLocalScaleMaxSubtraction;
			float plusScale =
				GlobalConfigurationBehaviour.get.animalLocalScaleMaxAddition;
			// Uniform in [-minusScale, plusScale]; for example, 0.2 and 0.3 with Random.value 0.5
			// give -0.2 + 0.25 = 0.05.
			float scale =
				-minusScale + (Random.value * (minusScale + plusScale));
			// Adds to the scale the object woke with, so a reused object does not keep growing or
			// shrinking from its previous size.
			float finalScale = baseScale + scale;
			transform.localScale = new Vector3 (finalScale, finalScale,
					finalScale);
			// Mass grows with scale, while the local collider radius is divided by it, so the
			// world-space hit sphere keeps its base size.
			body.mass = baseMass * finalScale;
			hitBox.radius = baseRadius / finalScale;
			body.useGravity = false;
			// Kinematic while alive, so position comes only from MovePosition along the path and
			// not from physics.
			body.isKinematic = true;
			body.velocity = Vector3.zero;
			metersTraveled = 0f;
			currentSpeed = speed;
			isDead = false;
			animator.enabled = true;
			animator.speed = 1f;
			enabled = true;
			hitBox.enabled = true;
			// Matched by the decrement in Despawn or Die.
			++SessionInfo.animalsOnScreen;
		}

		protected virtual void FixedUpdate ()
		{
			if (!isDead) {
				UpdateMovement ();
			}
		}

		private void UpdateMovement ()
		{
			metersTraveled += currentSpeed * Time.fixedDeltaTime;
			Vector3 currentPosition = body.position;
			// A reversed path is walked from its end back to its start by sampling at total
			// distance minus meters traveled.
			Vector3 newPosition = revertPath ?
				path
					.GetPositionByDistance (path.distance - metersTraveled)
				: path.GetPositionByDistance (metersTraveled);
			Vector3 movementVector = newPosition - currentPosition;
			transform.LookAt (body.position + movementVector, Vector3.up);
			body.MovePosition (newPosition);
			// An angle of 0 is straight up. At 45 degrees normalizedUp is 0.5, so speed drops by
			// half of upSpeedModifier per second. At 135 degrees normalizedDown is 0.5, so speed
			// rises likewise. Level movement at 90 degrees changes nothing.
			float angle = Vector3.Angle (Vector3.up, movementVector);
			if (angle < 90f) {
				float normalizedUp = 1f - angle / 90f;
				currentSpeed -= Time.fixedDeltaTime *
				Mathf.Lerp (0f, upSpeedModifier, normalizedUp);
			} else {
				float normalizedDown = (angle - 90f) / 90f;
				currentSpeed += Time.fixedDeltaTime *
				Mathf.Lerp (0f, downSpeedModifier, normalizedDown);
			}
			// Leaving the path end despawns the animal without any death effects.
			if (metersTraveled >= path.distance) {
				Despawn ();
			}
		}

		public void Die (Vector3 hitDirection, float powerMultiplier = 0.25f)
		{
			body.useGravity = true;
			// Turning off kinematic mode hands the body to gravity and forces.
			body.isKinematic = false;
			if (Vector3.Distance (
			transform.position, 
			Camera.main.transform.position) >
			    GlobalConfigurationBehaviour.get.animalParticlesMinDistanceFromPlayer) {
				ParticlesSpawnerBehaviour.get.SpawnParticles ("bloodParticles",
					transform);
			}
			animator.SetTrigger ("Wiggle");
			// Larger, heavier animals wiggle more slowly, and the resulting speed becomes the base
			// that the dead-animal controller slows down from.
			animator.speed /= body.mass;
			float blowPower =
			Random.Range (GlobalConfigurationBehaviour
				.get.animalBlowPowerFrom, GlobalConfigurationBehaviour
				.get.animalBlowPowerTo);
			blowPower *= powerMultiplier;
			// Keeps forward momentum from the last path speed, then adds an impulse along the hit
			// direction; for example, blow power 8 with the default multiplier 0.25 gives an
			// impulse of 2 times hitDirection.
			body.velocity = currentSpeed * transform.forward *
			GlobalConfigurationBehaviour.get.animalBlowPowerBase;
			body.AddForce (
				hitDirection * blowPower,
				ForceMode.Impulse);
			dieSoundConfig.CalculateVolumeFromDistanceLinear (transform
				.position, GlobalConfigurationBehaviour
					.get.animalDieSoundLinearMaxDistance);
			dieSoundConfig.CalculatePanStereoFromPosition (transform.position);
			SoundsManagerBehaviour.get.PlaySound (dieSoundConfig);
			// startFallingAtTime is delayed by animalDieDelay; the controller eases the animator
			// and drag and checks the ground only after that time.
			DeadAnimalsControllerBehaviour.get.RegisterDeadAnimal (
				new DeadAnimalsControllerBehaviour.DeadAnimalInfo { 
					animal = gameObject,
					animator = animator,
					body = body,
					startFallingAtTime =
				Time.time + GlobalConfigurationBehaviour.get.animalDieDelay,
					registerTime = Time.time,
				dyingDuration = dyingDuration,
				baseAnimatorSpeed = animator.speed
				});
			--SessionInfo.animalsOnScreen;
			enabled = false;
		}

		public virtual bool GotShot ()
		{
			AlbumManagerBehaviour.get.AddFish (this);
			body.velocity = Vector3.zero;
			// With the hit box disabled, CanBeShot returns false until Initialize enables it
			// again.
			hitBox.enabled = false;
			isDead = true;
			return true;
		}

		public bool CanBeShot ()
		{
			return hitBox.enabled;
		}

		protected void Despawn ()
		{
			UnitySpawningExtensions.Despawn (gameObject);
			--SessionInfo.animalsOnScreen;
		}
	}
}
