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
		{ "IsReleaseBuild", "True" },
		{ "UseSandboxPurchases", "False" },
		{ "AndroidTarget", "Google" },
		{ "IncludeTRUContent", "True" },
		{ "IsSplitAPK", "False" },
	};

	/// <summary>
	/// The store this Android build is published to; it decides the billing and rating paths.
	/// </summary>
	public enum AndroidTarget
	{
		Google,
		Amazon
	}

	private static BuildConfig _instance;

	/// <summary>
	/// The configuration of this build, read once from the table above.
	/// </summary>
	public static BuildConfig instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BuildConfig();
			}
			return _instance;
		}
	}

	/// <summary>
	/// A release build buys through the real store; only a non-release build without sandbox
	/// purchases grants store items without a purchase.
	/// </summary>
	public readonly bool isReleaseBuild;
	public readonly bool useSandboxPurchases;
	public readonly AndroidTarget androidTarget;
	public readonly bool includeTRUContent;
	public readonly bool isSplitAPK;

	private BuildConfig()
	{
		isReleaseBuild = bool.Parse(GetData("IsReleaseBuild"));
		useSandboxPurchases = bool.Parse(GetData("UseSandboxPurchases"));
		androidTarget = (AndroidTarget)System.Enum.Parse(typeof(AndroidTarget), GetData("AndroidTarget"));
		includeTRUContent = bool.Parse(GetData("IncludeTRUContent"));
		isSplitAPK = bool.Parse(GetData("IsSplitAPK"));
	}

	public static string GetData (string key)
	{
		if (m_Data.ContainsKey (key)) {
			return m_Data [key];
		}
		// An unknown key gives an empty string, not null.
		return string.Empty;
	}
}
