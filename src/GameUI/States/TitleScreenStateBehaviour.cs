using UnityEngine;
using Gameplay;
using UnityEngine.UI;

namespace GameUI.States
{
    /// <summary>
    /// Title screen: shows the best score, then after short real-time delays opens the window and
    /// tries an ad.
    /// </summary>
    public class TitleScreenStateBehaviour : StateBehaviour
    {
        public string seeOtherGamesURLAndroid, seeOtherGamesURLiOS;

        /// <summary>
        /// Not read by any code in this class.
        /// </summary>
        public uint howManyTimesNeedsToShowTutorial = 3;

        public GameObject goToDisableWhenNoBest;
        public Text bestScoreText;
        public Button startButton, seeOtherGamesButton, debugAdsButton, viewAlbumButton, leaderboardsButton;
        public RectTransform titleRect;
        public float titleRectWithoutBestY, titleRectWithBestY;

        public Animator windowAnimatorToShowOnStart;

        private void Awake()
        {
            startButton.onClick.AddListener(OnClickStart);
            seeOtherGamesButton.onClick.AddListener(OnClickSeeOther);
            debugAdsButton.onClick.AddListener(OnClickDebugAds);
            viewAlbumButton.onClick.AddListener(OnClickViewAlbumButton);
            leaderboardsButton.onClick.AddListener(OnClickLeaderboards);
        }

        public override void StartState()
        {
            LoadScoreAndSetItsDependencies();

            // Real-time delays (0.25 s to the window, then 0.6625 s to the ad) keep running while
            // game time is paused.
            RealtimeDelayDelegator.get.Plan(0.25f, ShowWindow);
        }

        private void OnClickLeaderboards()
        {
            Common.Managers.Manager.Get<Common.Managers.SocialPlatformManager>().social.ShowRankings();
        }

        private void ShowWindow()
        {
            if (active)
                windowAnimatorToShowOnStart.SetTrigger("Show");
            RealtimeDelayDelegator.get.Plan(0.6625f, ShowAd);
        }

        private void ShowAd()
        {
            // Only the interstitial belongs to the title; the global banner shows even when it was left.
            if (active)
                HeyzapHelper.TryToShowAdOnState("title.screen");

            if (DuckHunterModel.get.HasToShowGlobalBanner())
            {
                HeyzapHelper.ShowBanner();
            }
        }

        private void LoadScoreAndSetItsDependencies()
        {
            int highscore = PlayerPrefs.GetInt("bestScore", 0);
            if (highscore != 0)
            {
                bestScoreText.text = highscore.ToString();
                // Title moves to a different height depending on whether a best score is shown.
                titleRect.anchoredPosition = new Vector2(titleRect.anchoredPosition.x, titleRectWithBestY);
                goToDisableWhenNoBest.SetActive(true);
            }
            else
            {
                titleRect.anchoredPosition = new Vector2(titleRect.anchoredPosition.x, titleRectWithoutBestY);
                goToDisableWhenNoBest.SetActive(false);
            }
        }

        public override void UpdateState()
        {
        }

        public override void FinishState()
        {

        }

        private void OnClickStart()
        {
            if (active)
            {
                SessionInfo.Clear();
                StateMachine.get.ChangeStateTo("Choose Location");
            }
        }

        private void OnClickSeeOther()
        {
            if (active)
            {
                // Each platform opens its own store's URL.
#if UNITY_IOS
                Application.OpenURL(seeOtherGamesURLiOS);
#else
                Application.OpenURL(seeOtherGamesURLAndroid);
#endif
                DuckHunterStats.get.SeeOtherGamesClicked();
            }
        }

        /// <summary>
        /// Button is reachable only in developer mode, enforced in FixedUpdate.
        /// </summary>
        private void OnClickDebugAds()
        {
            Heyzap.HeyzapAds.ShowMediationTestSuite();
        }

        private void OnClickViewAlbumButton()
        {
            if (active)
            {
                StateMachine.get.ChangeStateTo("Album", () =>
                {
                    StateMachine.get.GetCurrentStateAs<AlbumStateBehaviour>().SetPreviousState(stateName);
                });
            }
        }

        /// <summary>
        /// Only toggles on a change, so developer mode switched at runtime shows or hides the
        /// button.
        /// </summary>
        private void FixedUpdate()
        {
            if (debugAdsButton.gameObject.activeSelf != DeveloperModeBehaviour.get.isDeveloper)
            {
                debugAdsButton.gameObject.SetActive(DeveloperModeBehaviour.get.isDeveloper);
            }
        }
    }
}
