/*
 * Plays the intro movie, signs in to Google Play game services, fetches the cloud save for key 0
 * and decides whether local save data should be loaded before switching to the first scene.
 * Control runs from Start through the PlayVideo coroutine and the sign-in callback, then to one of
 * the two cloud load handlers or to the failure dialog, and ends in _ContinueLoadingIntoGame. The
 * cloud handlers are added only after a successful sign-in, and each handler removes both of them
 * once it fires. OnDestroy also removes them in case the object goes away before a response
 * arrives.
 */
using System;
using UnityEngine;
using System.Collections;

public class IntroVideoController : MonoBehaviour
{
	private const float TIMEOUT_LIMIT = 2.5f;

	public GUIText loadingText;

	private bool _haveCloudResponse;
	private bool _cloudHasData;
	/// <summary>
	/// Set from the value LoadCloudData returns, then compared with the local stamp in
	/// _ContinueLoadingIntoGame.
	/// </summary>
	private DateTime _cloudTimeStamp;

	private void Awake ()
	{
		if (loadingText != null)
		{
			loadingText.enabled = false;
		}
	}

	private void Start ()
	{
		VersionUpdater.UpdateOldLocals(); //Must be done here instead of awake so that the OS has a chance to allow us to get data
		_haveCloudResponse = false;

		StartCoroutine(PlayVideo());
	}

	private void OnDestroy()
	{
		GPGManager.loadCloudDataForKeyFailedEvent     -= _PlayCloudLoadKeyDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= _PlayCloudLoadKeyDataSuccess;
	}

	private IEnumerator PlayVideo ()
	{
		Handheld.PlayFullScreenMovie("IntroVideo.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		// Two end-of-frame waits pass before the loading text is shown and sign-in begins.
		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		if (loadingText != null)
		{
			loadingText.enabled = true;
		}

		if (PlayGameServices.isSignedIn())
		{
			// The player is already signed in, so the sign-in step is skipped and the cloud load
			// starts at once.
			_droidAuthCallback(true);
		}
		else
		{
			SpidersAchievements.Authenticate(true, _droidAuthCallback);
		}
	}

	private void _ContinueLoadingIntoGame (bool haveLoadedFromCloud)
	{
		DateTime localTimeStamp = GameDataController.GetLocalTimeStamp();
		Debug.Log("Local time stamp reads as: " + localTimeStamp);
		// Local data is loaded when there is no usable cloud copy or when the local stamp is
		// strictly newer. With equal stamps the local load is skipped.
		if ((haveLoadedFromCloud == false) || (GameDataController.GetLocalTimeStamp() > _cloudTimeStamp))
		{
			bool haveLocalData = GameDataController.LoadAllUserData();
			if (haveLocalData == false)
			{
				Debug.LogWarning("No local data detected, creating fresh data.");
				GameDataController.CreateFreshData(false);
			}
		}

		Application.LoadLevel("FirstScene");
	}

	private void _PlayCloudLoadKeyDataFailed (string reason)
	{
		GPGManager.loadCloudDataForKeyFailedEvent     -= _PlayCloudLoadKeyDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= _PlayCloudLoadKeyDataSuccess;
		_haveCloudResponse = true;
		_cloudHasData = false;
		PlayerPrefs.SetInt("AwareOfTheCloud", 1);
		PlayerPrefs.Save();
		Debug.Log("Failed to load data: " + reason);

		_ContinueLoadingIntoGame(false);
	}

	private void _PlayCloudLoadKeyDataSuccess (int key, string data)
	{
		GPGManager.loadCloudDataForKeyFailedEvent     -= _PlayCloudLoadKeyDataFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= _PlayCloudLoadKeyDataSuccess;
		_haveCloudResponse = true;
		_cloudHasData = true;
		Debug.LogWarning("Play Cloud data load success:\nKey: " + key + "\nData: " + data);
		PlayerPrefs.SetInt("AwareOfTheCloud", 1);
		PlayerPrefs.Save();

		_cloudTimeStamp = GameDataController.LoadCloudData();
		Debug.Log("Data hase been loaded from the cloud.");

		// A copy that does not decode (tick 0) counts as not loaded, so the local save is taken.
		_ContinueLoadingIntoGame(_cloudTimeStamp.Ticks != 0);
	}

	private void _droidAuthCallback (bool success)
	{
		if (success)
		{
			// Removing each handler before adding it keeps it subscribed only once, even if this
			// callback runs more than once.
			GPGManager.loadCloudDataForKeyFailedEvent     -= _PlayCloudLoadKeyDataFailed;
			GPGManager.loadCloudDataForKeySucceededEvent -= _PlayCloudLoadKeyDataSuccess;
			GPGManager.loadCloudDataForKeyFailedEvent     += _PlayCloudLoadKeyDataFailed;
			GPGManager.loadCloudDataForKeySucceededEvent += _PlayCloudLoadKeyDataSuccess;
			PlayGameServices.loadCloudDataForKey(0, true);
		}
		else
		{
			NativeDialogs.Instance.ShowMessageBox("Failed.", "Failed to connect to Google Play, unable to check for cloud save.", new string[] { "Continue" }, false, delegate(string button)
			{
				// Sign-in failed, so loading goes on without cloud data after the player presses
				// the button.
				_ContinueLoadingIntoGame(false);
			});
		}
	}
}
