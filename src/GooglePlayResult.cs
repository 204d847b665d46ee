/*
 * Wraps a Google Play response code that arrives as a numeric string. The code is converted to an
 * enum through PlayServiceUtil, and the enum's name becomes the message. Only STATUS_OK counts as
 * success.
 */
using UnityEngine;

public class GooglePlayResult {

	/// <summary>
	/// Public and preset to empty so callers can tag which leaderboard or achievement the result
	/// belongs to.
	/// </summary>
	public string leaderboardId = string.Empty;
	public string achievementId = string.Empty;

	//--------------------------------------
	// GET / SET
	//--------------------------------------

	public GooglePlayResponceCode response {
		get {
			return _response;
		}
	}

	public string message {
		get {
			return _message;
		}
	}

	public bool isSuccess {
		get {
			return _response == GooglePlayResponceCode.STATUS_OK;
		}
	}

	public bool isFailure {
		get {
			return !isSuccess;
		}
	}
	
	
	//--------------------------------------
	// INITIALIZE
	//--------------------------------------
	
	public GooglePlayResult(string code) {		
		_response = PlayServiceUtil.GetGPCodeFromInt(System.Convert.ToInt32(code));
		_message = _response.ToString();
	}

	private GooglePlayResponceCode _response;
	private string _message;
}
