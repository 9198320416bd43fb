/*
 * Keeps a static registry of every Animator that has this component and pauses or resumes them all
 * at once by toggling enabled. PauseAll remembers only the animators it actually disabled, so
 * UnpauseAll leaves those that were already off untouched, and a second PauseAll adds nothing.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Gameplay
{
    [RequireComponent(typeof(Animator))]
    public class PausableAnimatorBehaviour : MonoBehaviour
    {
        static List<Animator> pausables = new List<Animator>();
        static List<Animator> paused = new List<Animator>();

        public static void PauseAll()
        {
            foreach (var pausable in pausables)
            {
                if (pausable.enabled)
                {
                    pausable.enabled = false;
                    paused.Add(pausable);
                }
            }
        }

        public static void UnpauseAll()
        {
            foreach (var pausedAnimator in paused)
            {
                pausedAnimator.enabled = true;
            }

            paused.Clear();
        }

        Animator animator;

        void Awake()
        {
            animator = GetComponent<Animator>();
            pausables.Add(animator);
        }

        /// <summary>
        /// Removing from both lists keeps the static registry free of destroyed animators.
        /// </summary>
        void OnDestroy()
        {
            pausables.Remove(animator);
            paused.Remove(animator);
        }
    }
}
