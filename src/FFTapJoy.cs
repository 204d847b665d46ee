using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// TapJoy wrapper: content (video/interstitial) per advert space and the offer wall. No TapJoy SDK
/// is linked, so the wrapper plays its part itself: it prints what it is asked, a requested
/// space's content is ready at once, and shown content plays to its end.
/// </summary>
public class FFTapJoy : MonoBehaviour, IAdvertPlugin
{
	public static FFTapJoy instance { get; private set; }

	private string _appID;
	private string _secretKey;
	private string _gcmSenderID;
	private bool _connected;

	private readonly HashSet<string> _cachedSpaces = new HashSet<string>();

	public static FFTapJoy GetOrCreateGameObject(string appID, string secretKey, string gcmSenderID)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("FFTapJoy");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<FFTapJoy>();
		}

		instance.Connect(appID, secretKey, gcmSenderID);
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

	/// <summary>
	/// Connects once; later calls keep the first keys.
	/// </summary>
	public void Connect(string appID, string secretKey, string gcmSenderID)
	{
		if (_connected)
		{
			return;
		}

		_appID = appID;
		_secretKey = secretKey;
		_gcmSenderID = gcmSenderID;
		_connected = !string.IsNullOrEmpty(_appID) && !string.IsNullOrEmpty(_secretKey);

		Debug.Log("FFTapJoy: connect app " + _appID + " (GCM sender " + _gcmSenderID + "): " + (_connected ? "connected" : "missing app ID or secret key"));
	}

	/// <summary>
	/// Shows the offer wall; callback gets the currency earned there (none: no offer is completed).
	/// </summary>
	public void ShowOfferWall(Action<int> callback)
	{
		if (!_connected)
		{
			Debug.LogWarning("FFTapJoy: ShowOfferWall called before connecting.");
			if (callback != null)
			{
				callback(0);
			}
			return;
		}

		Debug.Log("FFTapJoy: offer wall shown and closed, no offer completed.");
		if (callback != null)
		{
			callback(0);
		}
	}

	#region IAdvertPlugin

	public string GetPriorityName()
	{
		return "TapJoy";
	}

	public void IsAdAvailable(FFAdverts.AdAvailabilityRequest requestObject)
	{
		requestObject.SetResult(_connected && _cachedSpaces.Contains(requestObject.adSpace));
	}

	public void GetAdForSpace(FFAdverts.AdSpaceData space)
	{
		if (!_connected)
		{
			Debug.LogWarning("FFTapJoy: cannot request content for space " + space.name + ", not connected.");
			return;
		}

		Debug.Log("FFTapJoy: content requested for space " + space.name + ", ready.");
		_cachedSpaces.Add(space.name);
	}

	public void DisplayAdForSpace(FFAdverts.AdSpaceData space)
	{
		if (!_connected || !_cachedSpaces.Contains(space.name))
		{
			Debug.Log("FFTapJoy: no content ready for space " + space.name);
			if (FFAdverts.instance != null)
			{
				FFAdverts.instance.AdvertComplete(false);
			}
			return;
		}

		// Shown content is used up; the space needs a new request before it can show again.
		_cachedSpaces.Remove(space.name);
		Debug.Log("FFTapJoy: content shown for space " + space.name + " and played to its end.");
		if (FFAdverts.instance != null)
		{
			FFAdverts.instance.AdvertComplete(true);
		}
	}

	public void RemoveAdFromSpace(string spaceName)
	{
		if (_cachedSpaces.Remove(spaceName))
		{
			Debug.Log("FFTapJoy: content for space " + spaceName + " cleared.");
		}
	}

	public AdvertSupport GetSupportingFlags()
	{
		return AdvertSupport.Fullscreen | AdvertSupport.Video | AdvertSupport.RewardingVideo;
	}

	public void OnPluginRemoved()
	{
		_cachedSpaces.Clear();
	}

	#endregion
}
