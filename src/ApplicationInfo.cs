using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public sealed class ApplicationInfo
{
	public const string appInfoFilename = "FF_AppData";

	public enum InitReturnState
	{
		InstanceExists,
		Loaded,
		CreatedNew
	};

	public const string DEFAULT_VERSION = "0.0.0";

	private static ApplicationInfo _instance;

	public static ApplicationInfo instance
	{
		get {return _instance;}
	}

	public string version {get; set;}
	public DateTime firstRunDate {get; set;}

	public ApplicationInfo() {}

	public static ApplicationInfo.InitReturnState Init()
	{

		// Init runs once per process. Later calls leave the loaded instance and the file
		// untouched.
		if (_instance != null)
			return InitReturnState.InstanceExists;
		InitReturnState retVal = InitReturnState.Loaded;

		string filePath = Application.persistentDataPath + "/" + appInfoFilename;

		if(System.IO.File.Exists(filePath))
		{
			Debug.Log("Attempting to recover app version info from file.");
			// A file that exists but fails to load leaves _instance null, so the block below
			// treats it the same as a missing file.
			_instance = (ApplicationInfo)XmlStorage.Load(filePath, typeof(ApplicationInfo));
		}

		if (_instance == null)
		{
			Debug.Log("no app version information found or file corrupt, creating new info file.");
			// _CreateNew stamps firstRunDate with the current time. It runs only when no stored
			// info was recovered, so the date marks the first run that had a readable file.
			_CreateNew();
			retVal = InitReturnState.CreatedNew;
		}

		// Mirrors the stored version into PlayerPrefs on every Init, including when a new instance
		// was just created.
		PlayerPrefs.SetString("FF_AppVersion", _instance.version);
		return retVal;
	}

	public static void UpdateAppVersion()
	{
		if (_instance == null)
			Init();

		// The version comes from the live GameCore if one is found. Without one, "0.0.0" is
		// written to disk.
		GameCore gameCore = UnityEngine.Object.FindObjectOfType(typeof(GameCore)) as GameCore;
		if (gameCore != null)
			_instance.version = gameCore.GetAppVersion();
		else
			_instance.version = DEFAULT_VERSION;

		if (XmlStorage.Save(Application.persistentDataPath + "/" + appInfoFilename, _instance))
			Debug.Log ("Saved Application Version Info successfully.");
		else
			Debug.Log ("Error occured saving AppVersion information.");
	}

	public void SetAppVersion(string appVersion)
	{
		// Does nothing until Init has created the instance. When it runs, it saves this object,
		// not _instance.
		if (_instance == null)
			return;

		version = appVersion;

		if (XmlStorage.Save(Application.persistentDataPath + "/" + appInfoFilename, this))
			Debug.Log ("Saved Application Version Info successfully.");
		else
			Debug.Log ("Error occured saving AppVersion information.");
	}

	private static void _CreateNew()
	{
		_instance = new ApplicationInfo();

		_instance.firstRunDate = DateTime.Now;

		GameCore gameCore = UnityEngine.Object.FindObjectOfType(typeof(GameCore)) as GameCore;
		if (gameCore)
			_instance.version = gameCore.GetAppVersion();
		else
			_instance.version = DEFAULT_VERSION;

		if (!XmlStorage.Save(Application.persistentDataPath + "/" + appInfoFilename, _instance))
			Debug.Log ("Error occured saving AppVersion information.");
	}

	/// <summary> Container for expressiong version numbers in an easy to use way. </summary>
	public class VersionNumber
	{
		private List<int> _parts;
		
		public string versionString { get; private set; }
		
		/// <summary> Constructor for VeersionNumber. </summary>
		/// <param name="vNumber"> Version number as a string in the form of "x.x.x". where x are numbers representing major, minor \
		///                        and revision levels respectively. </param>
		public VersionNumber(string vNumber)
		{
			try
			{
				// "1.2.3" gives parts [1, 2, 3]. Any part that is not an integer throws and is
				// logged, and versionString is then left unset.
				var intValStrings = vNumber.Split('.');
				
				_parts = new List<int>();
				foreach (var val in intValStrings)
				{	
					_parts.Add(int.Parse(val));
				}
				
				versionString = vNumber;
			}
			catch(Exception e)
			{
				Debug.LogError("VersionNumber Error: " + e.Message);
			}
		}
		
		public override bool Equals(object obj)
		{
			VersionNumber other = obj as VersionNumber;
			if (ReferenceEquals(other, null))
				return false;
			return this == other;
		}
		
		public override int GetHashCode()
		{
			if (_parts == null || _parts.Count == 0)
				return 0;
			
			int hash = 17;
			unchecked
			{
				foreach (int part in _parts)
					hash = hash * 31 + part;
			}
			return hash;
		}
		
		public static bool operator< (VersionNumber a, VersionNumber b)
		{
			// Ordering compares parts left to right. When one version is a prefix of the other,
			// the shorter one is smaller, so "1.2" < "1.2.0".
			if (a._parts == null || b._parts == null || a._parts.Count == 0 || b._parts.Count == 0)
			{
				throw new System.ArgumentNullException("Version Number", "One or more of the version numbers compared does not have any version number data in it, check to make sure it was constructed with a valid version number string");
			}
			
			// compare upto possible length
			for (int i = 0; i < Mathf.Min(a._parts.Count, b._parts.Count); ++i)
			{
				if (a._parts[i] > b._parts[i])
					return false;
				
				if (a._parts[i] < b._parts[i])
					return true;
				
				// otherwise it's not != so continue on the next set
			}
			
			// must contain the same beginning numbers so the longer one is greater
			return (a._parts.Count < b._parts.Count);
		}
		
		public static bool operator> (VersionNumber a, VersionNumber b)
		{
			if (a._parts == null || b._parts == null || a._parts.Count == 0 || b._parts.Count == 0)
			{
				throw new System.ArgumentNullException("Version Number", "One or more of the version numbers compared does not have any version number data in it, check to make sure it was constructed with a valid version number string");
			}
			
			// compare upto possible length
			for (int i = 0; i < Mathf.Min(a._parts.Count, b._parts.Count); ++i)
			{
				if (a._parts[i] < b._parts[i])
					return false;
				
				if (a._parts[i] > b._parts[i])
					return true;
				
				// otherwise it's not != so continue on the next set
			}
			
			// must contain the same beginning numbers so the longer one is greater
			return (a._parts.Count > b._parts.Count);
		}
		
		public static bool operator== (VersionNumber a, VersionNumber b)
		{
			// Throws if either side has no parsed parts, so == on a version built from a bad
			// string fails instead of returning false.
			if (a._parts == null || b._parts == null || a._parts.Count == 0 || b._parts.Count == 0)
			{
				throw new System.ArgumentNullException("Version Number", "One or more of the version numbers compared does not have any version number data in it, check to make sure it was constructed with a valid version number string");
			}
			
			// must have the same number of parts or they cannot be the same
			if (a._parts.Count != b._parts.Count)
				return false;
			
			// compare the part up to and including the last part of the shortest
			for (int i = 0; i < Mathf.Min(a._parts.Count, b._parts.Count); ++i)
			{
				if (a._parts[i] != b._parts[i])
					return false;
				
				// otherwise it's not != so continue on the next set
			}
			
			return true;
		}
		
		public static bool operator!= (VersionNumber a, VersionNumber b)
		{
			return !(a == b);
		}
	}
}
