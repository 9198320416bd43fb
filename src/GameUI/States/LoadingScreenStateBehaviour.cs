/*
 * Keeps the loading screen up until an interstitial or a video ad is available, or until
 * tooMuchTimeOnAdsDownload seconds of real time have passed, and then switches to "Title Screen".
 * StartState fetches each ad type only when it is not already available and registers listeners
 * that record the last reported state. These listeners mark an ad done on available, failed or
 * fetch_failed. Those flags and states only feed the developer debug text. FinishState unregisters
 * both listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Gameplay.Animals;
using Gameplay;
using Heyzap;

namespace GameUI.States
{
    public class LoadingScreenStateBehaviour : StateBehaviour
    {
        public Text debugText;

        /// <summary>
        /// Real-time timestamp taken when the state starts; the timeout is measured from it.
        /// </summary>
        private float startTime;
        private string debugLastIntState = string.Empty;
        private bool debugInterstitialDone = false;
        private string debugLastVidState = string.Empty;
        private bool debugVideoDone = false;

        public override void StartState()
        {
            debugText.gameObject.SetActive(false);

            // Already available ads skip the fetch and are marked done immediately.
            if (HZInterstitialAd.IsAvailable() == false)
            {
                HZInterstitialAd.SetDisplayListener(InterstitialAdListener);
                HZInterstitialAd.Fetch();
            }
            else
            {
                debugInterstitialDone = true;
            }

            if (HZVideoAd.IsAvailable() == false)
            {
                HZVideoAd.SetDisplayListener(VideoAdListener);
                HZVideoAd.Fetch();
            }
            else
            {
                debugVideoDone = true;
            }

            startTime = Time.realtimeSinceStartup;
        }

        private void InterstitialAdListener(string adState, string tag)
        {
            // Any of these three states ends the wait as far as the debug text is concerned; other
            // states are only recorded.
            if (adState == "available" || adState == "failed" || adState == "fetch_failed")
            {
                debugInterstitialDone = true;
            }
            debugLastIntState = adState;
        }

        private void VideoAdListener(string adState, string tag)
        {
            if (adState == "available" || adState == "failed" || adState == "fetch_failed")
            {
                debugVideoDone = true;
            }
            debugLastVidState = adState;
        }

        public override void UpdateState()
        {
            bool storeSkipped = false;
            // Uses unscaled real time; for example, starting at 3 s with a limit of 10 means the
            // state is left once more than 13 s have passed.
            bool timeSkipped = Time.realtimeSinceStartup > startTime + GlobalConfigurationBehaviour.get.tooMuchTimeOnAdsDownload;

            if (HZInterstitialAd.IsAvailable() ||
                HZVideoAd.IsAvailable() ||
                timeSkipped ||
                storeSkipped)
            {
                StateMachine.get.ChangeStateTo("Title Screen");
            }

            // In developer mode the debug text shows each done flag, the last state and the live
            // availability of both ad types.
            if (DeveloperModeBehaviour.get.isDeveloper)
            {
                debugText.gameObject.SetActive(true);
                debugText.text = $"Interstitials downloaded: {debugInterstitialDone} [{debugLastIntState}]\nVideos downloaded: {debugVideoDone} [{debugLastVidState}]";
                debugText.text += $"\n{HZInterstitialAd.IsAvailable()} {HZVideoAd.IsAvailable()}";
            }
        }

        public override void FinishState()
        {
             // Clears the listeners so fetch callbacks no longer update this state after it is
             // left.
             HZInterstitialAd.SetDisplayListener(null);
             HZVideoAd.SetDisplayListener(null);
        }
    }
}
