/*
 * Developer screen, drawn each GUI pass, that drives cloud-save and sign-in calls by hand. With
 * useTestologyUI set it shows two half-screen buttons: one erases cloud data, signing in first if
 * needed, and one loads the Preloader scene. Otherwise a column of buttons signs in or out, logs
 * achievement progress, creates fresh data, checks, reads or deletes cloud key 0, or continues to
 * the game. Awake subscribes the cloud-load handlers and OnDestroy removes them. The erase path
 * attaches the authentication handlers for one attempt, and each result handler detaches both
 * before acting.
 */
using UnityEngine;
using Prime31;

//this just exists for devs to clear cloud data and force authentication
public class CloudTesting : MonoBehaviour {
	
	bool _haveCloudResponse = false;
	bool _cloudHasData = false;
	
	/// <summary>
	/// Built once in Awake as full screen width and 12% of screen height, so each button is about
	/// 230 pixels tall on a 1920-pixel-tall screen.
	/// </summary>
	GUILayoutOption w, h;
	public bool useTestologyUI;

	string[] localCloudFiles;

	private void Awake()
	{
		// Removing before adding keeps one subscription per handler for this instance, so each
		// load result is logged once.
		GPGManager.loadCloudDataForKeyFailedEvent -= _PlayCloudLoadKeyDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= _PlayCloudLoadKeyDataSuccess;
		
		GPGManager.loadCloudDataForKeyFailedEvent += _PlayCloudLoadKeyDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent += _PlayCloudLoadKeyDataSuccess;

		w = GUILayout.Width(Screen.width);
		h = GUILayout.Height(Screen.height * 0.12f);
	}

	/// <summary>
	/// Created lazily in OnGUI because it copies the current skin's button style, which can only be
	/// reached while OnGUI runs.
	/// </summary>
	private GUIStyle _style = null;

	private void OnGUI()
	{
		if(_style == null)
		{
			_style = new GUIStyle("button");

			// The font stays at the skin default on screens up to 1024 pixels wide; wider screens
			// get 30, and the two-button layout always gets 64.
			if(Screen.width > 1024 || useTestologyUI)
			{
				_style.fontSize = (useTestologyUI) ? 64 : 30;
			}
		}

		_DroidGUI();
	}

	private void OnDestroy()
	{
		GPGManager.loadCloudDataForKeyFailedEvent -= _PlayCloudLoadKeyDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= _PlayCloudLoadKeyDataSuccess;
	}

	private void _DroidGUI()
	{
		if (useTestologyUI)
		{
			GUILayout.BeginVertical(w);
			if (GUILayout.Button("Erase cloud data.", _style, GUILayout.Height(Screen.height * 0.5f)))
			{
				// When already signed in, the confirmation dialog opens at once; otherwise it
				// waits for the authentication result.
				if (SpidersAchievements.IsAuthenticated())
				{
					Debug.Log("Authenticated already, clearing data.");
					_TestologyDataClear(string.Empty);
				}
				else
				{
					Debug.Log("Not yet authenticated prompting auth before clear available.");
					// Removing the handlers before adding them stops repeated taps from stacking
					// handlers, which would open one confirmation dialog per tap.
					GPGManager.authenticationSucceededEvent -= _TestologyDataClear;
					GPGManager.authenticationFailedEvent -= _TestologyFailed;
					GPGManager.authenticationSucceededEvent += _TestologyDataClear;
					GPGManager.authenticationFailedEvent += _TestologyFailed;

					PlayGameServices.authenticate();
				}
			}

			if (GUILayout.Button("Load Game.", _style, GUILayout.Height(Screen.height * 0.5f)))
			{
				Application.LoadLevel("Preloader");
			}
			GUILayout.EndVertical();
		}
		else
		{
			if (SpidersAchievements.IsAuthenticated())
			{
				if (GUILayout.Button("Sign out / Disconnect", _style, w, h))
				{
					SpidersAchievements.Disconnected();
				}
			}
			else if (GUILayout.Button("Connect + Authenticate", _style, w, h))
			{
				SpidersAchievements.Authenticate(true, null);
			}

			if (GUILayout.Button("Log Achievement Progress", _style, w, h))
			{
				SpidersAchievements.LogProgress();
			}

			if (GUILayout.Button("Create + Save Fresh Data.", _style, w, h))
			{
				GameDataController.CreateFreshData(true);
			}
			
			if(GUILayout.Button("Check for Cloud Data",_style,w,h))
			{
				// A cloud load is requested only when the locally held state for key 0 is null or
				// empty; its result reaches the handlers subscribed in Awake.
				string cloudSave = PlayGameServices.stateDataForKey(0);
				if(!string.IsNullOrEmpty(cloudSave))
				{
					Debug.LogWarning("Cloud has data:\n" + cloudSave);
				}
				else
				{
					Debug.LogWarning("Unable to locate any cloud data. Triggering load attempt");
					PlayGameServices.loadCloudDataForKey(0, true);
				}
			}
			
			if(GUILayout.Button("Read Cloud Data",_style,w,h))
			{
				// Formatted as day/month/year with an unpadded 24-hour hour.
				System.DateTime time = GameDataController.LoadCloudData();
				Debug.Log("cloud time stamp = " + time.ToString("dd/MM/yyyy H:mm:ss"));
			}
			
			if(GUILayout.Button("Clear cloud data",_style,w,h))
			{
				PlayGameServices.deleteCloudDataForKey(0, true);
			}
			
			if(GUILayout.Button("Continue To Game",_style,w,h))
			{
				Application.LoadLevel("Preloader");
			}
		}
	}

	/// <summary>
	/// Detaching both handlers lets the next erase tap start a fresh attempt; the dialog's callback
	/// does nothing.
	/// </summary>
	private void _TestologyFailed(string reason)
	{
		GPGManager.authenticationSucceededEvent -= _TestologyDataClear;
		GPGManager.authenticationFailedEvent -= _TestologyFailed;

		NativeDialogs.Instance.ShowMessageBox("Connection Failed", "Unable to log in and clear data, check network connection and try again.\n" + reason, new string[] { "Continue" }, false, delegate(string button) {
		});
	}

	private void _TestologyDataClear(string data)
	{
		GPGManager.authenticationSucceededEvent -= _TestologyDataClear;
		GPGManager.authenticationFailedEvent -= _TestologyFailed;

		NativeDialogs.Instance.ShowMessageBox("Confirm", "Are you sure you want to remove the cloud save data associated with this account?", new string[] { "Yes", "No" }, false, delegate(string button) {
			// Only YES, in any letter case, proceeds; keys 0 to 3 are each cleared and then
			// deleted.
			if (button.Equals("YES", System.StringComparison.OrdinalIgnoreCase))
			{
				Debug.Log("Clearing cloud data.");
				PlayGameServices.clearCloudDataForKey(0, true);
				PlayGameServices.clearCloudDataForKey(1, true);
				PlayGameServices.clearCloudDataForKey(2, true);
				PlayGameServices.clearCloudDataForKey(3, true);
				
				PlayGameServices.deleteCloudDataForKey(0, true);
				PlayGameServices.deleteCloudDataForKey(1, true);
				PlayGameServices.deleteCloudDataForKey(2, true);
				PlayGameServices.deleteCloudDataForKey(3, true);
			}
		});
	}


	//android only as it's temporarily being used for cloud testing in OnGUI
    
	private void _PlayCloudLoadKeyDataFailed( string reason )
	{
		Debug.LogWarning("Play Cloud data load failed: " + reason);
	}
	

	private void _PlayCloudLoadKeyDataSuccess( int key, string data )
	{
		Debug.LogWarning("Play Cloud data load success:\nKey: "+ key + "\nData: " + data);
	}
}
