using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads the player's Google Play cloud save: the single slot GameDataController writes, in its
/// "stamp,goal,stats,info,spiders,key" form.
/// </summary>
public static class GoogleSaveGames
{
	private static Action<byte[], string> _loadCallback;
	private static bool _listening;

	/// <summary>
	/// Answers once per call with the slot's bytes (UTF-8) and a null error, or null bytes and the
	/// reason. A call made while another is pending replaces the earlier callback.
	/// </summary>
	public static void LoadGame(Action<byte[], string> lCallback)
	{
		if (!_listening)
		{
			_listening = true;
			GPGManager.loadCloudDataForKeySucceededEvent += _OnLoadSucceeded;
			GPGManager.loadCloudDataForKeyFailedEvent += _OnLoadFailed;
		}
		_loadCallback = lCallback;

		PlayGameServices.loadCloudDataForKey(GameDataController.GOOGLE_PLAY_DATA_SLOT, true);
	}

	private static void _OnLoadSucceeded(int lKey, string lData)
	{
		if (lKey == GameDataController.GOOGLE_PLAY_DATA_SLOT)
		{
			_Finish(lData == null ? null : Encoding.UTF8.GetBytes(lData), null);
		}
	}

	private static void _OnLoadFailed(string lError)
	{
		Debug.LogWarning("GoogleSaveGames: load failed: " + lError);
		_Finish(null, lError);
	}

	private static void _Finish(byte[] lData, string lError)
	{
		Action<byte[], string> lCallback = _loadCallback;
		_loadCallback = null;
		_listening = false;
		GPGManager.loadCloudDataForKeySucceededEvent -= _OnLoadSucceeded;
		GPGManager.loadCloudDataForKeyFailedEvent -= _OnLoadFailed;

		if (lCallback != null)
		{
			lCallback(lData, lError);
		}
	}
}
