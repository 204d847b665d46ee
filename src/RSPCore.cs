using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if UNITY_IOS
using UnityEngine.iOS;
#endif
using System;

// Core Singleton for game

public class RSPCore : GameCore
{
	// Constants

	public const string APPSTORE_APP_ID = "YOUR_APPSTORE_APP_ID";

	public static string REGULAR_VIDEO_ZONE;
	public static string V4VC_VIDEO_ZONE;
	public static string AD_COLONY_ID;

	public static long launchTick;

	private static RSPCore _instance;

	//Static Variables
	// Bool value to enable/disable backbutton controls, used for facebook shares
	public static bool backButtonEnabled = true;

	// Should we use Analytics?
	public static bool useAnalytics = true;

	public static bool scaleformReadyForLoading = false;

	/// <summary>
	/// The netter the adverts ask for their priorities with; Init makes one for the game server
	/// unless a test scene has set its own.
	/// </summary>
	public static SpidersFuzzNetter fuzznet;

	/// <summary>
	/// True from a curtain-closing scene change until the closed curtains load the next scene.
	/// </summary>
	public static bool curtainsClosing { get; private set; }

	/// <summary>
	/// Scene asked for by the last scene change (a name from the scene table below).
	/// </summary>
	public string sceneToLoad = string.Empty;

	/// <summary>
	/// True while a scene change is under way; the movie clears it as the curtains open.
	/// </summary>
	public bool loading;

	/// <summary>
	/// The Flash-era scenes by name, matched ignoring case, and the menu the movie shows in each.
	/// </summary>
	private static readonly Dictionary<string, CurrentScene> _sceneTable = new Dictionary<string, CurrentScene>(StringComparer.OrdinalIgnoreCase)
	{
		{ "mainMenu",     CurrentScene.MainMenu },
		{ "SpiderUnlock", CurrentScene.SpiderUnlock },
		{ "ARScene",      CurrentScene.AR },
		{ "TRUScan",      CurrentScene.TRUScan },
	};

	private static readonly Dictionary<CurrentScene, string> _menuTable = new Dictionary<CurrentScene, string>
	{
		{ CurrentScene.MainMenu,     "MainMenu" },
		{ CurrentScene.SpiderUnlock, "SpiderUnlock" },
		{ CurrentScene.AR,           "AR" },
		{ CurrentScene.TRUScan,      "TRUScan" },
	};

	/// <summary>
	/// Files a rooted Android or jailbroken iOS device has and a stock one has not.
	/// </summary>
	private static readonly string[] _jailbreakPaths =
	{
		"/system/bin/su",
		"/system/xbin/su",
		"/sbin/su",
		"/system/sd/xbin/su",
		"/data/local/bin/su",
		"/data/local/xbin/su",
		"/system/app/Superuser.apk",
		"/Applications/Cydia.app",
		"/private/var/lib/apt",
	};

	public bool enableVideoReward;
	public static bool spiderStoreOpen;
	public bool triggerRateMsg;
	public float m_LastPauseTime;

	private AsyncOperation _levelLoadOperation;
	private Vector3 _lastInputPos;

	//handle to identify current scene, used to trigger menu input events
	public enum CurrentScene
	{
		Unknown = 0,
		MainMenu,
		SpiderUnlock,
		AR,
		TRUScan
	}

	public static string APP_VERSION
	{
		get { return BuildConfig.GetData("AppVersion"); }
	}

	public long pausedOnTick {get; private set;}

	public static bool HasNetConnection
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	/// <summary> Key used for overridable File Storage XORing. Automatically generates one the first time it is accessed. </summary>
	/// <remarks> If the key is changed after the first store of encrypted data nothing will be recoverable. </remarks>
	public static int XorKey
	{
		get
		{
			int key = PlayerPrefs.GetInt("Guard", -1);
			if (key < 1)
			{
				// store a 1-254 value (0 with xor means plain text)
				key = UnityEngine.Random.Range(1,255);
				PlayerPrefs.SetInt("Guard", key);
				PlayerPrefs.Save();
			}
			return key;
		}
	}

	/// <summary>
	/// The camera that holds the Flash movie.
	/// </summary>
	public ScaleformCam scaleform
	{
		get { return ScaleformCam.instance; }
	}

	public static RSPCore instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(RSPCore)) as RSPCore;
				if (_instance == null)
					_instance = new GameObject("RSPCore").AddComponent<RSPCore>();
			}
			return _instance;
		}
	}

	public static string localCurrencySymbol { get; private set; }

	public static CurrentScene currentScene {get; private set;}
	public static CurrentScene previousScene {get; private set;}

	protected override void CustomAwake()
	{
		if(_instance != null && _instance != this)
		{
			// problem will be if two instance of RSPcore both of which executed init and
			// FF5 tries to use the DLL
			Destroy(this);
			return;
		}
		
		base.CustomAwake();
		_instance = this;
		launchTick = System.DateTime.Now.Ticks;

		DontDestroyOnLoad(gameObject);

		FirstSceneAwake();
		
	}

	// Called by RSPCore Instance.Awake for setting variables that must happen immediately and synchronously
	public void FirstSceneAwake()
	{
		useAnalytics = true;
		triggerRateMsg = true;
		XmlStorage.logToConsole = false;
		Resources.UnloadUnusedAssets();
		currentScene = _SceneFor(Application.loadedLevelName);
	}


	protected override void CustomStart()
	{
		base.CustomStart();


		FirstSceneStart();
	}

	// Called by RSPCore Instance.Start for starting processors
	public void FirstSceneStart()
	{
		Application.targetFrameRate = 60;

		Init();

		StartCoroutine(InitStore());
	}

	private IEnumerator InitStore()
	{
		yield break;
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		switch(currentScene)
		{
		case CurrentScene.MainMenu:
		break;
		case CurrentScene.SpiderUnlock:
		break;
		case CurrentScene.AR:
		break;
		}

		// universal input handler in order to easily manage the different input \
		// types for all of the different scenes that are supported.
		if( Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended )
		{
			_lastInputPos = Input.touches[0].position;
			_lastInputPos = Util.ScreenToViewport( _lastInputPos );
		}

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// make sure the app isnt closing itself while the UI is not ready
			if(GameObject.Find("LoadingScreen") != null && GameObject.Find("LoadingScreen").activeSelf)
				return;

			if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				NativeDialogs.Instance.ShowMessageBox("Quit", "Close the application?", new string[] {"OK", "Cancel"}, false, (btn) => {
					if( btn.Equals("OK") )
					{
						GoalDataController.SaveGoalData();
						SingletonMonoBehaviour<SpiderDataController>.Instance.SaveAllSpiderData();
						Application.Quit();
					}
				});
			}
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		Debug.Log("SET PAUSE STATE: " + pauseStatus);
		if(pauseStatus) // App Entering background
		{

			pausedOnTick = System.DateTime.Now.Ticks;

			if(RSPCore.useAnalytics)
			{
				string curScene = string.Empty;
				if(GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf)
					curScene = "Game Scene";
				else if(ARUI.Instance != null && ARUI.Instance.gameObject.activeSelf)
					curScene = "AR Scene";
				else if(MenuUI.Instance != null && MenuUI.Instance.gameObject.activeSelf)
					curScene = "Menu Scene";

				Dictionary<string, string> eventParams = new Dictionary<string, string>();
				eventParams.Add("From Scene", curScene);
				SpidersMetrics.LogEventWithParameters("Application Suspended", eventParams);

				SpiderDataController spiderController = SingletonMonoBehaviour<SpiderDataController>.Instance;
				if( spiderController != null && spiderController.m_SpiderData != null
					&& spiderController.m_SpiderInfo != null)
				{
					eventParams = new Dictionary<string, string>();
					eventParams.Add("Species", spiderController.m_SpiderInfo.species);
					eventParams.Add("Health", spiderController.m_SpiderData.m_Health.ToString());
					eventParams.Add("Happiness", spiderController.m_SpiderData.m_Mood.ToString());
					eventParams.Add("Screen Dirt", spiderController.m_SpiderData.m_ScreenCondition.ToString());
					eventParams.Add("Humidity", spiderController.m_SpiderData.m_Humidity.ToString());
					SpidersMetrics.LogEventWithParameters("SpiderCondition", eventParams);
				}
			}

			// Schedule app side push notifications
			SpiderDataController.CreateSpiderNotification();

			bool didLogin = FFFacebook.IsLoggedIn();

			if(GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf)
				GameUI.Instance.TimerPopup.OnLeaveGameScene();

			GoalDataController.SaveGoalData();
				
			SingletonMonoBehaviour<SpiderDataController>.Instance.SaveAllSpiderData();
			// A Flash launch reads the Flash save, which the pause writes too.
			if(ScaleformMovie.instance != null && GoalSystem.instance != null)
				GameDataController.SaveAllUserData(false);

			// Record the time played for this session
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - m_LastPauseTime));
			m_LastPauseTime = Time.time;
		}

		if(!pauseStatus) // App Resuming
		{
			// if data files are present, load them
			if( GoalSystem.instance != null )
			{
				SingletonMonoBehaviour<PlayerDataController>.Instance.DailyChecks();
				SingletonMonoBehaviour<SpiderDataController>.Instance.UpdateDecayOnReturn();
				SingletonMonoBehaviour<SpiderDataController>.Instance.CheckSpiderRewards();
			}

			if(GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf)
				GameUI.Instance.TimerPopup.OnEnterGameScene();

			// check storage availability
			if( StorageHelper.GetAvailableSpaceInMegabytes() < 1M )
			{
				NativeDialogs.Instance.ShowMessageBox("Storage Space",
				                                      "Your device seems low on storage, this may result in failure to save data, please close the application and free up some memory.",
				                                      new string[] {"Continue"}, false, (btn) => { });
			}
		}
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// AdColony and Vungle don't allow auto return and instead the application loses then regains focus
		if(hasFocus)
		{
			if(enableVideoReward)
			{
				// Will resume audio for this application if the plugin focus lost audio happened
				Invoke( "_ResumeAudioOnReturn", 1.0f );
				
				Debug.Log("Application regained focus.");
				enableVideoReward = false;
			}
		}
	}

	void OnApplicationQuit()
	{
	}

	/// <summary>
	/// Tracks the scene shown, whichever way it was loaded.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		previousScene = currentScene;
		currentScene = _SceneFor(Application.loadedLevelName);
	}

	private void _ResumeAudioOnReturn()
	{
		SetAudioEnabled(true);
	}

	/// <summary>
	/// Off silences the music; on plays it again unless the player has muted audio.
	/// </summary>
	public void SetAudioEnabled(bool enabled)
	{
		if (enabled)
		{
			BackgroundMusicManager.Resume();
		}
		else
		{
			BackgroundMusicManager.Stop();
		}
	}

	#region Scene transitions

	private static CurrentScene _SceneFor(string sceneName)
	{
		CurrentScene scene;
		if (!string.IsNullOrEmpty(sceneName) && _sceneTable.TryGetValue(sceneName, out scene))
		{
			return scene;
		}
		return CurrentScene.Unknown;
	}

	private static string _MenuFor(string sceneName)
	{
		string menu;
		return _menuTable.TryGetValue(_SceneFor(sceneName), out menu) ? menu : sceneName;
	}

	/// <summary>
	/// The scene name as the scene table holds it, so "MainMenu" loads "mainMenu".
	/// </summary>
	private static string _SceneName(string sceneName)
	{
		foreach (string name in _sceneTable.Keys)
		{
			if (name.Equals(sceneName, StringComparison.OrdinalIgnoreCase))
			{
				return name;
			}
		}
		return sceneName;
	}

	/// <summary>
	/// Closes the curtains on the current scene; the movie reports them closed through
	/// OnTransitionInEnd, and ActOnClosedCurtains then loads the scene.
	/// </summary>
	public void TriggerSceneTransition(string sceneName)
	{
		sceneToLoad = _SceneName(sceneName);
		curtainsClosing = true;
		loading = true;
		scaleform.movie.LoadNewMenu(_MenuFor(sceneToLoad));
	}

	/// <summary>
	/// Swaps the menu at once and loads the scene without the curtains.
	/// </summary>
	public void TriggerQuickSceneTransition(string sceneName)
	{
		sceneToLoad = _SceneName(sceneName);
		loading = true;
		scaleform.movie.LoadNewMenuInstantly(_MenuFor(sceneToLoad));
		Application.LoadLevel(sceneToLoad);
	}

	/// <summary>
	/// Loads the scene asked for behind the closed curtains, then tells the movie it is ready so
	/// the curtains open on it.
	/// </summary>
	public void ActOnClosedCurtains()
	{
		curtainsClosing = false;
		Application.LoadLevel(sceneToLoad);
		StartCoroutine(_ReportLevelLoaded());
	}

	private IEnumerator _ReportLevelLoaded()
	{
		// The level is swapped at the end of this frame; its objects have woken by the next one.
		yield return null;
		if (scaleform != null && scaleform.movie != null)
		{
			scaleform.movie.SendLevelLoadProgress(1f);
		}
	}

	#endregion

	#region Device integrity

	/// <summary>
	/// True when any su binary, superuser app or jailbreak file is present on the device.
	/// </summary>
	public static bool IsDeviceJailbroken()
	{
		foreach (string path in _jailbreakPaths)
		{
			if (System.IO.File.Exists(path) || System.IO.Directory.Exists(path))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ends the process at once, without quit handlers or a save, after the save data failed its
	/// integrity checks.
	/// </summary>
	public static void AttemptForceCrash()
	{
		Debug.LogError("Save data failed its integrity check, forcing a crash.");
		Environment.FailFast("Save data failed its integrity check.");
	}

	#endregion

	public override string GetAppVersion()
	{
		return RSPCore.APP_VERSION;
	}

	// Do all the core initialization and declarations
	public void Init()
	{
		if (fuzznet == null)
		{
			fuzznet = new SpidersFuzzNetter(new List<string> { EvneDor.FuzzNetterManager.ServerAddress });
		}

		VelreLorAdverts.SetupPlugins();
		FoodDatabase.LoadAllFoodData();

		FFFacebook fbController = GameObject.Find("FacebookController").AddComponent<FFFacebook>();
		if(fbController != null)
			FFFacebook.Init();
	}

	// Do things that need to happed after all PLAYER data has been setup
	public void GenerateFirstPlayData()
	{
	}

	// UTIL functions
	
	// Use this only for debugging
	public static void DebugSearch()
	{
		Transform[] bj = FindObjectsOfType(typeof(Transform)) as Transform[];
		Debug.Log("TotalMemory: " + Profiler.GetTotalAllocatedMemory());
		string winner = string.Empty;
		foreach(Transform j in bj)
		{
			winner += winner.Length > 0 ? "\n" + j.name : j.name;
		}
		Debug.Log(winner);
	}

	public static string GetCountryCode()
	{
		return string.Empty;
	}

	public void GenerateOrUpdateSpiderNotification()
	{
		StartCoroutine( _InternalNotifiactionUpdate() );
	}
	
	private IEnumerator _InternalNotifiactionUpdate()
	{
		// Schedule app side push notifications
		SpiderDataController.CreateSpiderNotification();
		yield return null;
	}
}
