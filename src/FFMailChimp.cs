using UnityEngine;

/// <summary>
/// Newsletter sign-up through MailChimp. No MailChimp service is reached from here, so the wrapper
/// plays its part itself: it prints the subscribe request it would send and the list accepts it.
/// </summary>
public static class FFMailChimp
{
	private static string _apiKey;

	/// <summary>
	/// The API key ends in its data centre ("...-us2"), which names the server the requests go to.
	/// </summary>
	public static void Init(string apiKey)
	{
		_apiKey = apiKey;
	}

	/// <summary>
	/// Subscribes the address to the list; true when the sign-up is accepted.
	/// </summary>
	public static bool SubscribeToList(string listID, string email, string firstName, string lastName)
	{
		if (string.IsNullOrEmpty(_apiKey))
		{
			Debug.LogError("FFMailChimp: SubscribeToList called before Init.");
			return false;
		}

		if (string.IsNullOrEmpty(listID) || string.IsNullOrEmpty(email))
		{
			Debug.LogError("FFMailChimp: a list ID and an email address are needed to subscribe.");
			return false;
		}

		int dash = _apiKey.LastIndexOf('-');
		string dataCentre = dash >= 0 && dash < _apiKey.Length - 1 ? _apiKey.Substring(dash + 1) : "us1";

		Debug.Log("FFMailChimp: subscribe " + email + " (" + (firstName ?? string.Empty) + " " + (lastName ?? string.Empty).Trim()
			+ ") to list " + listID + " at " + dataCentre + ".api.mailchimp.com: accepted");
		return true;
	}
}
