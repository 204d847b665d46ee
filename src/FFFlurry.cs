using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Flurry wrapper: analytics events through the Prime31 plugin, and an advert plugin slot for
/// FFAdverts. The session starts once, with the first API key given.
/// </summary>
public class FFFlurry : MonoBehaviour, IAdvertPlugin
{
	public static FFFlurry instance { get; private set; }

	private string _apiKey;
	private bool _sessionStarted;

	public static FFFlurry GetOrCreateGameObject(string apiKey)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("FFFlurry");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<FFFlurry>();
		}

		instance.StartSession(apiKey);
		return instance;
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void StartSession(string apiKey)
	{
		if (_sessionStarted)
		{
			return;
		}

		_apiKey = apiKey;
		FlurryAnalytics.startSession(_apiKey, true);
		_sessionStarted = true;
	}

	#region Analytics

	public static void LogEvent(string eventName)
	{
		LogEvent(eventName, false);
	}

	public static void LogEvent(string eventName, bool isTimed)
	{
		FlurryAnalytics.logEvent(eventName, isTimed);
	}

	public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		LogEventWithParameters(eventName, parameters, false);
	}

	public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		FlurryAnalytics.logEvent(eventName, parameters, isTimed);
	}

	#endregion
	#region IAdvertPlugin

	// The Prime31 Flurry stand-in carries analytics only (no ad space fetch/show calls), so this
	// plugin never has an advert to offer.

	public string GetPriorityName()
	{
		return "Flurry";
	}

	public void IsAdAvailable(FFAdverts.AdAvailabilityRequest requestObject)
	{
		requestObject.SetResult(false);
	}

	public void GetAdForSpace(FFAdverts.AdSpaceData space)
	{
		Debug.Log("FFFlurry: no Flurry ad service to fetch an advert for space " + space.name);
	}

	public void DisplayAdForSpace(FFAdverts.AdSpaceData space)
	{
		Debug.Log("FFFlurry: no Flurry advert to show for space " + space.name);
		if (FFAdverts.instance != null)
		{
			FFAdverts.instance.AdvertComplete(false);
		}
	}

	public void RemoveAdFromSpace(string spaceName)
	{
		Debug.Log("FFFlurry: no Flurry advert shown in space " + spaceName);
	}

	public AdvertSupport GetSupportingFlags()
	{
		return AdvertSupport.Banners | AdvertSupport.Fullscreen | AdvertSupport.Video | AdvertSupport.RewardingVideo;
	}

	public void OnPluginRemoved()
	{
		// No advert hooks were set, and the analytics session stays open.
	}

	#endregion
}
