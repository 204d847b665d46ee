/*
 * Keeps one shared record of the app version and first-run date, saved as XML under the persistent
 * data path. Init must run first. It loads the saved record, or builds and saves a new one when
 * there is no file or the load yields null, and then copies the version into PlayerPrefs. Both
 * UpdateAppVersion and _CreateNew take the version from a GameCore found in the scene, or use
 * DEFAULT_VERSION when there is none. The nested VersionNumber splits dotted strings into integer
 * parts and compares them part by part.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

[Serializable]
public sealed class ApplicationInfo
{
	/// <summary>
	/// Stays null until Init runs, whether it is called directly or through UpdateAppVersion.
	/// </summary>
	private static ApplicationInfo _instance;
	
	public static ApplicationInfo instance { get {return _instance;} }


	/// <summary>
	/// Tells the caller whether Init found an instance already in memory, read one from disk, or
	/// had to create one.
	/// </summary>
	public enum InitReturnState
	{
		InstanceExists,
		Loaded,
		CreatedNew
	}
	
	public const string appInfoFilename = "FF_AppData";
	public const string DEFAULT_VERSION = "0.0.0";

	public string version {get; internal set;}
	public DateTime firstRunDate {get; internal set;}
	
	public static InitReturnState Init ()
	{
		if (_instance != null)
		{
			return InitReturnState.InstanceExists;
		}
		
		InitReturnState ret = InitReturnState.Loaded;
		// Each save method builds the same path again, and the file name has no extension.
		string path = Application.persistentDataPath + "/" + ApplicationInfo.appInfoFilename;
		if (File.Exists(path))
		{
			Debug.Log("Attempting to recover app version info from file.");
			_instance = (ApplicationInfo)XmlStorage.Load(path, typeof(ApplicationInfo));
		}
		
		// This branch catches both a missing file and a load that returned null.
		if (_instance == null)
		{
			Debug.Log("no app version information found or file corrupt, creating new info file.");
			_CreateNew();
			ret = InitReturnState.CreatedNew;
		}
		
		// Runs on both paths, so PlayerPrefs always mirrors the version the instance ends up with.
		PlayerPrefs.SetString("FF_AppVersion", _instance.version);
		return ret;
	}
	
	public static void UpdateAppVersion ()
	{
		// Init leaves _instance non-null on every path, so the assignments below cannot hit a null
		// instance.
		if (_instance == null) Init();
		GameCore core = GameObject.FindObjectOfType(typeof(GameCore)) as GameCore;
		
		if (core != null) _instance.version = core.GetAppVersion();
		else _instance.version = ApplicationInfo.DEFAULT_VERSION;
		
		if (XmlStorage.Save(Application.persistentDataPath + "/" + ApplicationInfo.appInfoFilename, _instance))
			Debug.Log("Saved Application Version Info successfully.");
		else
			Debug.Log("Error occured saving AppVersion information.");
	}
	
	public void SetAppVersion (string appVersion)
	{
		if (_instance == null) {
			return;
		}
		
		version = appVersion;
		
		if (XmlStorage.Save(Application.persistentDataPath + "/" + ApplicationInfo.appInfoFilename, this))
			Debug.Log("Saved Application Version Info successfully.");
		else
			Debug.Log("Error occured saving AppVersion information.");
	}
	
	private static void _CreateNew ()
	{
		_instance = new ApplicationInfo();

		// The first-run date is set only here, so a record loaded from disk keeps its saved date.
		_instance.firstRunDate = DateTime.Now;

		GameCore core = GameObject.FindObjectOfType(typeof(GameCore)) as GameCore;
		// Uses Unity's object-to-bool conversion, which is false when no GameCore was found.
		if (core)
		{
			_instance.version = core.GetAppVersion();
		}
		else
		{
			_instance.version = ApplicationInfo.DEFAULT_VERSION;
		}

		if (!XmlStorage.Save(Application.persistentDataPath + "/" + ApplicationInfo.appInfoFilename, _instance))
		{
			Debug.Log("Error occured saving AppVersion information.");
		}
	}

	/// <summary>
	/// Turns "1.2.10" into [1, 2, 10], so 1.2.10 compares greater than 1.2.9, which ordinal string
	/// comparison gets wrong.
	/// </summary>
	public class VersionNumber {
		
		public string versionString {get; private set;}
		
		private List<int> _parts;
		
		/// <summary>
		/// A null string makes Split throw before _parts is created. The error is caught and
		/// logged, and versionString stays null.
		/// </summary>
		public VersionNumber (string vNumber) {
			try {
				var parts = vNumber.Split ('.');
				
				_parts = new List<int>();
				
				foreach (var p in parts) {
					_parts.Add(int.Parse(p));
				}
				versionString = vNumber;
			} catch (Exception e) {
				Debug.LogError("VersionNumber Error: " + e.Message);
			}
		}
		
		/// <summary>
		/// Walks the shared prefix, and if every part matches, the version with fewer parts is
		/// smaller. For example, 1.2 &lt; 1.2.0 is true.
		/// </summary>
		public static bool operator < (VersionNumber a, VersionNumber b) {
			if (a._parts == null || b._parts == null || a._parts.Count == 0 || b._parts.Count == 0) {
				throw new System.ArgumentNullException("Version Number", "One or more of the version numbers compared does not have any version number data in it, check to make sure it was constructed with a valid version number string");
			}
			
			for (int i=0;i<Mathf.Min(a._parts.Count,b._parts.Count);i++) {
				if (a._parts[i] > b._parts[i]) return false;
				if (a._parts[i] < b._parts[i]) return true;
			}
			
			return (a._parts.Count < b._parts.Count);
		}
		
		public static bool operator > (VersionNumber a, VersionNumber b) {
			if (a._parts == null || b._parts == null || a._parts.Count == 0 || b._parts.Count == 0) {
				throw new System.ArgumentNullException("Version Number", "One or more of the version numbers compared does not have any version number data in it, check to make sure it was constructed with a valid version number string");
			}
			
			for (int i=0;i<Mathf.Min(a._parts.Count, b._parts.Count);i++) {
				if (a._parts[i] < b._parts[i]) return false;
				if (a._parts[i] > b._parts[i]) return true;
			}
			
			return (a._parts.Count > b._parts.Count);
		}
		
		public static bool operator == (VersionNumber a, VersionNumber b) {
			if (a._parts == null || b._parts == null || a._parts.Count == 0 || b._parts.Count == 0) {
				throw new System.ArgumentNullException("Version Number", "One or more of the version numbers compared does not have any version number data in it, check to make sure it was constructed with a valid version number string");
			}
			
			// Versions must have the same length to be equal, so 1.2 == 1.2.0 is false.
			if (a._parts.Count != b._parts.Count) return false;
			for (int i=0;i<Mathf.Min(a._parts.Count, b._parts.Count);i++) {
				if (a._parts[i] != b._parts[i]) return false;
			}
			return true;
		}
		
		public static bool operator != (VersionNumber a, VersionNumber b) {
			return !(a == b);
		}
		
		public override bool Equals (object obj)
		{
			// A null or non-VersionNumber obj is never equal.
			VersionNumber other = obj as VersionNumber;
			// Uses ReferenceEquals because the overloaded == reads _parts and would fail on null.
			if (ReferenceEquals(other, null)) return false;
			return (this == other);
		}
		
		public override int GetHashCode ()
		{
			if (_parts == null || _parts.Count == 0) {
				return 0;
			}
			// Folds the parts in order. For example, [1, 2] gives (17*31+1)*31+2 = 16370, and
			// equal versions get equal hashes.
			int hash = 17;
			foreach (var p in _parts) {
				hash = hash * 31 + p;
			}
			return hash;
		}
	}
}
