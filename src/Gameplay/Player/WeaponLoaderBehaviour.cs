/*
 * Switches the player's weapon by name, instantiating each weapon prefab at most once under this
 * object and caching it by name. SetWeaponWithName hides the old weapon, instantly reloads the new
 * one and triggers the "Show" animation. FixedUpdate keeps the new weapon inactive while the
 * animator is in its "showing" transition, then activates it and sets its shoot sound clip. The
 * required WeaponAnimator is exposed for other code through weaponAnimator.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Gameplay.Player {
	[RequireComponent(typeof(WeaponAnimator))]
	public class WeaponLoaderBehaviour : MonoBehaviour {

		public List<GameObject> weaponPrefabs = new List<GameObject>();

		/// <summary>
		/// Keyed by the requested name, so a later switch to the same weapon reuses its instance.
		/// </summary>
		private Dictionary<string, WeaponBehaviour> instantiatedWeapons = new Dictionary<string, WeaponBehaviour>();

		public WeaponBehaviour currentWeaponBehaviour {
			get;
			private set;
		}

		public WeaponAnimator weaponAnimator {
			get;
			private set;
		}

		private global::Audio.PlaySoundFromAnimationBehaviour audioBehaviour;

		void Awake() {
			weaponAnimator = GetComponent<WeaponAnimator>();
			audioBehaviour = GetComponent<global::Audio.PlaySoundFromAnimationBehaviour>();
		}

		private bool waitForCurrentWeaponToBeShownAfterAnimationHasStarted;

		public void SetWeaponWithName(string weaponName) {
			if (currentWeaponBehaviour != null) {
				currentWeaponBehaviour.gameObject.SetActive(false);
			}
			currentWeaponBehaviour = GetWeapon(weaponName);
			// Stays hidden until FixedUpdate sees the show transition end.
			currentWeaponBehaviour.gameObject.SetActive(false);
			currentWeaponBehaviour.InstantReload();
			waitForCurrentWeaponToBeShownAfterAnimationHasStarted = true;
			weaponAnimator.SetWeaponBehaviour(currentWeaponBehaviour);
			weaponAnimator.ChangeWeaponEffect();
		}

		void FixedUpdate() {
			if (waitForCurrentWeaponToBeShownAfterAnimationHasStarted && !weaponAnimator.AnimatorIsTryingToShowWeapon()) {
				currentWeaponBehaviour.gameObject.SetActive(true);
				audioBehaviour.soundConfig.clip = currentWeaponBehaviour.shootAudioClip;
				waitForCurrentWeaponToBeShownAfterAnimationHasStarted = false;
			}
		}

		private WeaponBehaviour GetWeapon(string name) {
			WeaponBehaviour result;
			if (!instantiatedWeapons.TryGetValue(name, out result)) {
				GameObject correctPref = null;
				// Without a break, the last prefab in the list with a matching name is the one
				// used.
				foreach (GameObject pref in weaponPrefabs) {
					if (pref.GetComponent<WeaponBehaviour>().weaponName == name) {
						correctPref = pref;
					}
				}
				// Nothing is cached on failure, so a later request for the same name searches
				// again.
				if (correctPref == null) {
					Debug.LogWarning("Could not load weapon prefab with name: " + name);
					return null;
				} else {
					result = InstantiateWeapon(correctPref);
					instantiatedWeapons.Add(name, result);
				}
			}
			return result;
		}

		private WeaponBehaviour InstantiateWeapon(GameObject origin) {
			GameObject instantiatedWeaponObject = Instantiate(origin);
			// Passing false keeps the prefab's local pose relative to this transform.
			instantiatedWeaponObject.transform.SetParent(transform, false);
			if (instantiatedWeaponObject.GetComponent<WeaponBehaviour>() == null) {
				Debug.LogError("There's no weapon behaviour on choosen weapon!");
			}
			return instantiatedWeaponObject.GetComponent<WeaponBehaviour>();
		}


	}
}
