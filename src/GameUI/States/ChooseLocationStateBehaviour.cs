/*
 * Builds the location selection screen from a configured list of location slots. For each slot,
 * StartState looks up the location's info, decides whether it is unlocked from the first positive
 * requirement it has, shows the missing amount when locked, and writes an unlocked/total species
 * count with a star when all species are unlocked. Choosing an unlocked location stores its name
 * in SessionInfo inside the transition to the game mode screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Gameplay;

namespace GameUI.States
{
	public class ChooseLocationStateBehaviour : StateBehaviour
	{
		[Space(10)]

		public Button returnButton;

		public Animator windowAnimatorToShowOnStart;


		[System.Serializable]
		public class ChooseLocationInfo
		{
			public string locationName;

			public Text species;

			public GameObject lockedPanel;

			public GameObject allUnlockedStar;

			public Text unlockRequirement;

			public Button chooseLocationButton;

			/// <summary>
			/// The star is hidden first so SetLocationButtons can turn it back on after this call
			/// when every species is unlocked.
			/// </summary>
			public void SetLockState(bool unlocked, string requirement)
			{
				allUnlockedStar.SetActive(false);

				if(unlocked) {
					lockedPanel.SetActive(false);
					// Removing before adding keeps a single listener when the screen is entered
					// again.
					chooseLocationButton.onClick.RemoveListener(OnClickChooseLocationButton);
					chooseLocationButton.onClick.AddListener(OnClickChooseLocationButton);
				}
				else {
					lockedPanel.SetActive(true);
					unlockRequirement.text = requirement;
				}
			}

			private void OnClickChooseLocationButton()
			{
				// The chosen name is stored in SessionInfo as part of the state change, and the
				// game mode screen reads it from there.
				StateMachine.get.ChangeStateTo("Choose Game Mode", () =>{
					SessionInfo.currentLocation = locationName;
				});
			}
		}

		private enum LocationState
		{
			LOCKED,
			UNLOCKED,
			ALL_FISH_UNLOCKED,
		}

		public ChooseLocationInfo[] locations;


		private int currentLocationIndex = 0;

		private void Awake()
		{
			returnButton.onClick.AddListener(OnClickReturnButton);
		}

		private void OnClickReturnButton()
		{
			if(!active)
				return;

			StateMachine.get.ChangeStateTo("Title Screen");
		}

		public override void StartState()
		{
			BlackBackgroundControllerBehaviour.get.Show();
			SetLocationButtons();

			windowAnimatorToShowOnStart.SetTrigger("Show");

		}

		public override void UpdateState()
		{
		}

		public override void FinishState()
		{
			BlackBackgroundControllerBehaviour.get.Hide();
		}

		private void SetLocationButtons()
		{
			for(int i = 0; i < locations.Length; i++) {
				var locationInfo = Locations.LocationLoaderBehaviour.get.GetLocationInfo (locations [i].locationName);

				string requirement;
				bool unlocked = IsLocationUnlocked(locationInfo, out requirement);

				locations[i].SetLockState(unlocked, requirement);

				// The star and the count use this location's species only, while the lock check
				// counts species across all locations.
				int playerTotalCountOfFishUnlocked = countUnlockedFish(locationInfo);
				int totalCountOfFish = AlbumManagerBehaviour.get.CountAll(locationInfo.name);

				// A location with no species counts 0/0 and also gets the star.
				if(playerTotalCountOfFishUnlocked == totalCountOfFish) {
					locations[i].allUnlockedStar.SetActive(true);
				}

				locations [i].species.text = playerTotalCountOfFishUnlocked.ToString() + "/" + totalCountOfFish.ToString();
			}
		}

		/// <summary>
		/// Requirements are checked in a fixed order and only the first positive one applies:
		/// species caught in all locations, then total survival score, then best single survival
		/// score; with none set the location is open. Example: a requirement of 12 species with 9
		/// caught gives "Catch 3 more species to unlock". The best-score message shows the full
		/// target rather than the gap.
		/// </summary>
		private bool IsLocationUnlocked(Locations.LocationLoaderBehaviour.LocationInfo locationInfo, out string requirement)
		{
			requirement = string.Empty;

			bool unlocked = false;

			if(locationInfo.fishUnlockedRequirement > 0) {
				int playerTotalCountOfFishUnlocked = countUnlockedFish();
				unlocked = playerTotalCountOfFishUnlocked >= locationInfo.fishUnlockedRequirement;
				if(!unlocked) {
					requirement = "Catch " + (locationInfo.fishUnlockedRequirement - playerTotalCountOfFishUnlocked) + " more species to unlock";
				}
			}
			else if(locationInfo.totalScoreSurvivalRequirement > 0) {
				// Read from the PlayerPrefs keys that the game over screen updates after each
				// survival game.
				int totalScoreSurvival = PlayerPrefs.GetInt("totalScoreSurvival", 0);
				unlocked = totalScoreSurvival >= locationInfo.totalScoreSurvivalRequirement;
				if(!unlocked) {
					requirement = "Get " + (locationInfo.totalScoreSurvivalRequirement - totalScoreSurvival) + " more points in survival mode to unlock";
				}
			}
			else if(locationInfo.bestScoreSurvivalRequirement > 0) {
				int bestScoreSurvival = PlayerPrefs.GetInt("bestScoreSurvival", 0);
				unlocked = bestScoreSurvival >= locationInfo.bestScoreSurvivalRequirement;
				if(!unlocked) {
					requirement = "Get "+ locationInfo.bestScoreSurvivalRequirement + " points in one game in survival mode to unlock";
				}
			}
			else {
				unlocked = true;
			}

			return unlocked;
		}

		private int countUnlockedFish()
		{
			int count = 0;

			foreach (var locationInfo in Locations.LocationLoaderBehaviour.get.locationsInfo)
			{
				count += AlbumManagerBehaviour.get.CountUnlocked(locationInfo.name);
			}

			return count;
		}

		private int countUnlockedFish(Locations.LocationLoaderBehaviour.LocationInfo info)
		{
			return AlbumManagerBehaviour.get.CountUnlocked(info.name);
		}

		/// <summary>
		/// Sums the species total across every location, mirroring the parameterless
		/// countUnlockedFish.
		/// </summary>
		private int countAllFish()
		{
			int count = 0;

			foreach (var locationInfo in Locations.LocationLoaderBehaviour.get.locationsInfo)
			{
				count += AlbumManagerBehaviour.get.CountAll(locationInfo.name);
			}

			return count;
		}
	}
}
