/*
 * Configures adverts through the FFAdverts singleton by registering five ad network plugins and a
 * default priority callback. Static wrappers cache, remove and show ads for the two ad spaces
 * named here. A plugin's priority in a space is its position in that space's list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class VelreLorAdverts {


	private static List<string> _mainMenuVideo=new List<string>(){"flurry","vungle","adcolony"};
	private static List<string> _mainMenuInterstitial=new List<string>(){"flurry","chartboost","tapjoy"};

	private static Dictionary<String,int> nw;

	public VelreLorAdverts() {

	}

	public static void SetupPlugins () {

		FFAdverts.instance.defaultPriorityMethod= new FFAdverts.DefaultPriorityFunction(GetDefaultPriority);

		FFAdverts.instance.AddPlugin(new FFAdColony("1.0", "ADCOLONY_APP_ID_PLACEHOLDER"));
		FFAdverts.instance.AddPlugin(new FFChartboost("CHARTBOOST_APP_ID_PLACEHOLDER", "CHARTBOOST_APP_SIGNATURE_PLACEHOLDER"));
		FFAdverts.instance.AddPlugin(FFFlurry.GetOrCreateGameObject("FLURRY_API_KEY_PLACEHOLDER"));
		FFAdverts.instance.AddPlugin(FFTapJoy.GetOrCreateGameObject("TAPJOY_APP_ID_PLACEHOLDER", "TAPJOY_SECRET_KEY_PLACEHOLDER", "TAPJOY_GCM_PLACEHOLDER"));
		FFAdverts.instance.AddPlugin(FFVungle.GetOrCreateGameObject ("VUNGLE_APP_ID_PLACEHOLDER"));

	}

	public static void CacheAdverts(string space){
	}

	public static void CacheAllAdverts() {
		if(FFAdverts.instance!=null) {
			// Calls GetAdForSpace by name for each entry in adSpaces, and does nothing when no
			// FFAdverts instance exists.
			for(int i=0; i<FFAdverts.instance.adSpaces.Length; i++) {
				FFAdverts.instance.GetAdForSpace(FFAdverts.instance.adSpaces[i].name);
			}
		}
	}

	public static void RemoveAds(string space){
		FFAdverts.instance.RemoveAdFromSpace(space);
	}



	/// <summary>
	/// Lowercases the plugin name and returns its index in the space's list, so "Vungle" in
	/// MainMenuVideo gives 2. An unknown space or plugin gives -1.
	/// </summary>
	public static int GetDefaultPriority(string adspace, string  plugin){

		 plugin=plugin.ToLowerInvariant();
		switch(adspace){
		case("MainMenuVideo"):
			return(_mainMenuVideo.IndexOf(plugin));
		case("MainMenuInterstitial"):
			return(_mainMenuInterstitial.IndexOf(plugin));
		}
		return -1;

	}


	public static void DisplayVideoAdvert(Action<FFAdverts.AdDisplayResult> callback){
		FFAdverts.instance.DisplayAdvert("MainMenuVideo", callback);
	}
	public static void DisplayInterstitialAdvert(Action<FFAdverts.AdDisplayResult> callback){
		FFAdverts.instance.DisplayAdvert("MainMenuInterstitial", callback);
	}

}
