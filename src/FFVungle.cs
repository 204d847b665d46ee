using UnityEngine;

/// <summary>
/// Vungle wrapper: rewarded/fullscreen video. No Vungle SDK is linked, so the wrapper plays its
/// part itself: it prints what it is asked, once started it always has a video ready (Vungle
/// caches the next one itself), and a shown video plays to its end.
/// </summary>
public class FFVungle : MonoBehaviour, IAdvertPlugin
{
	public static FFVungle instance { get; private set; }

	private string _appID;
	private bool _started;

	public static FFVungle GetOrCreateGameObject(string appID)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("FFVungle");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<FFVungle>();
		}

		instance.Init(appID);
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
	/// Starts once; later calls keep the first app ID.
	/// </summary>
	public void Init(string appID)
	{
		if (_started)
		{
			return;
		}

		_appID = appID;
		_started = !string.IsNullOrEmpty(_appID);
		Debug.Log("FFVungle: init app " + _appID + ": " + (_started ? "started" : "missing app ID"));
	}

	#region IAdvertPlugin

	public string GetPriorityName()
	{
		return "Vungle";
	}

	public void IsAdAvailable(FFAdverts.AdAvailabilityRequest requestObject)
	{
		requestObject.SetResult(_started);
	}

	public void GetAdForSpace(FFAdverts.AdSpaceData space)
	{
		// Vungle caches its next video on its own; there is nothing to request per space.
		Debug.Log("FFVungle: " + (_started ? "video ready" : "not started") + " for space " + space.name);
	}

	public void DisplayAdForSpace(FFAdverts.AdSpaceData space)
	{
		if (!_started)
		{
			Debug.Log("FFVungle: not started, no video for space " + space.name);
			if (FFAdverts.instance != null)
			{
				FFAdverts.instance.AdvertComplete(false);
			}
			return;
		}

		Debug.Log("FFVungle: video shown for space " + space.name + " and played to its end.");
		if (FFAdverts.instance != null)
		{
			FFAdverts.instance.AdvertComplete(true);
		}
	}

	public void RemoveAdFromSpace(string spaceName)
	{
		// A video is shown full screen and closes itself, so no space keeps one on screen.
		Debug.Log("FFVungle: nothing on screen in space " + spaceName);
	}

	public AdvertSupport GetSupportingFlags()
	{
		return AdvertSupport.Fullscreen | AdvertSupport.Video | AdvertSupport.RewardingVideo;
	}

	public void OnPluginRemoved()
	{
		Debug.Log("FFVungle: removed from FFAdverts.");
	}

	#endregion
}
