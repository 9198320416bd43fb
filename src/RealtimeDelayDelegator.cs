using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls actions once after a delay in real time, so they also run while game time is paused.
/// </summary>
public class RealtimeDelayDelegator : MonoBehaviourSingleton<RealtimeDelayDelegator>
{
    private class PlannedAction
    {
        public float time;
        public Action action;
    }

    private List<PlannedAction> plannedActions = new List<PlannedAction>();

    public void Plan(float seconds, Action action)
    {
        plannedActions.Add(new PlannedAction { time = Time.realtimeSinceStartup + seconds, action = action });
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;

        // Due actions are picked before any runs, so actions planned by them wait for a later frame.
        List<PlannedAction> due = plannedActions.FindAll(planned => planned.time <= now);

        foreach (PlannedAction planned in due)
        {
            // Removed just before it runs: if one throws, the rest stay planned for the next frame.
            plannedActions.Remove(planned);
            if (planned.action != null)
                planned.action();
        }
    }
}
