// Stand-in for Prime31's Flurry Analytics plugin (FlurryAnalytics): prints the session start and each event it is given.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey, bool enableCrashReporting)
        {
            Debug.Log("[Flurry] startSession(key " + apiKey + ", crash reporting " + enableCrashReporting + ")");
        }

        public static void logEvent(string eventName, bool isTimed)
        {
            Debug.Log("[Flurry] logEvent " + eventName + (isTimed ? " (timed)" : ""));
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
        {
            string text = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Flurry] logEvent " + eventName + " {" + text + "}" + (isTimed ? " (timed)" : ""));
        }
    }
}
