/*
 * Stand-in for the Google Analytics v4 plugin; nothing is sent. The component keeps each hit it is
 * given, as text, in Hits and writes it to the log. EventHitBuilder and TimingHitBuilder hold the
 * fields their setters are given.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>Each hit logged, in order.</summary>
    public readonly List<string> Hits = new List<string>();

    void Keep(string hit)
    {
        Hits.Add(hit);
        Debug.Log("[GAv4] " + hit);
    }

    public void LogScreen(string title) { Keep("screen " + title); }

    public void LogEvent(EventHitBuilder builder)
    {
        Keep("event " + builder.category + " > " + builder.action + " > " + builder.label + " > " + builder.value);
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        Keep("timing " + builder.category + " > " + builder.name + " > " + builder.interval);
    }
}

public class EventHitBuilder
{
    internal string category = "";
    internal string action = "";
    internal string label = "";
    internal long value;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        action = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        label = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        value = eventValue;
        return this;
    }
}

public class TimingHitBuilder
{
    internal string category = "";
    internal string name = "";
    internal long interval;

    public TimingHitBuilder SetTimingCategory(string timingCategory)
    {
        category = timingCategory;
        return this;
    }

    public TimingHitBuilder SetTimingName(string timingName)
    {
        name = timingName;
        return this;
    }

    public TimingHitBuilder SetTimingInterval(long timingInterval)
    {
        interval = timingInterval;
        return this;
    }
}
