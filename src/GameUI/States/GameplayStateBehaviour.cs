/*
 * Drives the in-game HUD: the reload bar, the score text, the pause button and a queue of unlock
 * popups shown one at a time. Update dequeues a popup whenever isPopupUp is false.
 * ShowContextualPopup fires "Show", HidePopupCoroutine waits showDuration and fires "Hide", and
 * WaitForAnotherPopupCoroutine waits hideDuration before clearing the flag so the next popup can
 * appear. StartState unpauses time and enables the spawner and score only in SURVIVE mode, while
 * UpdateState shifts the listed rects above the banner every frame. FinishState and Reset stop the
 * coroutines and clear the flag, so a popup cut off mid-display cannot block the queue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Gameplay;
using Gameplay.Animals;

namespace GameUI.States
{
    public class GameplayStateBehaviour : StateBehaviour
    {
        [System.Serializable]
        public class ContextualPopupWindow
        {
            public Image background;
            public Image iconImage;
            public Text titleField;

            public float showDuration;
            public float hideDuration;
        }

        public GameObject angryAnimalSpawner;

        public Image reloadBar;
        public Text pointsText;
        public Animator pointsTextAnimator;
        public Button pauseButton;

        public RectTransform[] transformsToMoveUpWhenBanner;
        public Canvas mainCanvas;

        public Sprite unlockedBackground, unlockedSpecialBackground, unlockedAllBackground;
        public GameObject score;

        public ContextualPopupWindow popup;
        public Animator popupAnimator;
        /// <summary>
        /// True from the moment a popup is dequeued until its hide delay ends; while it is set,
        /// Update shows nothing new.
        /// </summary>
        private bool isPopupUp = false;

        public RectTransform[] rectsBlockingShooting;

        /// <summary>
        /// Filled by AddFishUnlockedPopup and AddUnlockedAllPopup and drained one entry at a time
        /// in Update, so several unlocks in one frame show in sequence.
        /// </summary>
        private Queue<ContextualPopupInfo> popupQueue = new Queue<ContextualPopupInfo>();

        /// <summary>
        /// Toggles the whole GameObject, the same way as the inherited active property.
        /// </summary>
        public bool visible
        {
            set { gameObject.SetActive(value); }
            get { return gameObject.activeSelf; }
        }

        private void Awake()
        {
            pauseButton.onClick.AddListener(OnClickPause);
            // Plays the points text animations at a quarter of normal speed.
            pointsTextAnimator.speed = 0.25f;
        }

        private void Update()
        {
            if (!isPopupUp)
            {
                if (popupQueue.Count > 0)
                {
                    // The flag is set only after the popup has been started, and it stays set
                    // until WaitForAnotherPopupCoroutine clears it.
                    ShowContextualPopup(popupQueue.Dequeue());
                    isPopupUp = true;
                }
            }
        }

        public override void StartState()
        {
            TimeManagerBehaviour.get.pause = false;

            angryAnimalSpawner.SetActive(SessionInfo.gameMode == SessionInfo.GameMode.SURVIVE);
            score.SetActive(SessionInfo.gameMode == SessionInfo.GameMode.SURVIVE);
            HeyzapHelper.RemoveBanner();
            HeyzapHelper.ShowBannerAndTryAgainIfErrorForState("gameplay");
        }

        public override void UpdateState()
        {
            AdjustTransformsPositionAccordingToBannerHeight();
        }

        /// <summary>
        /// Stored in canvas units, meaning pixels divided by the canvas scaleFactor; for example, a
        /// 100 px banner on a canvas with scaleFactor 2 is stored as 50.
        /// </summary>
        private float lastBannerHeight = 0f;
        private void AdjustTransformsPositionAccordingToBannerHeight()
        {
            bool needsToAdjust = false;

            Rect bannerDimensions = new Rect();
            if (Heyzap.HZBannerAd.GetCurrentBannerDimensions(ref bannerDimensions))
            {
                if (lastBannerHeight != bannerDimensions.height)
                {
                    lastBannerHeight = bannerDimensions.height / mainCanvas.scaleFactor;
                    needsToAdjust = true;
                }
            }
            else if (lastBannerHeight > 0f)
            {
                lastBannerHeight = 0f;
                needsToAdjust = true;
            }

            if (needsToAdjust)
            {
                foreach (RectTransform t in transformsToMoveUpWhenBanner)
                {
                    // Replaces anchoredPosition outright with (0, height), so any x offset set in
                    // the editor is lost.
                    t.anchoredPosition = Vector2.up * lastBannerHeight;
                }
            }
        }

        public override void FinishState()
        {
            // Stops pending popup timers; because isPopupUp is cleared, queued popups resume when
            // the state is entered again.
            this.StopAllCoroutines();
            this.isPopupUp = false;

            // Game time is paused whenever gameplay is left, for example when switching to Pause.
            TimeManagerBehaviour.get.pause = true;

            HeyzapHelper.RemoveBanner();
            if (DuckHunterModel.get.HasToShowGlobalBanner())
            {
                HeyzapHelper.ShowBanner();
            }
        }

        public void Reset()
        {
            this.StopAllCoroutines();
            // Unlike FinishState, this also drops every popup that is still waiting.
            this.popupQueue = new Queue<ContextualPopupInfo>();
            this.isPopupUp = false;

            SetPointsCount(0);
            SetReloadState(1f);
        }

        public void SetReloadState(float reloadProgress)
        {
            reloadBar.fillAmount = reloadProgress;
        }

        public void SetPointsCount(uint pointsCount)
        {
            // The score object is hidden outside SURVIVE mode, and in that case the text is left
            // unchanged.
            if (score.activeSelf)
            {
                pointsText.text = pointsCount.ToString();
            }
        }

        /// <summary>
        /// Each blocking rect tests the point in its own local space; the method returns false on
        /// the first hit, and an empty array always yields true.
        /// </summary>
        public bool CheckIfCanShootOver(Vector2 pointOnScreen)
        {
            foreach (RectTransform rect in rectsBlockingShooting)
            {
                Vector3 calc = rect.InverseTransformPoint(pointOnScreen);
                if (rect.rect.Contains(calc))
                {
                    return false;
                }
            }

            return true;
        }

        public void BumpPointsText()
        {
            if (score.activeSelf)
            {
                pointsTextAnimator.GetComponent<Animator>().SetTrigger("Bump");
            }
        }

        public void AddFishUnlockedPopup(AnimalBehaviour fish)
        {
            ContextualPopupInfo info = new ContextualPopupInfo()
            {
                title = fish.fishName,
                icon = fish.icon,
                background = GetBackground(fish.isSpecial)
            };

            popupQueue.Enqueue(info);
        }

        public void AddUnlockedAllPopup()
        {
            // An empty title and a null icon make ShowContextualPopup hide the icon with alpha 0,
            // so only the all-unlocked background shows.
            ContextualPopupInfo info = new ContextualPopupInfo()
            {
                title = string.Empty,
                icon = null,
                background = unlockedAllBackground,
            };

            popupQueue.Enqueue(info);
        }

        public void ShowContextualPopup(ContextualPopupInfo info)
        {
            popup.titleField.text = info.title;

            // Missing sprites are hidden by setting alpha to 0 instead of deactivating the image,
            // and the old sprite is left assigned.
            if (info.icon != null)
            {
                popup.iconImage.color = new Color(1, 1, 1, 1);
                popup.iconImage.sprite = info.icon;
            }
            else
            {
                popup.iconImage.color = new Color(1, 1, 1, 0);
            }

            if (info.background != null)
            {
                popup.background.color = new Color(1, 1, 1, 1);
                popup.background.sprite = info.background;
            }
            else
            {
                popup.background.color = new Color(1, 1, 1, 0);
            }

            popupAnimator.SetTrigger("Show");

            // Cancels any hide sequence still pending from an earlier popup, so its Hide trigger
            // or flag reset cannot land during this one.
            this.StopAllCoroutines();
            StartCoroutine(HidePopupCoroutine(popup));
        }

        private Sprite GetBackground(bool isSpecial)
        {
            return isSpecial ? unlockedSpecialBackground : unlockedBackground;
        }

        private IEnumerator HidePopupCoroutine(ContextualPopupWindow popup)
        {
            // A popup occupies the queue for showDuration + hideDuration; for example, 2 + 0.5
            // means the next popup can start after 2.5 s.
            yield return new WaitForSeconds(popup.showDuration);

            popupAnimator.SetTrigger("Hide");
            StartCoroutine(WaitForAnotherPopupCoroutine(popup));
        }

        private IEnumerator WaitForAnotherPopupCoroutine(ContextualPopupWindow popup)
        {
            yield return new WaitForSeconds(popup.hideDuration);

            isPopupUp = false;
        }

        private void OnClickPause()
        {
            // Clicks are ignored while this state's GameObject is inactive.
            if (active)
            {
                StateMachine.get.ChangeStateTo("Pause");
            }
        }

        /// <summary>
        /// Holds the title and sprites for one popup; a null sprite hides that image.
        /// </summary>
        public class ContextualPopupInfo
        {
            public string title;
            public Sprite background, icon;
        }
    }

}
