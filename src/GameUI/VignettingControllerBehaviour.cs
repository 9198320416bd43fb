/*
 * Keeps all vignette images sharing one color and starts them at 0.6 opacity. SetColor changes RGB
 * and keeps the current alpha, while SetOpacity changes alpha and keeps the current RGB. Both read
 * the current values from the first image, so the array must not be empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class VignettingControllerBehaviour : MonoBehaviourSingleton<VignettingControllerBehaviour>
    {
        public const float OPACITY_NORMAL = 0.6f;

        public Image[] vignetteImages;

        private void Awake()
        {
            SetOpacity(OPACITY_NORMAL);
        }

        public void SetColor(Color color)
        {
            Color newColor = new Color(color.r, color.g, color.b, vignetteImages[0].color.a);
            foreach (var image in vignetteImages)
            {
                image.color = newColor;
            }
        }

        public void SetOpacity(float value)
        {
            Color newColor = new Color(vignetteImages[0].color.r, vignetteImages[0].color.g, vignetteImages[0].color.b, value);
            foreach (var image in vignetteImages)
            {
                image.color = newColor;
            }
        }
    }
}
