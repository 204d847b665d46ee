/*
 * Singleton that coordinates advert plugins for named ad spaces. Start waits for RSPCore.fuzznet
 * and FuzzNetWWWSpool.Singleton, then sends a priority request whose response sets
 * videoRewardValue and each space's priorityList. DisplayAdvert and TestForAvailability both start
 * _InternalAdvertRequest, which polls each plugin that supports the space's size and has a
 * priority, waits up to 1.5 unscaled seconds, and picks the lowest priority number that has an
 * advert. The other plugins are asked to cache, then the chosen plugin displays and/or the
 * availability callback fires. A plugin calls AdvertComplete when its advert ends, which reports
 * to the stored display callback and recaches the active space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FFAdverts : MonoBehaviour 
{
	public static FFAdverts instance { get; private set; }

	private const bool AUTO_RECACHE = true;
	/// <summary>
	/// Measured with unscaled time, so a paused Time.timeScale does not stretch the wait.
	/// </summary>
	private const float AVAILABILITY_TIMEOUT_SECONDS = 1.5f;

	/// <summary>
	/// Static, so SetAdsEnabled takes effect before any instance exists and is kept across
	/// destroyed instances.
	/// </summary>
	private static bool _adsEnabled = true;

	private static bool _connected;
	private SpidersFuzzNetter _fuzznet;

	private List<IAdvertPlugin> _adPlugins = new List<IAdvertPlugin>();
	private IAdvertPlugin _fallbackPlugin;

	/// <summary>
	/// Spaces are looked up linearly by name; the first match wins and a miss throws.
	/// </summary>
	public AdSpaceData[] adSpaces;

	/// <summary>
	/// Stays at 10 until the priority response overwrites it with VideoReward.
	/// </summary>
	public int videoRewardValue = 10;

	/// <summary>
	/// Consulted only for spaces with no priorityList; returning -1 excludes the plugin from that
	/// request.
	/// </summary>
	[HideInInspector] public DefaultPriorityFunction defaultPriorityMethod;

	/// <summary>
	/// Holds at most one callback per space name; an entry is removed after it fires.
	/// </summary>
	private Dictionary<string, System.Action<bool>> availabilityCallbacks;
	/// <summary>
	/// Only one display is tracked: a second DisplayAdvert overwrites both fields, so a later
	/// completion reports to the newest callback.
	/// </summary>
	private System.Action<AdDisplayResult> _displayCallback;
	private AdSpaceData _activeSpace;

	public delegate int DefaultPriorityFunction(string space, string plugin);

	private void Awake()
	{
		// The first instance wins and survives scene loads; later copies destroy their whole
		// GameObject.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			_adPlugins = new List<IAdvertPlugin>();
		}
		else if (this != instance)
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(_DelayNetworkInit());		
	}

	private IEnumerator _DelayNetworkInit()
	{
		//wait for the services to be initialized
		while (RSPCore.fuzznet == null)
			yield return null;

		while (FuzzNetWWWSpool.Singleton == null)
			yield return null;

		_fuzznet = RSPCore.fuzznet;
		_NetworkConnectionSuccess(_fuzznet);
	}

	void OnDestroy()
	{
		if (this == instance)
		{
			instance = null;
		}

		// Each plugin is told it is being removed so it can drop its SDK hooks before the list is
		// cleared.
		for (int i = 0; i < _adPlugins.Count; i++)
		{
			if (_adPlugins[i] != null)
			{
				_adPlugins[i].OnPluginRemoved();
			}
		}

		_adPlugins.Clear();
	}

	public void SetLocalFallback(IAdvertPlugin localPlugin)
	{
		// Null removes the current fallback from the list; a plugin is registered through
		// AddPlugin and is recorded as the fallback even if AddPlugin refuses it as a duplicate.
		if (localPlugin == null)
		{
			if (_fallbackPlugin != null)
			{
				_adPlugins.Remove(_fallbackPlugin);
			}
		}
		else
		{
			AddPlugin(localPlugin);
		}
		_fallbackPlugin = localPlugin;
	}

	public void AddPlugin(IAdvertPlugin plugin)
	{
		bool add = false;
		for (int i = 0; i < _adPlugins.Count; i++)
		{
			// Duplicates are detected by GetPriorityName, not by reference, so a second plugin
			// with the same name is refused with a warning.
			if (_adPlugins[i].GetPriorityName().Equals(plugin.GetPriorityName()))
			{
				add = true;
				break;
			}
		}

		if (!add)
			_adPlugins.Add(plugin);
		else
			Debug.LogWarning("Plugin: " + plugin.GetPriorityName() + " already registered.");
	}

	public void RemovePlugin(IAdvertPlugin plugin)
	{
		if (plugin != null)
		{
			_adPlugins.Remove(plugin);
			// The plugin is notified even if it was not in the list.
			plugin.OnPluginRemoved();
		}
	}

	/// <summary>
	/// One request is created per polled plugin; the plugin calls SetResult now or later, and
	/// results that arrive after the timeout are ignored.
	/// </summary>
	public class AdAvailabilityRequest
	{
		public bool  hasAdvert = false;
		public int priority;

		public string adSpace;
		public AdvertSize size;

		public IAdvertPlugin plugin;

		public bool isComplete { get; private set; }

		public void SetResult(bool result)
		{
			hasAdvert = result;
			isComplete = true;
		}
	}

	public void GetAdForSpace(string space)
	{
		if (!_adsEnabled)
			return;

		GetAdForSpace(GetAdSpaceData(space));
	}

    public void GetAdForSpace(AdSpaceData adSpace)
    {
		if (!_adsEnabled)
			return;
        
		for (int i = 0; i < _adPlugins.Count; i++)
        {
            // Caching goes to every plugin that supports the size, whether or not it has a
            // priority for this space.
            if (DoesSupportAdSize(_adPlugins[i].GetSupportingFlags(), adSpace.size))
            {
                _adPlugins[i].GetAdForSpace(adSpace);
            }
        }
    }

	public void RemoveAdFromSpace(string space)
	{
		for (int i = 0; i < _adPlugins.Count; i++)
		{
			_adPlugins[i].RemoveAdFromSpace(space);
		}
	}

	public void DisplayAdvert(string space, Action<AdDisplayResult> callback)
	{
		// When ads are disabled, the callback gets Failed synchronously before this method
		// returns.
		if (!_adsEnabled)
		{
			callback(AdDisplayResult.Failed);
			return;
		}

		AdSpaceData data = GetAdSpaceData(space);

		if (data == null)
		{
			callback(AdDisplayResult.Failed);
			return;
		}

		_displayCallback = callback;
		_activeSpace = data;

		// Later the callback receives Failed from the coroutine if no plugin has an advert,
		// otherwise a result from AdvertComplete when the plugin reports back.
		StartCoroutine(_InternalAdvertRequest(data, true));
	}

	public AdvertSize GetSpaceSize(string name)
	{
		for (int i = 0; i < adSpaces.Length; i++)
		{
			if (adSpaces[i].name.Equals(name))
			{
				return adSpaces[i].size;
			}
		}

		throw new System.Exception("Error: Advert space not defined in the adSpaces array, unable to retrieve size for the advert.");
	}

	public AdSpaceData GetAdSpaceData(string space)
	{
		for (int i = 0; i < adSpaces.Length; i++)
		{
			if (adSpaces[i].name.Equals(space))
			{
				return adSpaces[i];
			}
		}
		
		throw new System.Exception("Error: Advert space not defined in the adSpaces array, unable to retrieve data for the space.");
	}

	private IEnumerator _InternalAdvertRequest(AdSpaceData adSpace, bool displayIfAvailable = false)
	{
		Debug.Log("Checking for advert availability for space: " + adSpace.name);
		List<AdAvailabilityRequest> requests = new List<AdAvailabilityRequest>();
		int i = 0;

		string requestedFrom = string.Empty;

		for (i = 0; i < _adPlugins.Count; i++)
		{
			if (DoesSupportAdSize(_adPlugins[i].GetSupportingFlags(), adSpace.size))
			{
                int prio = -1;
                
                // The network list takes precedence over defaultPriorityMethod; if neither exists,
                // prio stays -1 and the plugin is skipped.
                if (adSpace.priorityList != null)
                {
                    prio = adSpace.priorityList.GetPriority(_adPlugins[i].GetPriorityName());
                }
                else if (defaultPriorityMethod != null)
                {
                    prio = defaultPriorityMethod(adSpace.name, _adPlugins[i].GetPriorityName());
                }

				if (prio != -1)
				{
					AdAvailabilityRequest tempRequest = new AdAvailabilityRequest();
                    tempRequest.adSpace = adSpace.name;
					tempRequest.size = adSpace.size;
					tempRequest.plugin = _adPlugins[i];
					tempRequest.priority = prio;

					requests.Add(tempRequest);
                    requestedFrom = requestedFrom + (requestedFrom.Length > 0 ? "\n" : string.Empty) + _adPlugins[i].GetPriorityName();
					// The request is added before polling, so a plugin that answers synchronously
					// is still counted.
					_adPlugins[i].IsAdAvailable(tempRequest);
				}
				else
				{
					Debug.Log("Plugin: " + _adPlugins[i].GetPriorityName() + " Not in the priority list for adSpace.");
				}
			}
			else
			{
				Debug.Log("Plugin: " + _adPlugins[i].GetPriorityName() + " Does not support this size");
			}
		}

		Debug.LogWarning("Valid plugins polled: " + requestedFrom);

		bool complete = false;
		float timeout = 0;
		// With three requests where one never answers, the loop yields each frame until 1.5 s
		// accumulates, about 90 frames at 60 fps. With no requests, it exits after a single yield.
		while (!complete && timeout < AVAILABILITY_TIMEOUT_SECONDS)
		{
			timeout += Time.unscaledDeltaTime;
			complete = true;
            i = 0;
			while (i < requests.Count)
			{
				if (!requests[i].isComplete)
				{
					complete = false;
				}
                i++;
			}
			yield return null;
		}

		int priority = int.MaxValue;
		IAdvertPlugin priorityPlugin = null;
        i = 0;

		while (i < requests.Count)
		{
			if (requests[i].isComplete && requests[i].hasAdvert)
			{
				// The strict comparison means ties keep the earlier plugin in _adPlugins order.
				// For example, with available priorities 2 and 1, the plugin with 1 is chosen.
				if (requests[i].priority < priority)
				{
					priorityPlugin = requests[i].plugin;
					priority = requests[i].priority;
				}
			}
			else
			{
				if (requests[i].hasAdvert)
				{
					FFFlurry.LogEventWithParameters("AdvertNotAvailable", new Dictionary<string, string>() { { "Network", requests[i].plugin.GetPriorityName() } }, false);
				}
				// Plugins that timed out or had no advert are asked to cache one for the next
				// request.
				requests[i].plugin.GetAdForSpace(adSpace);
			}
            i++;
		}

		if (displayIfAvailable)
		{
			if (priorityPlugin != null)
			{
				priorityPlugin.DisplayAdForSpace(adSpace);
			}
			else if (_displayCallback != null)
			{
				_displayCallback(AdDisplayResult.Failed);
			}
		}

		if (availabilityCallbacks != null && availabilityCallbacks.ContainsKey(adSpace.name))
		{
			// The callback gets true only when a plugin was chosen; removing the entry lets the
			// next TestForAvailability start a fresh request.
			availabilityCallbacks[adSpace.name].Invoke(priorityPlugin != null);
			availabilityCallbacks.Remove(adSpace.name);
		}
	}

	private void _NetworkConnectionSuccess(SpidersFuzzNetter fuzzNetter)
	{
		_fuzznet = fuzzNetter;

		//Now ask the network for priorities
		EvneDor.AdPriority.AdPriority.GetAdPriority adPriReq =
			new EvneDor.AdPriority.AdPriority.GetAdPriority("GooglePlay");

		// This callback runs later. Until it does, every priorityList is null and requests rely on
		// defaultPriorityMethod, and on error the lists are left as they were.
		adPriReq.fuzznetRequestCompleteCallback = (EvneDor.FuzzNetRequest request) =>
		{
			if (request.fuzznetError != null)
			{
				Debug.LogError("FuzzNetError: " + request.fuzznetError.message);
			}
			else if (request.fuzznetResponse != null)
			{
				EvneDor.AdPriority.AdPriority.GetAdPriorityResponse response = request.fuzznetResponse as EvneDor.AdPriority.AdPriority.GetAdPriorityResponse;
				if (response != null)
				{
					//Success
					Debug.LogWarning("VideoReward value: " + response.VideoReward);

					videoRewardValue = response.VideoReward;

					for (int i = 0; i < adSpaces.Length; i++)
					{

						Debug.Log("Looking for priority list for sector: " + adSpaces[i].name);

						// A null sector leaves this space on defaultPriorityMethod.
						adSpaces[i].priorityList = response.GetSector(adSpaces[i].name);

						if (adSpaces[i].priorityList == null)
							Debug.LogWarning("AD-WARNING: unable to retrieve priority list for ad space: " + adSpaces[i].name);
					}
				}
			}
			else
			{
				Debug.Log("Failed to return PriorityResponse object.");
			}
		};

		// Set when the request is sent, not when a response arrives.
		_connected = true;
		_fuzznet.Send(adPriReq);
	}

	public static bool DoesSupportAdSize(AdvertSupport supportFlags, AdvertSize size)
	{
		// Banners need the Banners flag, while Fullscreen accepts any of Fullscreen,
		// RewardingVideo or Video, and any other size returns false. For example, Fullscreen |
		// Video | RewardingVideo gives false for BannerTop and true for Fullscreen.
		switch (size)
		{
		case AdvertSize.BannerTop:
		case AdvertSize.BannerBottom:
			return (supportFlags & AdvertSupport.Banners) == AdvertSupport.Banners;
		case AdvertSize.Fullscreen:
			return ((supportFlags & AdvertSupport.Fullscreen) == AdvertSupport.Fullscreen) ||
				((supportFlags & AdvertSupport.RewardingVideo) == AdvertSupport.RewardingVideo) ||
				((supportFlags & AdvertSupport.Video) == AdvertSupport.Video);
		}
		return false;
	}

	public static void SetAdsEnabled(bool enabled)
	{
		_adsEnabled = enabled;
	}


	[Serializable]
	public class AdSpaceData
	{
		public string name;
		public string iosID;
		public string androidID;
		public string amazonID;

		public AdvertSize size;

		[HideInInspector]
		public EvneDor.AdPriority.AdPriority.AdSector priorityList;
	}

	public void TestForAvailability(string space, System.Action<bool> resultCallback)
	{
		if (availabilityCallbacks == null)
		{
			availabilityCallbacks = new Dictionary<string, System.Action<bool>>();
		}
		// For a space already pending, only the callback is swapped and no second coroutine
		// starts, so the earlier callback is never invoked.
		if (availabilityCallbacks.ContainsKey(space))
		{
			availabilityCallbacks[space] = resultCallback;
		}
		else
		{
			availabilityCallbacks.Add(space, resultCallback);
			StartCoroutine(_InternalAdvertRequest(GetAdSpaceData(space), false));
		}
		
	}

	public enum AdDisplayResult
	{
		Complete = 0,
		Failed = 1,
		Unknown = 2,
		Cached = 3,
	}

	public void AdvertComplete(bool success = true)
	{
		if (_displayCallback != null)
		{
			_displayCallback(success ? AdDisplayResult.Complete : AdDisplayResult.Failed);
		}
		// The active space is recached after every completion, including failures, and
		// _activeSpace is never cleared, so each later completion recaches it again.
		if (_activeSpace != null)
		{
			GetAdForSpace(_activeSpace);
		}
	}
}
