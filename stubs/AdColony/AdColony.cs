// Stand-in for the AdColony SDK: AdColony. Configure keeps the zones; a zone has a video available once configured
// with it; showing a video prints it and, the video having played to its end, calls OnVideoFinished(true) at once.
using System.Collections.Generic;
using UnityEngine;

public class AdColony
{
    public delegate void VideoFinishedDelegate(bool ad_was_shown);

    public static VideoFinishedDelegate OnVideoFinished;

    private static bool s_Configured;
    private static readonly List<string> s_Zones = new List<string>();

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        s_Configured = true;
        s_Zones.Clear();
        if (zone_ids != null)
        {
            s_Zones.AddRange(zone_ids);
        }
        Debug.Log("AdColony: Configure(version " + app_version + ", app " + app_id + ", zones [" + string.Join(", ", s_Zones) + "])");
    }

    public static bool IsVideoAvailable(string zone_id)
    {
        return s_Configured && !string.IsNullOrEmpty(zone_id) && s_Zones.Contains(zone_id);
    }

    public static bool ShowVideoAd(string zone_id)
    {
        if (!IsVideoAvailable(zone_id))
        {
            Debug.Log("AdColony: ShowVideoAd(" + zone_id + "): no video available for that zone");
            return false;
        }
        Debug.Log("AdColony: ShowVideoAd(" + zone_id + "): video shown to its end");
        if (OnVideoFinished != null)
        {
            OnVideoFinished(true);
        }
        return true;
    }
}
