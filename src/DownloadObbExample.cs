/*
 * Decides at startup whether the Android expansion (OBB) file must be fetched before moving on. If
 * the build is not split APK+OBB, Awake loads the next scene at once. Otherwise OnGUI draws a
 * prompt card, and while no main OBB path exists it offers a button that starts
 * GooglePlayDownloader's fetch and switches the state to Downloading. From then on both OnGUI and
 * the LoadLevel coroutine poll for the main OBB path, and whichever finds it first sets Complete
 * and loads the next scene.
 */
using UnityEngine;
using System.Collections;

public class DownloadObbExample : MonoBehaviour {

	private enum DownloadState
	{
		NoData = 0,
		Downloading = 1,
		Complete = 2
	};

	string expPath;
	string logtxt;
	bool alreadyLogged;
	bool downloadStarted;
	/// <summary>
	/// Scene loaded once the OBB is found, or straight away when no OBB is needed.
	/// </summary>
	string nextScene = "CloudLoading";
	
	DownloadState _cState;

	public Texture2D background;
	public Texture2D card;

	Rect _cardRect;
	FFRect _buttonRect;
	Rect _textRect;
	
	GUIStyle _guiStyle;

	/// <summary>
	/// Set by whichever path first calls Application.LoadLevel, so OnGUI (which can run several
	/// times per frame) and the coroutine never request the load twice.
	/// </summary>
	bool _loadTriggered;
	
	void Awake() 
	{
		// ratio: 0.529729
		float ratio = 0.529729f;
		
		_guiStyle = new GUIStyle(GUIStyle.none);
		_guiStyle.alignment = TextAnchor.MiddleCenter;
		_guiStyle.fontSize = 32;
		_guiStyle.normal.textColor = Color.white;
		_guiStyle.wordWrap = true;
		
		// Card occupies 75% of the screen's width
		_cardRect = new Rect(0, 0, Screen.width * 0.75f, Screen.width * 0.75f * ratio);
		// Centres the card, e.g. a 1000x600 screen gives a 750x397.3 card at x 125, y 101.35.
		_cardRect.x = (Screen.width - _cardRect.width) * 0.5f;
		_cardRect.y = (Screen.height - _cardRect.height) * 0.5f;
		
		// Text occupies 50px gap at edges
		_textRect = new Rect(_cardRect.x + 50f, _cardRect.y + 50f, _cardRect.width - 100f, _cardRect.height * 0.85f - 100f);
		
		// Button occupies 50% width, 15% height, lower-centered
		_buttonRect = new FFRect(0, 0, _cardRect.width * 0.5f, _cardRect.height * 0.15f);
		// GUI y grows downward, so adding a quarter of the card height moves the button below the
		// card's centre.
		_buttonRect.CenterOn(_cardRect.center + Vector2.up * (_cardRect.height * 0.25f));
		
		if (!BuildConfig.instance.isSplitAPK)
		{
			Debug.Log("Not split APK+OBB, jump straight to the next scene.");
			Application.LoadLevel(nextScene);
		}
	}
	
	void OnGUI()
	{
		if (BuildConfig.instance.isSplitAPK)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);

			if (!GooglePlayDownloader.RunningOnAndroid())
			{
				GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
				return;
			}
				
			// Refreshed on every GUI pass; the LoadLevel coroutine reads this field rather than
			// taking a copy.
			expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (expPath == null)
			{
				GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
			}
			else 
			{
				switch (_cState)
				{
					case DownloadState.NoData:
					string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
					string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
								
					// A null main path means the OBB is not on the device yet, so the download
					// prompt is shown.
					if (mainPath == null) 
					{
						GUI.DrawTexture(_cardRect, card);
						GUI.Label(_textRect, "Real VelreLor needs to download additional content. It is recommended that you use a WIFI connection to do this.", _guiStyle);
						
						if (GUI.Button(_buttonRect.unityRect, "Start Download!"))
						{
							Debug.Log("User has triggered the download of the additional content. Calling GooglePlayDownloader.FetchOBB()");
							GooglePlayDownloader.FetchOBB();
							_cState = DownloadState.Downloading;
							
							// Begin the attempts to load the scene in the background
							// (this will keep attempting to load until the OBB exists)
							StartCoroutine(LoadLevel());
						}
					}
					else 
					{
						Debug.Log("OBB path already exists, file must have been downloaded already, proceed to next scene.");
						
						// This branch runs on every GUI event while the file exists, so the flag
						// limits it to a single load request.
						if (!_loadTriggered)
						{
							Application.LoadLevel(nextScene);
							_loadTriggered = true;
						}
					}
					
					break;
					
					// Polls on every GUI event, alongside the once-per-second coroutine poll.
					case DownloadState.Downloading:
					mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

					if (mainPath != null)
					{
						Debug.Log("OBB Path located, file exists, loading the next scene.");
						_cState = DownloadState.Complete;
						
						if (!_loadTriggered)
						{
							Application.LoadLevel(nextScene);
							_loadTriggered = true;
						}
					}
					break;
					
					case DownloadState.Complete:
					// Do nothing! Just have the scene change already going on.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Continuously attempt to access the downloaded OBB
	/// </summary>
	public IEnumerator LoadLevel() 
	{
		string mainPath = null;
		int logEveryX = 4; // Set console to log once every X attempts to load the OBB
		int i = 0;
		
		Debug.Log("Started _LoadLevel as Coroutine to look for the OBB path...");
		
		// No timeout, so the loop keeps waiting one second per attempt until a main OBB path
		// appears.
		while (mainPath == null)
		{
			yield return new WaitForSeconds(1);
			
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			
			// Optional debugging output
			Debug.Log("MainPath: " + mainPath);
			i ++;
			// The counter wraps after every fourth attempt.
			if (i == logEveryX)
			{
				i = 0;
				Debug.Log("MainPath: " + mainPath);
			}
		}
		
		Debug.Log("OBB Path located, file exists, loading the next scene.");
		_cState = DownloadState.Complete;
		
		if (!_loadTriggered)
		{
			Application.LoadLevel(nextScene);
			_loadTriggered = true;
		}
	}

}
