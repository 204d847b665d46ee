// Stand-in for the Chartboost SDK: Chartboost. Caching an interstitial (or the more-apps page) succeeds at once and
// fires its cached event; a cached location reports an interstitial available. Showing prints the ad, the player
// closes it at once, and the finish event fires with the reason "close" (the location's cache is used up).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Chartboost
{
    public static event Action<string> didCacheInterstitialEvent;
    public static event Action<string> didFailToCacheInterstitialEvent;
    public static event Action<string> didFinishInterstitialEvent;
    public static event Action didCacheMoreAppsEvent;
    public static event Action didFailToCacheMoreAppsEvent;
    public static event Action<string> didFinishMoreAppsEvent;

    private const string CloseReason = "close";

    private static bool s_Initialised;
    private static readonly HashSet<string> s_CachedInterstitials = new HashSet<string>();
    private static bool s_MoreAppsCached;

    public static void init(string appId, string appSignature, string iosAppId, string iosAppSignature, bool shouldRequestInterstitialsInFirstSession)
    {
        s_Initialised = true;
        Debug.Log("Chartboost: init(" + appId + ", " + appSignature + ")");
    }

    private static string Location(string location)
    {
        return string.IsNullOrEmpty(location) ? "Default" : location;
    }

    public static void cacheInterstitial(string location)
    {
        location = Location(location);
        Debug.Log("Chartboost: cacheInterstitial(" + location + ")");
        if (!s_Initialised)
        {
            if (didFailToCacheInterstitialEvent != null)
            {
                didFailToCacheInterstitialEvent(location);
            }
            return;
        }
        s_CachedInterstitials.Add(location);
        if (didCacheInterstitialEvent != null)
        {
            didCacheInterstitialEvent(location);
        }
    }

    public static bool hasCachedInterstitial(string location)
    {
        return s_CachedInterstitials.Contains(Location(location));
    }

    public static void showInterstitial(string location)
    {
        location = Location(location);
        if (!s_Initialised)
        {
            Debug.Log("Chartboost: showInterstitial(" + location + "): not initialised, nothing shown");
            return;
        }
        s_CachedInterstitials.Remove(location);
        Debug.Log("Chartboost: showInterstitial(" + location + "): shown and closed");
        if (didFinishInterstitialEvent != null)
        {
            didFinishInterstitialEvent(CloseReason);
        }
    }

    public static void cacheMoreApps(string location)
    {
        Debug.Log("Chartboost: cacheMoreApps(" + Location(location) + ")");
        if (!s_Initialised)
        {
            if (didFailToCacheMoreAppsEvent != null)
            {
                didFailToCacheMoreAppsEvent();
            }
            return;
        }
        s_MoreAppsCached = true;
        if (didCacheMoreAppsEvent != null)
        {
            didCacheMoreAppsEvent();
        }
    }

    public static void showMoreApps()
    {
        if (!s_Initialised)
        {
            Debug.Log("Chartboost: showMoreApps: not initialised, nothing shown");
            return;
        }
        s_MoreAppsCached = false;
        Debug.Log("Chartboost: showMoreApps: shown and closed");
        if (didFinishMoreAppsEvent != null)
        {
            didFinishMoreAppsEvent(CloseReason);
        }
    }
}
