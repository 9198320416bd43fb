/*
 * Lets the player pick a game mode for the location chosen on the previous screen. Both mode
 * buttons write SessionInfo.gameMode and then change to the gameplay state, passing the location
 * load as a callback to that change. Every handler ignores clicks unless this state is active, and
 * the return button goes back to location selection.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.States
{
	public class ChooseGameModeStateBehaviour : StateBehaviour
	{
		[Space(10)]

		public Button returnButton;

		public Button freeFishingButton;

		public Button survivalButton;

		public Animator windowAnimatorToShowOnStart;

		private void Awake()
		{
			returnButton.onClick.AddListener(OnClickReturnButton);
			freeFishingButton.onClick.AddListener(OnClickFreeFishingButton);
			survivalButton.onClick.AddListener(OnClickSurvivalButton);
		}

		private void OnClickReturnButton()
		{
			if(!active)
				return;

			StateMachine.get.ChangeStateTo("Choose Location");
		}

		private void OnClickFreeFishingButton()
		{
			if(!active)
				return;

			Gameplay.SessionInfo.gameMode = Gameplay.SessionInfo.GameMode.CASUAL;

			// The location is read inside the callback rather than before the change, so it loads
			// whatever SessionInfo.currentLocation holds then.
			StateMachine.get.ChangeStateTo("Gameplay", () =>{
				Locations.LocationLoaderBehaviour.get.LoadLocationAndInitialize(Gameplay.SessionInfo.currentLocation);
			});
		}

		private void OnClickSurvivalButton()
		{
			if(!active)
				return;

			Gameplay.SessionInfo.gameMode = Gameplay.SessionInfo.GameMode.SURVIVE;

			StateMachine.get.ChangeStateTo("Gameplay", () =>{
				Locations.LocationLoaderBehaviour.get.LoadLocationAndInitialize(Gameplay.SessionInfo.currentLocation);
			});
		}

		public override void StartState()
		{
			BlackBackgroundControllerBehaviour.get.Show();

			windowAnimatorToShowOnStart.SetTrigger("Show");
		}

		public override void UpdateState()
		{
		}

		public override void FinishState()
		{
			BlackBackgroundControllerBehaviour.get.Hide();
		}
	}
}
