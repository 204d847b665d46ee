using UnityEngine;
using System.Collections.Generic;

public class BuildConfig {

	public const string APP_VERSION_KEY = "AppVersion";
	public const string USE_ENCRYPTION_KEY = "FuzzNetUseEncryption";
	public const string USE_DEV_SERVER_KEY = "FuzzNetUseDevServer";
	public const string ConfigName = "Android";
	
	/// <summary>
	/// Every value is stored as a string, so callers must parse booleans and numbers themselves.
	/// </summary>
	static Dictionary<string, string> m_Data = new Dictionary<string, string> {
		{ APP_VERSION_KEY, "1.4.3" },
		{ USE_DEV_SERVER_KEY, "False" },
		{ USE_ENCRYPTION_KEY, "True" },
		{ "FlurryKey", "YOUR_FLURRY_API_KEY" },
		{ "ClientBuildType", "Default" },
		{ "BundleVersionCode", "103" },
		{ "BuildNumber", "836" },
	};

	public static string GetData (string key)
	{
		if (m_Data.ContainsKey (key)) {
			return m_Data [key];
		}
		// An unknown key gives an empty string, not null.
		return string.Empty;
	}
}
