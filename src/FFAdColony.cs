/*
 * Adapts the AdColony video SDK to FFAdverts as an IAdvertPlugin. The constructor stores itself as
 * instance, gathers the non-empty androidID of each configured ad space, configures the SDK with
 * them and hooks the video-finished callback. Availability checks and display both key the SDK by
 * the space's androidID, and a shown video is reported back through FFAdverts.AdvertComplete.
 */
using System.Collections.Generic;
using UnityEngine;

public class FFAdColony : IAdvertPlugin 
{
	public FFAdColony(string version, string apiKey)
	{
		instance = this;
		
		List<string> uniqueZones = new List<string>();

		// If FFAdverts has not run Awake yet, no zones are gathered and the SDK is configured with
		// an empty zone list, so construct this after FFAdverts exists.
		if (FFAdverts.instance != null)
		{
			for (int i = 0; i < FFAdverts.instance.adSpaces.Length; i++)
			{
				string zoneID = FFAdverts.instance.adSpaces[i].androidID;
				if (!string.IsNullOrEmpty(zoneID))
				{
					uniqueZones.Add(zoneID);
				}
			}
		}

		Debug.Log("FFAdColony: Configuring AdColony with zoneIDs: " + string.Join(", ", uniqueZones.ToArray()));

		AdColony.Configure(version, apiKey, uniqueZones.ToArray());

		AdColony.OnVideoFinished = _OnVideoComplete;
	}
	public static FFAdColony instance { get; private set; }

	public string GetPriorityName()
	{
		return "AdColony";
	}

	public void IsAdAvailable(FFAdverts.AdAvailabilityRequest requestObject)
	{
		FFAdverts.AdSpaceData data = FFAdverts.instance.GetAdSpaceData(requestObject.adSpace);
		string spaceString = data.androidID;
		// The result is set synchronously, so this request already counts as complete on the
		// coroutine's first poll.
		requestObject.SetResult(AdColony.IsVideoAvailable(spaceString));
	}

	   
    /// <summary>
    /// Nothing is cached here, so FFAdverts' recache calls have no effect for this plugin.
    /// </summary>
    public void GetAdForSpace(FFAdverts.AdSpaceData space)
    {
	}

	public void DisplayAdForSpace(FFAdverts.AdSpaceData space)
	{  
		AdColony.ShowVideoAd(space.androidID);
	}

	public void RemoveAdFromSpace(string spaceName)
	{
		
	}

	public AdvertSupport GetSupportingFlags()
	{
		return AdvertSupport.Fullscreen | AdvertSupport.Video | AdvertSupport.RewardingVideo;
	}

	private void _OnVideoComplete(bool wasAdShown)
	{
		// A video that was not shown reports nothing, so any pending display callback is not
		// invoked from this path.
		if (FFAdverts.instance != null && wasAdShown)
		{
			FFAdverts.instance.AdvertComplete(true);
		}
	}

	public void OnPluginRemoved()
	{
		// Delegate equality compares target and method, so the static hook is cleared only if it
		// still points at this instance's handler.
		if (AdColony.OnVideoFinished == new AdColony.VideoFinishedDelegate(_OnVideoComplete))
		{
			AdColony.OnVideoFinished = null;
		}
	}
}
