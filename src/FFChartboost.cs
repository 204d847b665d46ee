/*
 * Adapts the Chartboost interstitial SDK to FFAdverts as an IAdvertPlugin. The first construction
 * initializes the SDK and subscribes static dismissal handlers that report to
 * FFAdverts.AdvertComplete. The static events pass subscriptions straight through to the
 * Chartboost events, so the SDK class holds the subscribers. Interstitials are cached and shown by
 * space name, while availability checks the fixed "None" location.
 */
using UnityEngine;
using System;

public class FFChartboost : IAdvertPlugin 
{
    public FFChartboost(string key, string signature)
    {
        // Only the first construction initializes and sets instance; later objects leave instance
        // pointing at the first one, and the handlers are not added twice.
        if (instance == null)
        {
            Init(key, signature);
            instance = this;
        }
    }

    public static FFChartboost instance { get; private set; }

    /// <summary>
    /// The add and remove accessors forward to the SDK event, so there is no backing delegate in
    /// this class.
    /// </summary>
    public static event Action<string> onInterstitalCached
    {
        add { Chartboost.didCacheInterstitialEvent += value; }
        remove { Chartboost.didCacheInterstitialEvent -= value; }
    }

    public static event Action<string> onInterstitialCacheFailed
    {
        add { Chartboost.didFailToCacheInterstitialEvent += value; }
        remove { Chartboost.didFailToCacheInterstitialEvent -= value; }
    }

    public static event Action<string> onInterstitialDismissed
    {
        add { Chartboost.didFinishInterstitialEvent += value; }
        remove { Chartboost.didFinishInterstitialEvent -= value; }
    }

    public static event Action onMoreAppsCached
    {
        add { Chartboost.didCacheMoreAppsEvent += value; }
        remove { Chartboost.didCacheMoreAppsEvent -= value; }
    }

    public static event Action onMoreAppsCacheFailed
	{
		add { Chartboost.didFailToCacheMoreAppsEvent += value; }
        remove { Chartboost.didFailToCacheMoreAppsEvent -= value; }
	}

    public static event Action<string> onMoreAppsDismissed
	{
		add { Chartboost.didFinishMoreAppsEvent += value; }
        remove { Chartboost.didFinishMoreAppsEvent -= value; }
	}

    /// <summary>
    /// Calling Init again subscribes the handlers a second time, so each dismissal would call
    /// AdvertComplete twice.
    /// </summary>
    public static void Init(string key, string signature)
    {
        Chartboost.init(key, signature, string.Empty, string.Empty, true);
		onInterstitialDismissed += InterstitialComplete;
		onMoreAppsDismissed += MoreAppsComplete;
	}

	private static void InterstitialComplete(string reason)
	{
		// Only a case-insensitive "close" reason counts as completion; any other reason leaves the
		// display callback waiting.
		if (reason.Equals("close", StringComparison.OrdinalIgnoreCase) && FFAdverts.instance != null)
		{
			FFAdverts.instance.AdvertComplete(true);
		}
	}

	private static void MoreAppsComplete(string reason)
	{
		// A more-apps dismissal reports success whatever the reason.
		if (FFAdverts.instance != null)
		{
			FFAdverts.instance.AdvertComplete(true);
		}
	}

	public string GetPriorityName()
	{
		return "Chartboost";
	}

	public void IsAdAvailable(FFAdverts.AdAvailabilityRequest requestObject)
	{
		// The result is set synchronously, so the request is complete on the coroutine's first
		// poll.
		requestObject.SetResult(Chartboost.hasCachedInterstitial("None"));
	}

    public void GetAdForSpace(FFAdverts.AdSpaceData adSpace)
    {
        // The advert is cached under the space name, the same location DisplayAdForSpace shows.
        CacheInterstitial(adSpace.name);
    }

    public void DisplayAdForSpace(FFAdverts.AdSpaceData adSpace)
    {
        Chartboost.showInterstitial(adSpace.name);
    }
    
	public void RemoveAdFromSpace(string spaceName)
	{
        
	}

    public AdvertSupport GetSupportingFlags()
    {
        return AdvertSupport.Fullscreen | AdvertSupport.Video | AdvertSupport.RewardingVideo;
    }

	public void OnPluginRemoved()
	{
		// After this, interstitial dismissals no longer reach FFAdverts through this handler.
		Chartboost.didFinishInterstitialEvent -= InterstitialComplete;
	}

    public static bool HasInterstitial()
    {
        return Chartboost.hasCachedInterstitial("None");
    }

    public static void CacheInterstitial(string location)
    {
        Chartboost.cacheInterstitial(location);
    }

    /// <summary>
    /// Showing through this helper bypasses FFAdverts, yet a "close" dismissal still calls
    /// AdvertComplete, which reports to whatever display callback is stored there.
    /// </summary>
    public static void ShowInterstitial(string location)
    {
        Chartboost.showInterstitial(location);
    }

    public static void CacheMoreApps()
    {
        Chartboost.cacheMoreApps(null);
    }

    public static void ShowMoreApps()
    {
        Chartboost.showMoreApps();
    }
}
