/*
 * Loads, in Awake, the AnimalBehaviour components found under each location's Fish/Models resource
 * folder and keeps them by location name, then serves lookups and weighted random spawns from that
 * table. LoadRandomFish records the requested location as current and picks a fish of the
 * requested spawning type with chance proportional to probabilityWeight. It then instantiates that
 * fish's prefab, which is loaded once and cached by fish name. Null is returned wherever no fish
 * or prefab is found.
 */
using Gameplay.Animals.Spawners;
using Locations;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Animals
{
	public class AnimalLoaderBehaviour : MonoBehaviourSingleton<AnimalLoaderBehaviour>
	{
		private string currentLocationName;

		private Dictionary<string, GameObject>
			fishPrefabs = new Dictionary<string, GameObject> ();

		private Dictionary<string, AnimalBehaviour[]>
			animalsInLocation = new Dictionary<string, AnimalBehaviour[]> ();

		private void Awake ()
		{
			foreach (var location in LocationLoaderBehaviour
				.get.locationsInfo) {
				animalsInLocation.Add (location.name,
					LoadAllFishFromResources (location.name));
			}
			// Divides the scene-wide gravity by five each time this Awake runs.
			Physics.gravity /= 5f;
		}

		public string GetFishLocation (string fishName)
		{
			// Case-insensitive search over every location; the first location that contains the
			// name wins, and an empty string means none does.
			foreach (string key in animalsInLocation.Keys) {
				foreach (AnimalBehaviour fish in animalsInLocation[key]) {
					if (fish.fishName.ToLower ().Equals (fishName.ToLower ())) {
						return key;
					}
				}
			}
			return string.Empty;
		}

		public AnimalBehaviour[] GetCurrentLocationFishList ()
		{
			// Null until LoadRandomFish has set a current location.
			return currentLocationName == null ? null :
				animalsInLocation [currentLocationName];
		}

		public AnimalBehaviour[] GetFishList (string locationName)
		{
			return !animalsInLocation.ContainsKey (locationName) ? null :
				animalsInLocation [locationName];
		}

		public GameObject LoadRandomFish (
			AnimalsSpawnerBehaviour.AnimalSpawningType animalType,
			string locationName)
		{
			currentLocationName = locationName;
			// The location must be one of those loaded in Awake; an unknown name makes the
			// dictionary indexer throw.
			if (animalsInLocation
				[currentLocationName] != null &&
				animalsInLocation[currentLocationName].Length > 0) {
				AnimalBehaviour fish =
					LoadRandomFishOfType (animalType);
				GameObject loaded = fish == null ? null :
					LoadPrefabFromResources (fish);
				if (loaded != null) {
					return Instantiate (loaded);
				}
			}
			return null;
		}

		private AnimalBehaviour[] LoadAllFishFromResources (string locationName)
		{
			return Resources.LoadAll<AnimalBehaviour> ("Fish/Models/" +
			locationName + "/");
		}

		private AnimalBehaviour LoadRandomFishOfType (
			AnimalsSpawnerBehaviour.AnimalSpawningType animalType)
		{
			float max = 0f;
			foreach (AnimalBehaviour fish in
				animalsInLocation[currentLocationName]) {
				if (IsFishOfType (fish, animalType)) {
					max += fish.probabilityWeight;
				}
			}
			// Weights 1, 3 and 6 give max 10; rand 3.5 passes the sums 1 and then 4 > 3.5, so the
			// second fish is picked. When no fish of the type exists, max is 0, no sum can exceed
			// rand, and null is returned.
			float rand = UnityEngine.Random.Range (0f, max);
			float sum = 0f;
			foreach (AnimalBehaviour fish in
				animalsInLocation[currentLocationName]) {
				if (IsFishOfType (fish, animalType)) {
					sum += fish.probabilityWeight;
					if (sum > rand) {
						return fish;
					}
				}
			}
			return null;
		}

		private bool IsFishOfType (AnimalBehaviour fish,
			AnimalsSpawnerBehaviour.AnimalSpawningType animalType)
		{
			switch (animalType) {
			case AnimalsSpawnerBehaviour.AnimalSpawningType.ANGRY:
				// ANGRY matches AngryAnimalBehaviour and its subclasses, and NORMAL matches every
				// other fish.
				return fish is AngryAnimalBehaviour;
			case AnimalsSpawnerBehaviour.AnimalSpawningType.NORMAL:
				return !(fish is AngryAnimalBehaviour);
			default:
				return false;
			}
		}

		private GameObject LoadPrefabFromResources (AnimalBehaviour fish)
		{
			GameObject go;
			// A failed load is not cached, so it is tried again on the next request.
			if (!fishPrefabs.TryGetValue (fish.name, out go)) {
				string path = "Fish/Models/" + SessionInfo.currentLocation +
				"/" + fish.name;
				go = Resources.Load<GameObject> (path);
				if (go == null) {
					Debug.LogWarning ("Could not load fish prefab "
					+ path);
					return null;
				}
				fishPrefabs.Add (fish.name, go);
			}
			return go;
		}
	}
}
