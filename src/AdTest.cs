/*
 * A debug screen that draws paged IMGUI buttons for requesting and showing adverts. Awake builds
 * the page delegates and assigns RSPCore.fuzznet, which FFAdverts waits for before it requests
 * priorities, and Start calls VelreLorAdverts.SetupPlugins. Each OnGUI pass draws the current
 * page, then PREV/NEXT buttons that wrap the page index. Page1 goes through VelreLorAdverts, while
 * Page2 calls each plugin singleton directly with the "MainMenuVideo" space data.
 */
using UnityEngine;

public class AdTest : MonoBehaviour 
{ 
	private System.Action[] _pageDelegates;
	private int _pageIdx;

	// Use this for initialization
	void Awake()
	{
		_pageIdx = 0;
		// Array order is page order; PREV and NEXT wrap against its Length, so adding a page here
		// is enough to make it reachable.
		_pageDelegates = new System.Action[2] { Page1, Page2 };
		System.Collections.Generic.List<string> addresses = new System.Collections.Generic.List<string>();
		addresses.Add("192.168.1.182:5000");
		// FFAdverts._DelayNetworkInit polls until this is non-null, so its priority request only
		// starts once this runs.
		RSPCore.fuzznet = new SpidersFuzzNetter(addresses);
	}
	void Start()
	{
		VelreLorAdverts.SetupPlugins();
	}

	void OnGUI()
	{
		_pageDelegates[_pageIdx].Invoke();
		
		GUILayout.Space(32);
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		if (GUILayout.Button("< PREV", GUILayout.Height(64)))
		{
			// Pre-decrement then wrap: from page 0, PREV gives -1, which becomes Length - 1 = 1.
			if (--_pageIdx < 0)
			{
				_pageIdx = _pageDelegates.Length - 1;
			} 
		}
		if (GUILayout.Button("NEXT >", GUILayout.Height(64)))
		{
			// From page 1, NEXT gives 2, which is >= 2, so the index resets to 0.
			if (++_pageIdx >= _pageDelegates.Length)
			{
				_pageIdx = 0;
			}
		}
		GUILayout.EndHorizontal();
	}

	public void Page1()
	{
		GUILayoutOption width = GUILayout.Width(Screen.width);
		GUILayoutOption height = GUILayout.Height(64);

		GUILayout.Label("SPACE: MainMenuVideo", width, height);

		if (GUILayout.Button("Get Ads", width, height))
		{
			VelreLorAdverts.CacheAllAdverts();
		}

		if (GUILayout.Button("Video", width, height))
		{
			VelreLorAdverts.DisplayVideoAdvert(AdvertComplete);
		}

		if (GUILayout.Button("Interstitial", width, height))
		{
			VelreLorAdverts.DisplayInterstitialAdvert(AdvertComplete);
		}
	}

	/// <summary>
	/// Used as the display callback for both buttons on Page1; it ignores the result and only logs.
	/// </summary>
	public void AdvertComplete(FFAdverts.AdDisplayResult result)
	{
		Debug.LogWarning("Advert complete called on AdTest");
	}

	public void Page2()
	{
		GUILayoutOption width = GUILayout.Width(Screen.width);
		GUILayoutOption height = GUILayout.Height(64);

		GUILayout.Label("SPACE: General Test", width);

		if (GUILayout.Button("Get adverts", width, height))
		{
			VelreLorAdverts.CacheAllAdverts();
		}

		if (GUILayout.Button("Charboost", width, height))
		{
			// GetAdSpaceData throws if no space named "MainMenuVideo" is configured, and the
			// plugin's static instance is null until that plugin has been constructed.
			FFChartboost.instance.DisplayAdForSpace(FFAdverts.instance.GetAdSpaceData("MainMenuVideo"));
		}

		if (GUILayout.Button("Vungle", width, height))
		{
			FFVungle.instance.DisplayAdForSpace(FFAdverts.instance.GetAdSpaceData("MainMenuVideo"));
		}

		if (GUILayout.Button("AdColony", width, height))
		{
			FFAdColony.instance.DisplayAdForSpace(FFAdverts.instance.GetAdSpaceData("MainMenuVideo"));
		}

		if (GUILayout.Button("Flurry", width, height))
		{
			FFFlurry.instance.DisplayAdForSpace(FFAdverts.instance.GetAdSpaceData("MainMenuVideo"));
		}

		if (GUILayout.Button("Tapjoy", width, height))
		{
			FFTapJoy.instance.ShowOfferWall(null);
		}
	}
}
