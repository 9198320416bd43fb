/*
 * Runs the game over screen. On entry it records the session's kill count as a score in
 * PlayerPrefs, fills the result texts, logs an event and submits the score to the current
 * location's leaderboard, then plays a splash with a camera shake, rotation and sound. After
 * splashDuration the splash is replaced by the result window, and a further delay later an ad is
 * attempted. Both delayed callbacks return early if the state is no longer active; restart and
 * quit both clear SessionInfo before changing state.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;

namespace GameUI.States
{
	public class GameOverStateBehaviour : StateBehaviour
	{
		[Space(10)]

		public GameObject windowGameObject;

		public Animator splashAnimator;

		public float splashDuration = 1.0f;

		public Image splashImage;

		public Audio.SoundConfig config;

		public Text newScoreText;

		public Text bestScoreText;

		public Text unlockedSpeciesText;

		public Button restartButton;

		public Button quitToMenuButton;

		public Button leaderboardsButton;

		public Animator windowAnimatorToShowOnStart;

		public Audio.SoundConfig splashSoundConfig;

		private void Awake()
		{
			restartButton.onClick.AddListener(OnClickRestart);
			quitToMenuButton.onClick.AddListener(OnClickQuitToMenu);
			leaderboardsButton.onClick.AddListener(OnClickLeaderboards);
		}

		private void OnClickLeaderboards()
		{
			// Only three location names have a leaderboard; any other location does nothing here
			// and in SaveScoreToLeaderboards.
			if (Gameplay.SessionInfo.currentLocation == "Florida")
				Manager.Get<SocialPlatformManager> ().social.ShowRanking ("LEADERBOARD_ID_FLORIDA");
			else if (Gameplay.SessionInfo.currentLocation == "RedSea")
				Manager.Get<SocialPlatformManager> ().social.ShowRanking ("LEADERBOARD_ID_REDSEA");
			else if (Gameplay.SessionInfo.currentLocation == "Panama")
				Manager.Get<SocialPlatformManager> ().social.ShowRanking ("LEADERBOARD_ID_PANAMA");
		}

		public override void StartState()
		{
			// The score is applied before the window is shown, so the texts are already filled
			// when it appears after the splash.
			ApplyScore();

			BlackBackgroundControllerBehaviour.get.Show();
			ShowSplash();
			Gameplay.Player.PlayerBehaviour.get.cameraModifiers.DeathShake();
			Gameplay.Player.PlayerBehaviour.get.cameraModifiers.StartDeathRotation();
			// The window stays hidden until HideSplashAndShowWindow runs after the splash delay.
			windowGameObject.SetActive(false);
			RealtimeDelayDelegator.get.Plan(splashDuration, HideSplashAndShowWindow);
			Audio.SoundsManagerBehaviour.get.PlaySound(splashSoundConfig);
		}

		private void HideSplashAndShowWindow()
		{
			if(!active)
				return;

			HideSplash();
			BlackBackgroundControllerBehaviour.get.ShowDarker();
			windowGameObject.SetActive(true);
			windowAnimatorToShowOnStart.SetTrigger("Show");

			// The ad is scheduled after the window's show animation; it is dropped if the state was
			// left by then.
			RealtimeDelayDelegator.get.Plan(0.5833333f, TryToShowAd);
		}

		private void TryToShowAd()
		{
			if(!active)
				return;

			HeyzapHelper.TryToShowAdOnState("game.over");
		}

		private void ApplyScore()
		{
			// The kill count is the score; 14 kills against a stored best of 10 stores 14 under
			// "bestScore" in every mode.
			uint newScore = Gameplay.SessionInfo.animalsKilled;
			int bestScore = PlayerPrefs.GetInt("bestScore", 0);
			if(newScore > bestScore) {
				bestScore = (int)newScore;
				PlayerPrefs.SetInt("bestScore", bestScore);
			}

			// Survival games also add to a running total and may raise a survival-only best; the
			// location screen reads both keys to unlock locations.
			if(Gameplay.SessionInfo.gameMode == Gameplay.SessionInfo.GameMode.SURVIVE) {
				int totalScoreSurvival = PlayerPrefs.GetInt("totalScoreSurvival", 0);
				PlayerPrefs.SetInt("totalScoreSurvival", totalScoreSurvival + (int)newScore);

				int bestScoreSurvival = PlayerPrefs.GetInt("bestScoreSurvival", 0);
				if(newScore > bestScoreSurvival) {
					PlayerPrefs.SetInt("bestScoreSurvival", (int)newScore);
				}
			}

			newScoreText.text = newScore.ToString();
			bestScoreText.text = bestScore.ToString();
			unlockedSpeciesText.text = Gameplay.SessionInfo.speciesUnlocked.ToString();
			StateMachine.get.googleAnalitycs.LogEvent(new EventHitBuilder().SetEventCategory("Points")
				.SetEventAction("Animals")
				.SetEventLabel("Killed")
				.SetEventValue(newScore));

			SaveScoreToLeaderboards(newScore);
		}
	
		private void SaveScoreToLeaderboards(uint newScore)
		{
			if (Gameplay.SessionInfo.currentLocation == "Florida")
				Manager.Get<SocialPlatformManager> ().social.SaveScore("LEADERBOARD_ID_FLORIDA", (int)newScore);
			else if (Gameplay.SessionInfo.currentLocation == "RedSea")
				Manager.Get<SocialPlatformManager> ().social.SaveScore("LEADERBOARD_ID_REDSEA", (int)newScore);
			else if (Gameplay.SessionInfo.currentLocation == "Panama")
				Manager.Get<SocialPlatformManager> ().social.SaveScore("LEADERBOARD_ID_PANAMA", (int)newScore);
		}
		
		public override void UpdateState()
		{
		}

		/// <summary>
		/// Stops the rotation started in StartState and hides the window even if the delayed show
		/// has already run.
		/// </summary>
		public override void FinishState()
		{
			windowGameObject.SetActive(false);
			Gameplay.Player.PlayerBehaviour.get.cameraModifiers.StopDeathRotation(); 
			BlackBackgroundControllerBehaviour.get.Hide();
		}

		private void OnClickRestart()
		{
			if(!active)
				return;

			// Session data is cleared before the gameplay state reloads the current location.
			Gameplay.SessionInfo.Clear();
			StateMachine.get.ChangeStateTo("Gameplay", () => {
				Locations.LocationLoaderBehaviour.get.LoadLocationAndInitialize(Gameplay.SessionInfo.currentLocation);
			});
		}

		private void OnClickQuitToMenu()
		{
			if(!active)
				return;

			Gameplay.SessionInfo.Clear();
			StateMachine.get.ChangeStateTo("Title Screen");
		}

		private void ShowSplash()
		{
			splashImage.enabled = true;
			splashAnimator.SetTrigger("Bump");
			Audio.SoundsManagerBehaviour.get.PlaySound(config);
		}

		private void HideSplash()
		{
			splashImage.enabled = false;
		}
	}

}
