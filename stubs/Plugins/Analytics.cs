// Stand-in for the analytics plug-in: the tracker behaviour and its event hit builder. Each screen
// and event hit is printed, one line each, instead of being sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogScreen(string title)
    {
        Debug.Log("Analytics screen: " + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("Analytics event: " + builder);
    }
}

public class EventHitBuilder
{
    private readonly List<string> _parts = new List<string>();

    public EventHitBuilder SetEventCategory(string category)
    {
        return Add("category", category);
    }

    public EventHitBuilder SetEventAction(string action)
    {
        return Add("action", action);
    }

    public EventHitBuilder SetEventLabel(string label)
    {
        return Add("label", label);
    }

    public EventHitBuilder SetCustomDimension(int index, string value)
    {
        return Add("dimension" + index, value);
    }

    public EventHitBuilder SetCustomMetric(int index, string value)
    {
        return Add("metric" + index, value);
    }

    private EventHitBuilder Add(string key, string value)
    {
        _parts.Add(key + "=" + value);
        return this;
    }

    public override string ToString()
    {
        return string.Join(" ", _parts.ToArray());
    }
}
