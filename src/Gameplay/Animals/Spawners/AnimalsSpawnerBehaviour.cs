/*
 * Base class for spawners that spawn animals at an interval taken from a time-scaled curve, every
 * frame while the subclass's CanSpawn allows it, and hand each one to AfterSpawn for placement.
 * Spawned animals are parented under this object, so RestartAndDespawnAnimals can despawn them by
 * walking its children. Each curve lasts its configured duration. After it ends, the next Update
 * starts a new one and, from the second curve on, adds curveFactorAdditionPerLoop to the rate.
 */
using UnityEngine;

namespace Gameplay.Animals.Spawners
{
	public abstract class AnimalsSpawnerBehaviour : MonoBehaviour
	{
		public enum AnimalSpawningType
		{
			NORMAL, ANGRY
		}

		public AnimalSpawningType SpawningAnimalsType;

		public TimeScaledCurveInfo nextSpawningCurveInfo;

		public float curveFactorAdditionPerLoop = 0f;

		private TimeScaledCurveInfo spawningCurveInfo;

		private float currentCurveStartTime;

		private float currentCurveDuration;

		private float currentCurveFactorAddition;

		protected float lastSpawnTime;

		private bool firstCurveRandomized = false;

		protected abstract bool CanSpawn ();

		protected abstract void AfterSpawn (AnimalBehaviour behaviour);

		public void RestartAndDespawnAnimals ()
		{
			spawningCurveInfo = null;
			currentCurveStartTime = 0f;
			currentCurveDuration = 1f;
			currentCurveFactorAddition = 0f;
			firstCurveRandomized = false;
			foreach (Transform t in transform) {
				UnitySpawningExtensions.Despawn (t.gameObject);
			}
		}

		private void Update ()
		{
			if (CanSpawn ()) {
				if (spawningCurveInfo == null) {
					// restart spawning
					lastSpawnTime = Time.time;
					NextSpawningCurveInfo (false);
				}
				// t is the elapsed fraction of the current curve. The curve value plus the added
				// factor is a rate per second, so 2 gives one spawn every 0.5 seconds.
				float t = (Time.time - currentCurveStartTime) /
				currentCurveDuration;
				float timeConstant =
					1f / (spawningCurveInfo.curve.Evaluate (t) +
					currentCurveFactorAddition);
				if (Time.time > lastSpawnTime + timeConstant) {
					SpawnNext ();
					lastSpawnTime = Time.time;
					// The curve is dropped only after a spawn, so the next Update starts a new
					// curve counted from now.
					if (Time.time >
					currentCurveStartTime + currentCurveDuration) {
						spawningCurveInfo = null;
					}
				}
			}
		}

		private void NextSpawningCurveInfo (bool firstTime = false)
		{
			spawningCurveInfo = nextSpawningCurveInfo;
			currentCurveDuration = spawningCurveInfo.nextDuration;
			currentCurveStartTime = Time.time;
			// The first curve after a restart keeps the addition at zero.
			if (firstCurveRandomized) {
				currentCurveFactorAddition += curveFactorAdditionPerLoop;
			} else {
				firstCurveRandomized = true;
			}
		}

		private void SpawnNext ()
		{
			GameObject go = AnimalLoaderBehaviour.get
				.LoadRandomFish (SpawningAnimalsType,
					SessionInfo.currentLocation);
			// No fish of this type, or its prefab failed to load: nothing spawns this time.
			if (go == null)
				return;
			// RestartAndDespawnAnimals finds spawned animals through this parenting.
			go.transform.SetParent (transform);
			AnimalBehaviour behaviour = go.GetComponent<AnimalBehaviour> ();
			AfterSpawn (behaviour);
		}
	}
}
