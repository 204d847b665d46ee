/*
 * Sets up game metrics when the object starts and offers static helpers for logging events. Start
 * initialises MetricsManager, then builds a Flurry module filtered to all five categories. It
 * starts that module with the FlurryKey from BuildConfig and registers it. Both helpers log under
 * the FlurryOnly category.
 */
using UnityEngine;
using BrivaRo.Metrics;
using System.Collections.Generic;

public class SpidersMetrics : MonoBehaviour {
	
	public const string CAT_FLURRY_ONLY = "FlurryOnly";
	public const string CAT_ECONOMY = "Economy";
	public const string CAT_GAMEPLAY = "GamePlay";
	public const string CAT_ADVERT = "Adverts";
	public const string CAT_AR = "AR";
	
	List<string> ALL_CATS = new List<string> () { CAT_FLURRY_ONLY, CAT_ECONOMY, CAT_GAMEPLAY, CAT_ADVERT, CAT_AR };
	
	void Start ()
	{
		MetricsManager.Init ();
		
		// Add any modules we want to use
		MetricsModule module = new FlurryAnalyticsModule ();
		module.SetCategoryFilter (ALL_CATS);
		module.Init (new Dictionary<string, object> () {		
			{ FlurryAnalyticsModule.INIT_PARAM_KEY, BuildConfig.GetData ("FlurryKey") },
		});

		MetricsManager.AddModule (module);
	}

	/// <summary>
	/// Logs event.
	/// </summary>
	/// <param name="lEventName">L event name.</param>
	/// <param name="lIsTimed">If set to <c>true</c> log message will contain a begin.</param>
	public static void LogEvent (string lEventName, bool lIsTimed = false)
	{
		MetricsManager.LogEvent (CAT_FLURRY_ONLY, lEventName, null);
		// lIsTimed only changes this local log line; the event sent above is the same either way.
		MoonBug.Log (string.Format ("[Metrics] {0} {1}", lEventName, (lIsTimed ? " Timed Begin..." : string.Empty)), false);
	}
	
	public static void LogEventWithParameters(string lEventName, Dictionary<string, string> lParameters)
	{
		Dictionary<string, object> metricsParams = new Dictionary<string, object>();
		
		// A null lParameters throws here. The copy only widens values to object, which the Flurry
		// module later narrows back to string.
		foreach(KeyValuePair<string, string> pair in lParameters){
			metricsParams.Add(pair.Key, pair.Value);
		}
		
		BrivaRo.Metrics.MetricsManager.LogEvent(SpidersMetrics.CAT_FLURRY_ONLY, lEventName, metricsParams);
	}
}
