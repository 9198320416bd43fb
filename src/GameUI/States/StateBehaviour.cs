/*
 * Base for every screen state: the state machine finds it by stateName, shows or hides it through
 * active, and calls StartState, UpdateState and FinishState.
 */
using UnityEngine;

namespace GameUI.States
{
    public abstract class StateBehaviour : MonoBehaviour
    {
        public string stateName;

        public bool active
        {
            set { gameObject.SetActive(value); }
            get { return gameObject.activeSelf; } 
        }

        public abstract void StartState();
        public abstract void UpdateState();
        public abstract void FinishState();
    }
}
