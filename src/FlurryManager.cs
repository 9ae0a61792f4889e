using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stand-in for the analytics service (Flurry), which cannot be had here: each event and its
/// parameters are only written to the log.
/// </summary>
public class FlurryManager : SingletonAuto<FlurryManager> {
    public void LogEvent(string eventName, Dictionary<string, string> parameters) {
        Debug.Log("[analytics] " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}
