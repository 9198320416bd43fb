using UnityEngine;
using System.Collections.Generic;
using Gameplay;

namespace GameUI.States
{
    public class StateMachine : MonoBehaviourSingleton<StateMachine>
    {
        public delegate void OnStateChanged();
        private class StateChangeInfo
        {
            public StateBehaviour nextState;
            public OnStateChanged onNextStateProcessed;
        }

        public GoogleAnalyticsV3 googleAnalitycs;

        public string startingStateName;
        public List<StateBehaviour> states = new List<StateBehaviour>();
        public StateBehaviour currentState { get; private set; }

        private Dictionary<string, StateBehaviour> stateNamesToStates = new Dictionary<string, StateBehaviour>();
        private Queue<StateChangeInfo> stateChangesInfos = new Queue<StateChangeInfo>();

        private void Awake()
        {
            foreach (StateBehaviour state in states)
            {
                stateNamesToStates.Add(state.stateName, state);
                state.active = false;
            }

            googleAnalitycs.StartSession();
            HeyzapHelper.Initialize();

            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            ChangeStateTo(startingStateName);
            ProcessNextState(stateChangesInfos.Dequeue());
        }

        public T GetCurrentStateAs<T>() where T: StateBehaviour
        {
            return currentState as T;
        }

        public bool CurrentStateIs<T>() where T : StateBehaviour
        {
            return currentState as T != null;
        }

        public void ChangeStateTo(string stateName, OnStateChanged onStateChanged = null)
        {
            StateBehaviour nextState;
            if (!stateNamesToStates.TryGetValue(stateName, out nextState))
            {
                Debug.LogWarning($"State {stateName} isn't defined!");
                return;
            }

            stateChangesInfos.Enqueue(new StateChangeInfo()
            {
                nextState = nextState,
                onNextStateProcessed = onStateChanged, 
            });
        }

        private void Update()
        {
            while(stateChangesInfos.Count > 0)
            {
                ProcessNextState(stateChangesInfos.Dequeue());
            }

            if (currentState != null)
            {
                currentState.UpdateState();
            }

#if UNITY_ANDROID
            // Back button pressed
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Heyzap.HeyzapAds.OnBackPressed();
            }
#endif
        }

        private void ProcessNextState(StateChangeInfo info)
        {
            if (currentState != null)
            {
                currentState.FinishState();
                currentState.active = false;
            }

            currentState = info.nextState;
            info.nextState = null;
            currentState.active = true;
            currentState.StartState();

            if (info.onNextStateProcessed != null)
            {
                info.onNextStateProcessed.Invoke();
                info.onNextStateProcessed = null;
            }

            googleAnalitycs.LogScreen(currentState.stateName);
            googleAnalitycs.DispatchHits();
        }
    }
}
