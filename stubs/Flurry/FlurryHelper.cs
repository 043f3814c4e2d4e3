// Stand-in for the Flurry analytics helper (records each event in the log)
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryHelper
{
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("Flurry event " + eventName + " {" + args + "}" + (isTimed ? " timed" : ""));
    }
}
