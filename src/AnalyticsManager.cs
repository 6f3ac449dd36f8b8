using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the game's user events to the analytics service.
/// </summary>
[RequireComponent(typeof(Singleton))]
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager get()
    {
        return Singleton.get<AnalyticsManager>();
    }

    public void RecordUserEvent(string name)
    {
        RecordUserEvent(name, new Dictionary<string, object>());
    }

    public void RecordUserEvent(string name, Dictionary<string, object> data)
    {
        StandIn.Analytics.Events.Record(name, data);
    }
}
