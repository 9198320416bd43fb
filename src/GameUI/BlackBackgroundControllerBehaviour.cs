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

        private void Awake()
        {
            if (image == null)
            {
                image = GetComponent<Image>();
            }
        }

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
            if (image == null)
            {
                Debug.LogWarning("BlackBackgroundControllerBehaviour has no image to hide");
                return;
            }

            image.enabled = false;
        }

        private void ShowWithAlpha(float alpha)
        {
            if (image == null)
            {
                Debug.LogWarning("BlackBackgroundControllerBehaviour has no image to show");
                return;
            }

            Color color = image.color;
            color.a = alpha;
            image.color = color;
            image.enabled = true;
        }
    }
}
