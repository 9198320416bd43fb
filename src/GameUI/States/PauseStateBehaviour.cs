/*
 * Runs the pause menu state: on entry it shows a black backdrop, loads the saved best score, opens
 * the window and tries to show an ad. Its buttons resume gameplay, open the album with this state
 * recorded as the one to return to, or leave the game. In SURVIVE mode, leaving kills the player
 * instead of changing state directly; otherwise it clears the session and goes to the title
 * screen. Every handler ignores clicks while the state is inactive.
 */
using Gameplay;
using Gameplay.Player;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.States
{
    public class PauseStateBehaviour : StateBehaviour
    {
        public Button returnButton, viewAlbumButton, returnToMenuButton;
        public Text bestScoreText;
        public GameObject goToDisableWhenNoBest;
        public Animator windowAnimatorToShowOnStart;

        private void Awake()
        {
            returnButton.onClick.AddListener(OnClickReturnButton);
            viewAlbumButton.onClick.AddListener(OnClickViewAlbumButton);
            returnToMenuButton.onClick.AddListener(OnClickReturnToMenuButton);
        }

        private void OnClickReturnButton()
        {
            if (active)
            {
                StateMachine.get.ChangeStateTo("Gameplay");
            }
        }

        private void OnClickViewAlbumButton()
        {
            if (active)
            {
                // The callback runs after the album's StartState, when the album is already the
                // current state, so the cast to AlbumStateBehaviour finds it.
                StateMachine.get.ChangeStateTo("Album", () =>
                {
                    StateMachine.get.GetCurrentStateAs<AlbumStateBehaviour>().SetPreviousState(stateName);
                });
            }
        }

        private void OnClickReturnToMenuButton()
        {
            if (active)
            {
                if (SessionInfo.gameMode == SessionInfo.GameMode.SURVIVE)
                {
                    // In SURVIVE mode the run ends through the player's death rather than through
                    // a direct state change.
                    PlayerBehaviour.get.Die();
                }
                else
                {
                    SessionInfo.Clear();
                    StateMachine.get.ChangeStateTo("Title Screen");
                }
            }
        }

        private void LoadScoreAndSetItsDependencies()
        {
            // A missing key reads as 0, and 0 hides the best-score group.
            int highscore = PlayerPrefs.GetInt("bestScore", 0);
            if (highscore != 0)
            {
                bestScoreText.text = highscore.ToString();
                goToDisableWhenNoBest.SetActive(true);
            }
            else
            {
                goToDisableWhenNoBest.SetActive(false);
            }
        }

        public override void StartState()
        {
            BlackBackgroundControllerBehaviour.get.Show();
            LoadScoreAndSetItsDependencies();
            windowAnimatorToShowOnStart.SetTrigger("Show");

            HeyzapHelper.TryToShowAdOnState("pause");
        }

        public override void UpdateState()
        {

        }

        public override void FinishState()
        {
            // Removes the backdrop that StartState showed.
            BlackBackgroundControllerBehaviour.get.Hide();
        }
    }
}
