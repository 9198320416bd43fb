// Stand-in for the Google Analytics V3 Unity plugin: hits are queued and printed when dispatched.
using System;
using System.Collections.Generic;

public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour
{
    private readonly List<string> hits = new List<string>();

    public void StartSession()
    {
        Console.WriteLine("analytics: session started");
    }

    public void LogScreen(string title)
    {
        hits.Add("screen " + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        hits.Add($"event {builder.GetEventCategory()}/{builder.GetEventAction()}/{builder.GetEventLabel()} {builder.GetEventValue()}");
    }

    public void DispatchHits()
    {
        foreach (string hit in hits) Console.WriteLine("analytics: " + hit);
        hits.Clear();
    }
}

public class EventHitBuilder
{
    private string category, action, label;
    private long value;

    public EventHitBuilder SetEventCategory(string category) { this.category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { this.action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { this.label = label; return this; }
    public EventHitBuilder SetEventValue(long value) { this.value = value; return this; }

    public string GetEventCategory() { return category; }
    public string GetEventAction() { return action; }
    public string GetEventLabel() { return label; }
    public long GetEventValue() { return value; }
}
