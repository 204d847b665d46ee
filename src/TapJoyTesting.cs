/*
 * Developer screen for the MainMenuVideo advert space. Start points RSPCore.fuzznet at a single
 * local address and sets up the advert plugins. OnGUI then draws full-width buttons to remove,
 * request and display that advert, and AdComplete logs the display result.
 */
using UnityEngine;
using System.Collections.Generic;

public class TapJoyTesting : MonoBehaviour 
{
	GUILayoutOption w, h;

	void Start()
	{
		List<string> fuzzyip = new List<string>();
		
		fuzzyip.Add("127.0.0.1:5000");
		
		RSPCore.fuzznet = new SpidersFuzzNetter(fuzzyip);

		w = GUILayout.Width(Screen.width);
		h = GUILayout.Height(Screen.height * 0.12f);

		VelreLorAdverts.SetupPlugins();
	}

	void OnGUI()
	{
		if(GUILayout.Button("Clear advert",w,h))
		{
			FFAdverts.instance.RemoveAdFromSpace("MainMenuVideo");
		}

		if(GUILayout.Button("Request advert",w,h))
		{
			FFAdverts.instance.GetAdForSpace("MainMenuVideo");
		}

		if(GUILayout.Button("Display advert",w,h))
		{
			FFAdverts.instance.DisplayAdvert("MainMenuVideo", AdComplete);
		}
	}

	public void AdComplete(FFAdverts.AdDisplayResult result)
	{
		Debug.Log("Display complete, result = " + result.ToString());
	}
}
