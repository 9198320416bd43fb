/*
 * Dims the screen by enabling one full-screen image at either of two inspector-set alphas, keeping
 * its RGB.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// Full-screen black image behind windows. Only the image is switched; the object stays active.
    /// </summary>
    public class BlackBackgroundControllerBehaviour : MonoBehaviourSingleton<BlackBackgroundControllerBehaviour>
    {
        public Image image;

        public float normalAlpha = 0.6f;
        public float darkerAlpha = 0.85f;

        public void Show()
        {
            ShowWithAlpha(normalAlpha);
        }

        public void ShowDarker()
        {
            ShowWithAlpha(darkerAlpha);
        }

        public void Hide()
        {
            image.enabled = false;
        }

        private void ShowWithAlpha(float alpha)
        {
            // Color is a struct, so a copy is changed and assigned back; setting image.color.a
            // directly would not compile.
            Color color = image.color;
            color.a = alpha;
            image.color = color;
            image.enabled = true;
        }
    }
}
