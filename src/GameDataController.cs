/*
 * Persists the player's goal, stats, info and spider-unlock data to XML files under
 * persistentDataPath and mirrors them to a Google Play cloud state slot. Each data set is written
 * alternately to two files suffixed _0 and _1. IndexData records which suffix last passed
 * validation and the checksum of every written file, and is stored as XML itself. SaveAllUserData
 * writes to the slot that is not validated, re-validates all four files, and only then advances
 * the indices and saves IndexData, so a failed save leaves loading pointed at the previous good
 * copy. Cloud data travels as one comma-separated string: a time stamp, four base64 file bodies
 * and the XOR key.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

public class GameDataController {
	/// <summary>
	/// Holds the four data sets that are loaded or saved together. After a failed load, any of its
	/// fields may still be null.
	/// </summary>
	public class GameData {
		public List<SpiderInfoDatabase.SpiderUnlockData> spiders;
		public PlayerInformationData playerInfo;
		public Player.PlayerStats playerStats;
		public GoalSystem.GoalDataPack goalData;
	}

	/// <summary>
	/// SaveAllUserData casts the int results of the ValidateFile methods to this enum, so the
	/// numeric values carry meaning and must not be renumbered.
	/// </summary>
	public enum IOStatusCode {
		Unknown = 0,
		FailedChecksum = 1,
		FailedXOR = 2,
		FailedXml = 3,
		FailedIntegrity = 4,
		FileNotFound = 5,
		Succeeded = 6
	};

	[System.Serializable]
	public class IndexData {
		public const string FILENAME = "IndexData";

		/// <summary>
		/// Maps a base file name such as "GoalData.xml" to the suffix index of its last copy that
		/// passed validation.
		/// </summary>
		public SerializableDictionary<string, int> validatedIndicies;
		/// <summary>
		/// Keyed by the suffixed file name, such as "GoalData_1.xml". Each entry holds the checksum
		/// recorded when that file was last written.
		/// </summary>
		public SerializableDictionary<string, string> checksumTable;

		public IndexData() {
			this.validatedIndicies = new SerializableDictionary<string, int>();
			this.checksumTable = new SerializableDictionary<string, string>();
		}

		public int GetValidatedIndex(string key) {
			if(this.validatedIndicies.ContainsKey(key)) {
				return this.validatedIndicies[key];
			}

			// -1 means no copy has been validated yet. GetSaveTargetIndex turns it into suffix 0,
			// and LoadAllUserData turns it into a "_-1" name that the save path here never
			// produces.
			return -1;
		}

		public string GetChecksum(string key) {
			if(this.checksumTable.ContainsKey(key)) {
				return this.checksumTable[key];
			}

			// An empty result makes the short RSPLoadFile overload report FailedChecksum, because
			// that overload requires a non-empty expected checksum.
			return string.Empty;
		}

		public void SetValidatedVersion(string key, int value) {
			if(this.validatedIndicies.ContainsKey(key)) {
				this.validatedIndicies[key] = value;
			}
			else {
				this.validatedIndicies.Add(key, value);
			}
		}

		public void SetChecksum(string key, string value) {
			if(this.checksumTable.ContainsKey(key)) {
				this.checksumTable[key] = value;
			}
			else {
				this.checksumTable.Add(key, value);
			}
		}

		/// <summary>
		/// Picks the other of the two slots. Validated -1 becomes 0, 0 becomes 1, and 1 becomes 2,
		/// which wraps to 0.
		/// </summary>
		public int GetSaveTargetIndex(string key) {
			int targetIndex = this.GetValidatedIndex(key);

			targetIndex++;

			if(targetIndex == 2) {
				targetIndex = 0;
			}

			return targetIndex;
		}

		public bool Save() {
			// IndexData is written as plain XML, without the XOR encoding and checksum applied to
			// the data files.
			return (XmlStorage.Save(Application.persistentDataPath + "/1.2.1/" + GameDataController.IndexData.FILENAME, this));
		}

		public static GameDataController.IndexData Load() {
			// When XmlStorage.Load returns null, a fresh empty IndexData is used. Every data set
			// then resolves to suffix -1 and fails to load.
			GameDataController.IndexData id = (GameDataController.IndexData)XmlStorage.Load(Application.persistentDataPath + "/1.2.1/" + GameDataController.IndexData.FILENAME, typeof(GameDataController.IndexData));

			if(id == null) {
				id = new GameDataController.IndexData();
			}

			return id;
		}
	}

	/// <summary>
	/// Used for both the local and the cloud time stamps. Reading uses ParseExact with
	/// InvariantCulture, so every writer must use exactly this pattern.
	/// </summary>
	public const string TIME_FORMAT = "dd/MM/yyyy H:mm:ss";
	public const string CLOUD_TIME_STAMP = "cloudTimeStamp";
	public const string LOCAL_TIME_STAMP = "localTimeStamp";
	/// <summary>
	/// These PlayerPrefs int flags are set to 1 as the device deals with cloud data. SaveCloudData
	/// skips the conflict check only when both flags are 1.
	/// </summary>
	public const string AWARE_OF_THE_CLOUD = "AwareOfTheCloud";
	public const string HAS_SAVED_TO_CLOUD = "HasSavedToCloud";

	/// <summary>
	/// Loaded on demand by LoadAllUserData and SaveAllUserData when it is null. The short
	/// RSPSaveFile overload writes checksums into it without a null check, so it must be loaded
	/// before that overload runs.
	/// </summary>
	public static GameDataController.IndexData indexData {
		get;
		private set;
	}

	public static GameData gameData {
		get;
		private set;
	}

	/// <summary>
	/// The cloud state slot that is both read and written for the combined save string.
	/// </summary>
	public const int GOOGLE_PLAY_DATA_SLOT = 0;

	public static void LoadIndexData() {
		indexData = GameDataController.IndexData.Load();
	}

	/// <summary>
	/// Rebuilds gameData from the validated copy of each file and returns false if any of the four
	/// could not be loaded. Sets that did load are kept even when others fail.
	/// </summary>
	public static bool LoadAllUserData() {
		//Initialize a new game data to fill.
		gameData = new GameData();

		if(indexData == null) {
			LoadIndexData();
		}

		//Setup a flag to track success of each separate load operation.
		bool successFlag = true;
		IOStatusCode status = IOStatusCode.Unknown;
		object data = null;

		string fn = string.Empty;
		string cs = string.Empty;

		//Load Goal Data
		fn = "GoalData.xml".Replace(".xml", "_" + indexData.GetValidatedIndex("GoalData.xml") + ".xml");

		// With validated index 1 the name becomes "GoalData_1.xml". Its checksum is looked up
		// under that suffixed name, which is how RSPSaveFile stores it.
		cs = indexData.GetChecksum(fn);

		data = RSPLoadFile<GoalSystem.GoalDataPack>(fn, cs, out status);

		if(data != null && status == IOStatusCode.Succeeded) {
			gameData.goalData = (GoalSystem.GoalDataPack)data;
		}

		// Tests the field rather than the status because the fresh GameData starts with null
		// fields and a field stays null on any failure.
		if(gameData.goalData == null) {
			successFlag = false;			
		}

		//Load Stats
		fn = "RSPStats.xml".Replace(".xml", "_" + indexData.GetValidatedIndex("RSPStats.xml") + ".xml");

		cs = indexData.GetChecksum(fn);

		data = RSPLoadFile<Player.PlayerStats>(fn, cs, out status);

		if(data != null && status == IOStatusCode.Succeeded) {
			gameData.playerStats = (Player.PlayerStats)data;
		}

		if(gameData.playerStats == null) {
			successFlag = false;
		}

		//Load Info
		fn = "TW-Info.xml".Replace(".xml", "_" + indexData.GetValidatedIndex("TW-Info.xml") + ".xml");
		
		cs = indexData.GetChecksum(fn);
		
		data = RSPLoadFile<PlayerInformationData>(fn, cs, out status);

		if(data != null && status == IOStatusCode.Succeeded) {
			gameData.playerInfo = (PlayerInformationData)data;
		}

		if(gameData.playerInfo == null) {
			successFlag = false;
		}

		//Load Spiders
		fn = "unlockedData.xml".Replace(".xml", "_" + indexData.GetValidatedIndex("unlockedData.xml") + ".xml");
		
		cs = indexData.GetChecksum(fn);

		// The spider file holds an array, and the array is copied into a List for gameData.
		data = RSPLoadFile<SpiderInfoDatabase.SpiderUnlockData[]>(fn, cs, out status);
		
		if(data != null && status == IOStatusCode.Succeeded) {
			gameData.spiders = new List<SpiderInfoDatabase.SpiderUnlockData>((SpiderInfoDatabase.SpiderUnlockData[])data);
		}

		if(gameData.spiders == null) {
			successFlag = false;
		}

		Debug.LogWarning("Load success? " + successFlag);

		return successFlag;
	}

	/// <summary>
	/// Returns a DateTime with zero ticks when no local stamp has been saved. ParseExact throws
	/// FormatException if the stored text does not match TIME_FORMAT.
	/// </summary>
	public static DateTime GetLocalTimeStamp() {
		string ts = PlayerPrefs.GetString(LOCAL_TIME_STAMP, string.Empty);

		if(string.IsNullOrEmpty(ts)) {
			return new DateTime(0);
		}

		return DateTime.ParseExact(ts, TIME_FORMAT, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Replaces gameData with data decoded from the cloud slot and returns the cloud time stamp. A
	/// zero-tick result means nothing usable was decoded, and callers test for it with Ticks == 0.
	/// </summary>
	public static DateTime LoadCloudData() {
		DateTime timeStamp = new DateTime(0);

		string cloudSaveData = PlayGameServices.stateDataForKey(GOOGLE_PLAY_DATA_SLOT);
		
		//If the cloud save data is not null or empty, we need to decode it.
		if(!string.IsNullOrEmpty(cloudSaveData)) {
			Debug.LogWarning("Retrieved encoded cloud data, decoding now...");
			
			// Base64 text contains no commas, so splitting on commas separates the fields cleanly.
			// Six parts are expected: stamp, goal, stats, info, spiders and key.
			string[] separatedComponents = cloudSaveData.Split(','); 

			//We're supposed to have TS + 4 data + XOR key
			if(separatedComponents.Length == 6) {
				try {
					//Decode the raw data:
					//Goal data + RSP stats + Player info + Spider info (base64 encoded because unity)
					gameData = new GameData();

					DateTime ts = DateTime.ParseExact(separatedComponents[0], GameDataController.TIME_FORMAT, CultureInfo.InvariantCulture);									
					Debug.LogWarning("Parsed time stamp from cloud as: " + ts.ToString(GameDataController.TIME_FORMAT));

					byte[] goalDataSer = Convert.FromBase64String(separatedComponents[1]);
					byte[] statsDataSer = Convert.FromBase64String(separatedComponents[2]);
					byte[] infoDataSer = Convert.FromBase64String(separatedComponents[3]);
					byte[] spiderDataSer = Convert.FromBase64String(separatedComponents[4]);

					// The XOR key travels inside the cloud string. Each block is XOR-decoded with
					// that key before XML deserialisation.
					int key = int.Parse(separatedComponents[5]);

					//Deserialize...
					System.Type[] extraTypes = new System.Type[0];

					gameData.goalData = (GoalSystem.GoalDataPack)XmlStorage.Load(Util.XORBytes(goalDataSer, key), typeof(GoalSystem.GoalDataPack), extraTypes);
					gameData.playerStats = (Player.PlayerStats)XmlStorage.Load(Util.XORBytes(statsDataSer, key), typeof(Player.PlayerStats), extraTypes);
					gameData.playerInfo = (PlayerInformationData)XmlStorage.Load(Util.XORBytes(infoDataSer, key), typeof(PlayerInformationData), extraTypes);
					object spiders = XmlStorage.Load(Util.XORBytes(spiderDataSer, key), typeof(SpiderInfoDatabase.SpiderUnlockData[]), extraTypes);

					gameData.spiders = new List<SpiderInfoDatabase.SpiderUnlockData>((SpiderInfoDatabase.SpiderUnlockData[])spiders);

					// The time stamp is set only after all four blocks decode, so an exception
					// leaves the zero return value. By then gameData has already been replaced by
					// a new instance that may be only partly filled.
					timeStamp = ts;
				}
				catch(Exception e) {
					Debug.LogWarning("Error decoding cloud data: " + e.Message);
				}
			}	
			else {
				Debug.LogWarning("Invalid cloud data, could not split ito expected number of components.");
			}
		}
		else {
			Debug.LogWarning("No data to retrieve");
		}

		return timeStamp;
	}

	/// <summary>
	/// Writes the four data sets to the slots that are not validated, checks them, and then commits
	/// the new indices. When dataToSave is null, the live game state is gathered from the game
	/// singletons.
	/// </summary>
	public static void SaveAllUserData(bool useFeedbackNotif, GameData dataToSave = null, bool pushToCloud = true) {
		Debug.LogWarning("Saving user data...");
		if(indexData == null) {
			LoadIndexData();
		}

		//If we havent been given specific data to save, gather it from the game singleton.
		if(dataToSave == null) {
			dataToSave = new GameData();
			dataToSave.goalData = GoalSystem.instance.GetGoalDataPack();
			dataToSave.playerStats = Player.Stats;
			dataToSave.playerInfo = Player.instance.data;
			dataToSave.spiders = SpiderInfoDatabase.unlockedSpiders;
		}

		//Setup a flag to track success of each separate save operation.
		bool successFlag = true;
		IOStatusCode status = IOStatusCode.Unknown;

		//Save Goal Data
		int targetIndex = indexData.GetSaveTargetIndex("GoalData.xml");
		
		// If the validated index is 0, targetIndex is 1 and the file is "GoalData_1.xml". The
		// validated copy _0 is left untouched.
		string fn = "GoalData.xml".Replace(".xml", string.Empty) + "_" + targetIndex + ".xml";
		
		// RSPSaveFile records the new checksum in indexData under fn. The validation step below
		// compares against that checksum.
		status = RSPSaveFile(fn, dataToSave.goalData);
		
		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Goal data failed save: " + status);
			successFlag = false;
		}
		
		//Save Stats
		int targetIndex2 = indexData.GetSaveTargetIndex("RSPStats.xml");
		
		string fn2 = "RSPStats.xml".Replace(".xml", string.Empty) + "_" + targetIndex2 + ".xml";
		
		status = RSPSaveFile(fn2, dataToSave.playerStats);
		
		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Stats data failed save: " + status);
			successFlag = false;
		}
		
		//Save Info
		int targetIndex3 = indexData.GetSaveTargetIndex("TW-Info.xml");
		
		string fn3 = "TW-Info.xml".Replace(".xml", string.Empty) + "_" + targetIndex3 + ".xml";
		
		status = RSPSaveFile(fn3, dataToSave.playerInfo);
		
		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Info data failed save: " + status);
			successFlag = false;
		}
		
		//Save Spiders
		int targetIndex4 = indexData.GetSaveTargetIndex("unlockedData.xml");
		
		string fn4 = "unlockedData.xml".Replace(".xml", string.Empty) + "_" + targetIndex4 + ".xml";
		
		status = RSPSaveFile(fn4, dataToSave.spiders);
		
		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Spider data failed save: " + status);
			successFlag = false;
		}

		DebugUtil.Assert(successFlag, "Error: Initial save failed.");

		// Any failed write ends the application through CrashOut before any validated index
		// changes.
		if(successFlag == false) {
			GameDataController.CrashOut();
			return;
		}

		//Begin the integrity check.
		bool integritrityCheck = true;

		// Each type's ValidateFile receives the checksum just recorded for its file, and its int
		// result is cast to IOStatusCode.
		status = (IOStatusCode)GoalSystem.ValidateFile(fn, indexData.GetChecksum(fn));

		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Goal data failed validation: " + status);
			integritrityCheck = false;
		}

		status = (IOStatusCode)Player.PlayerStats.ValidateFile(fn2, indexData.GetChecksum(fn2));

		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Stats data failed validation: " + status);
			integritrityCheck = false;
		}

		status = (IOStatusCode)PlayerInformationData.ValidateFile(fn3, indexData.GetChecksum(fn3));

		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Info data failed validation: " + status);
			integritrityCheck = false;
		}

		status = (IOStatusCode)SpiderInfoDatabase.ValidateFile(fn4, indexData.GetChecksum(fn4));

		if(status != IOStatusCode.Succeeded) {
			Debug.LogError("Spider data failed validation: " + status);
			integritrityCheck = false;
		}

		DebugUtil.Assert(integritrityCheck, "Error: Integrity check failed.");

		if(integritrityCheck) {
			// Indices advance only after all four files pass. IndexData is persisted only here, so
			// the checksums set by RSPSaveFile reach disk together with the matching indices.
			indexData.SetValidatedVersion("GoalData.xml", targetIndex);
			indexData.SetValidatedVersion("RSPStats.xml", targetIndex2);
			indexData.SetValidatedVersion("TW-Info.xml", targetIndex3);
			indexData.SetValidatedVersion("unlockedData.xml", targetIndex4);

			indexData.Save();

			//Save to the cloud if we are told to. Note, this could fail because of no network connectivity or
			//user not signed in, but we're going to ignore results right now.
			if(pushToCloud) {
				// The stamp is written to PlayerPrefs without a PlayerPrefs.Save call here.
				PlayerPrefs.SetString(GameDataController.LOCAL_TIME_STAMP, DateTime.Now.ToString(GameDataController.TIME_FORMAT, CultureInfo.InvariantCulture));

				//Minor dependency trick, since the timestamp needs to also be saved to the local prefs so the
				//client device's current save differs from the cloud.
				GameDataController.SaveCloudData(fn, fn2, fn3, fn4);
			}

			Debug.LogWarning("Saving complete!");
		}
		else {
			GameDataController.CrashOut();
		}
	}

	public static bool SaveCloudData(string goalFile, string statsFile, string infoFile, string spiderFile) {

		//EDGE-CASE-HANDLING:
		/* First, check whether or not the local device has seen the cloud before and completed a save in an area
		 * that allowed it to perform a cloud save. If it has, we are ok to delegate to an internal save. If it
		 * has not, we need to check the existing state of the cloud, in case there is an existing save file.
		 * 
		 * If we are safe to save internally, and our cloud connection is working, then it will save the data
		 * to the cloud, please refer to the sub-function.
		 * 
		 * If there is no initial data, and we need to present a decision between the old local save, and the
		 * new cloud, we will delegate to this sub-function via a native alert in the code.
		 */
		if((PlayerPrefs.GetInt(GameDataController.AWARE_OF_THE_CLOUD, 0) != 1 || PlayerPrefs.GetInt(GameDataController.HAS_SAVED_TO_CLOUD, 0) != 1)) {
			// This branch runs unless both flags are 1. A non-empty cloud slot here means another
			// save already exists, so the user is asked instead of the slot being overwritten.
			string cloudData = PlayGameServices.stateDataForKey(GOOGLE_PLAY_DATA_SLOT);

			Debug.LogWarning("Pre-save cloud data check returned: \n" + cloudData);

			if(!string.IsNullOrEmpty(cloudData)) {
				GameDataController._OfferCloudVersusLocal(goalFile, statsFile, infoFile, spiderFile);
				// Returns true as soon as the dialog is shown. The user's choice is handled later
				// in the dialog callback.
				return true;
			}
			else {
				return GameDataController._InternalCloudSave(goalFile, statsFile, infoFile, spiderFile);
			}
		}

		return GameDataController._InternalCloudSave(goalFile, statsFile, infoFile, spiderFile);
	}


	/// <summary>
	/// The callback compares the pressed button's label text, so the labels in the array and the
	/// strings in the comparisons must stay identical.
	/// </summary>
	private static void _OfferCloudVersusLocal(string goalFile, string statsFile, string infoFile, string spiderFile) {
		NativeDialogs.Instance.ShowMessageBox("Cloud Conflict", "Data already exists in the cloud, do you want to overwrite the cloud data with the local save, or replace the local save with the cloud data?",
		                               new string[]{"Use local data", "Use cloud data"}, false, 
		                               (string button) => {
			// AWARE_OF_THE_CLOUD is set whichever button is pressed. HAS_SAVED_TO_CLOUD is set
			// only after a successful upload or a decoded cloud load.
			PlayerPrefs.SetInt(GameDataController.AWARE_OF_THE_CLOUD, 1);
			PlayerPrefs.Save();

			if(button.Equals("Use local data")) {
				GameDataController._InternalCloudSave(goalFile, statsFile, infoFile, spiderFile);
			}
			//Local is overwritten with the cloud data.
			else if(button.Equals("Use cloud data")) {
				//Reload all game data from the grabbed cloud data.
				if(GameDataController.LoadCloudData().Ticks == 0) {
					// A zero time stamp means the cloud data could not be decoded, so gameData is
					// rebuilt from the local files instead.
					GameDataController.LoadAllUserData();
					return;
				}
				// Once gameData holds the cloud data, the game systems reload from it before the
				// main menu is loaded.
				GoalSystem.instance.ReloadData();
				Player.instance.ReloadData();
				
				TutorialSystem.instance.Setup();
				Tapsad.instance.Init();

				PlayerPrefs.SetInt(GameDataController.AWARE_OF_THE_CLOUD, 1);
				PlayerPrefs.SetInt(GameDataController.HAS_SAVED_TO_CLOUD, 1);
				PlayerPrefs.Save();

				ScaleformMovie.instance.LoadLevelByName("mainMenu", false);
			}
		});
	}

	/// <summary>
	/// Uploads the bytes of the four just-written files, still XOR-encoded as they are on disk,
	/// each converted to base64. Returns false without uploading when not authenticated or when any
	/// file read throws.
	/// </summary>
	private static bool _InternalCloudSave(string goalFile, string statsFile, string infoFile, string spiderFile) {
		string filePrefix = Application.persistentDataPath + "/1.2.1/";


		if(SpidersAchievements.IsAuthenticated()) {
			try {
				string goalDataEnc = Convert.ToBase64String(System.IO.File.ReadAllBytes(filePrefix + goalFile));
				string statsDataEnc = Convert.ToBase64String(System.IO.File.ReadAllBytes(filePrefix + statsFile));
				string infoDataEnc = Convert.ToBase64String(System.IO.File.ReadAllBytes(filePrefix + infoFile));
				string spiderDataEnc = Convert.ToBase64String(System.IO.File.ReadAllBytes(filePrefix + spiderFile));

				string timeStamp = DateTime.Now.ToString(GameDataController.TIME_FORMAT, CultureInfo.InvariantCulture);

				// The field order must match the indices LoadCloudData reads: 0 stamp, 1 goal, 2
				// stats, 3 info, 4 spiders, 5 key.
				string allData = timeStamp + "," + goalDataEnc + "," + statsDataEnc + "," + infoDataEnc + "," + spiderDataEnc+ "," +  RSPCore.XorKey;

				PlayGameServices.setStateData(allData, GOOGLE_PLAY_DATA_SLOT);
				Debug.LogWarning("Data saved to the google cloud with timestamp: " + timeStamp);
				PlayerPrefs.SetInt(GameDataController.AWARE_OF_THE_CLOUD, 1);
				PlayerPrefs.SetInt(GameDataController.HAS_SAVED_TO_CLOUD, 1);
				PlayerPrefs.Save();

				return true;
			}
			catch(Exception e) {
				Debug.LogWarning("Error saving to GooglePlay-Cloud: " + e.Message);
				return false;
			}
		}

		return false;
	}

	/// <summary>
	/// Called when a save or its validation fails. It quits the application and then forces a
	/// crash.
	/// </summary>
	private static void CrashOut() {
		//Crash the APPLICATION
		Application.Quit();
		RSPCore.AttemptForceCrash();
		GameObject ba = null;
		ba.name = "crasher";
	}

	/// <summary>
	/// Builds default data for all four sets, stores it as gameData and saves it through
	/// SaveAllUserData. The cloud upload happens only when forceToCloud is true.
	/// </summary>
	public static void CreateFreshData(bool forceToCloud = false) {
		Debug.LogWarning("CreateFreshData() called.");

		//Create fresh goal data.
		gameData = new GameDataController.GameData();

		gameData.goalData = GoalSystem.GenerateNewData();
		gameData.playerStats = new Player.PlayerStats();
		gameData.playerInfo = new PlayerInformationData();

		gameData.spiders = SpiderInfoDatabase.GenerateNewData();

		GameDataController.SaveAllUserData(false, gameData, forceToCloud);
	}

	#region RSP-IO-CONTROL
	/// <summary>
	/// This older scheme keeps a rotating counter in PlayerPrefs under suffixKey and the checksum
	/// under "CS_" plus the file name. A null or empty suffixKey leaves index at -1, so the bare
	/// file name is written.
	/// </summary>
	[Obsolete("This save method is deprecated, use alternative overload for RSPSaveFileInstead.")]
	public static IOStatusCode RSPSaveFile(string filename, string suffixKey, int maxSeriesCount, object saveObject, Type[] extraTypes = null) {
		int index = -1;

		if(!string.IsNullOrEmpty(suffixKey)) {
			index = PlayerPrefs.GetInt(suffixKey, 0);
			index++;

			// With maxSeriesCount 1 and a stored counter of 0, the counter becomes 1. From 1 it
			// becomes 2, which exceeds the maximum and wraps to 0.
			if(index > maxSeriesCount) {
				index = 0;
			}

			PlayerPrefs.SetInt(suffixKey, index);
		}

		string filePath = string.Empty;

		if(index == -1) {
			filePath = filename;
		}
		else {
			filePath = filename.Replace(".xml", string.Empty) + "_" + index + ".xml";
		}			

		string path = Application.persistentDataPath + "/1.2.1/" + filePath;

		if(extraTypes == null) {
			extraTypes = new Type[]{};
		}

		if(XmlStorage.Save(path, saveObject, extraTypes)) {
			Debug.Log("Saved data to file: " + path);
			Util.XORFile(path, RSPCore.XorKey);

			PlayerPrefs.SetString("CS_" + filePath, Util.GenerateChecksum(path));
			
			return IOStatusCode.Succeeded;
		}
		else {
			Debug.LogError("Failed to save data to file: " + path);
			return IOStatusCode.FailedXml;
		}
	}

	/// <summary>
	/// Tries the current counter slot, then steps back through earlier slots, wrapping to
	/// maxSeriesCount, for at most maxSeriesCount + 1 attempts. The slot that loads is written back
	/// to suffixKey.
	/// </summary>
	[Obsolete("Automated round robin loading has been deprecated, use alternative overload for RSPLoadFile instead.")]
	public static object RSPLoadFile<T>(string filename, string suffixKey, int maxSeriesCount, out IOStatusCode status, Type[] extraTypes = null) {
		status = IOStatusCode.Unknown;

		int index = -1;

		if(!string.IsNullOrEmpty(suffixKey)) {
			index = PlayerPrefs.GetInt(suffixKey, 0);

			// A stored counter above the limit is clamped to the limit and written back.
			if(index > maxSeriesCount) {
				index = maxSeriesCount;
				PlayerPrefs.SetInt(suffixKey, index);
			}
		}
		else {
			//Protect against a bad save.
			maxSeriesCount = 0;
		}

		string filePath = filename;
		
		if(index != -1) {
			filePath = filename.Replace(".xml", string.Empty) + "_" + index + ".xml";
		}

		string path = Application.persistentDataPath + "/1.2.1/" + filePath;

		bool success = false;
		int tryCounter = 0;
		object returnValue = null;

		if(extraTypes == null) {
			extraTypes = new Type[]{};
		}

		// With maxSeriesCount 2 and a counter of 0, the attempts are _0, then _2, then _1, and
		// then the loop stops.
		while(!success && tryCounter <= maxSeriesCount) {
			Debug.Log("Attempting to load data from file: " + path);

			if(File.Exists(path)) {
				string expectedChecksum = PlayerPrefs.GetString("CS_" + filePath);
				string checksum = Util.GenerateChecksum(path);

				Debug.Log("Comparing checksums for file: " + path + "\nExpected: " + expectedChecksum + "\nCalculated: " + checksum);
				
				//Compare the file checksums.
				if(expectedChecksum.Length > 0 && expectedChecksum.Equals(checksum)) {
					//While it may be possible to get our data from a file where it is un-encrypted. I don't want to handle
					//a scenario this complicated. Security is required.

					if(IsXmlFileXORed(path)) {
						// A file that still starts with a plain XML header skips this branch,
						// leaves returnValue null and so counts as a failed attempt.
						byte[] fileData = File.ReadAllBytes(path);
						returnValue = XmlStorage.Load(Util.XORBytes(fileData, RSPCore.XorKey), typeof(T), extraTypes);
						
						if(returnValue == null) {
							// Problem loading
							status = IOStatusCode.FailedXml;
						}
					}
				}
				else {
					Debug.LogError("Checksum Error: Failed to match checksum to the file: " + filePath + "\nCS_" + filePath +  ": " + expectedChecksum + "\nChecksum calculated: " + checksum);
					//Checksums do not match, something has gone wrong, return failure.
					status = IOStatusCode.FailedChecksum;
				}
			}
			else {
				//File not found, return failure.
				status = IOStatusCode.FileNotFound;
			}

			if(returnValue == null) {
				Debug.LogError("Failed to load data, file not found, or data corrupt.");
				tryCounter++;

				//Caclulate a new path to the file.
				if(index != -1) {
					index -= 1;					

					if(index < 0) {
						index = maxSeriesCount;
					}

					filePath = filename.Replace(".xml", string.Empty) + "_" + index + ".xml";
					
					path = Application.persistentDataPath + "/1.2.1/" + filePath;
				}
			}
			else {
				PlayerPrefs.SetInt(suffixKey, index);
				success = true;
				status = IOStatusCode.Succeeded;
				Debug.Log("Successfull loaded from file: " + path);
			}
		}

		//This can be null in the event the file fails to load.
		return returnValue;
	}

	/// <summary>
	/// Loads one named file only if it exists, its checksum equals the non-empty expected value,
	/// and it does not begin with a plain XML header. The bytes are then XOR-decoded and
	/// deserialised as T, and each failure returns null with its own status.
	/// </summary>
	public static object RSPLoadFile<T>(string filename, string expectedChecksum, out IOStatusCode status, Type[] extraTypes = null) {
		status = IOStatusCode.Unknown;

		string path = Application.persistentDataPath + "/1.2.1/" + filename;
		
		object returnValue = null;
		
		if(extraTypes == null) {
			extraTypes = new Type[]{};
		}
		
		if(File.Exists(path)) {
			// The checksum covers the encoded bytes, matching RSPSaveFile, which computes the
			// checksum after XORFile.
			string checksum = Util.GenerateChecksum(path);
			
			//Compare the file checksums.
			if(expectedChecksum.Length > 0 && expectedChecksum.Equals(checksum)) {
				//But it is un-encrypted. I don't want to handle a scenario this complicated. Security is required.

				if(IsXmlFileXORed(path)) {
					byte[] fileData = File.ReadAllBytes(path);
					returnValue = XmlStorage.Load(Util.XORBytes(fileData, RSPCore.XorKey), typeof(T), extraTypes);

					if(returnValue == null) {
						// Problem loading
						status = IOStatusCode.FailedXml;
					}
					else {
						// Everything loaded fine.
						status = IOStatusCode.Succeeded;
					}
				}
				else {
					// A file starting with "<?xml" was never XOR-encoded, so it is rejected.
					status = IOStatusCode.FailedXOR;
				}
			}
			else {
				Debug.LogError("Checksum Error: Failed to match checksum to the file: " + path + "\n" + filename + ": " + expectedChecksum + "\nChecksum calculated: " + checksum);
				//Checksums do not match, something has gone wrong, return failure.
				status = IOStatusCode.FailedChecksum;
			}
		}
		else {
			//File not found, return failure.
			status = IOStatusCode.FileNotFound;
		}
		
		//This can be null in the event the file fails to load.
		return (status == IOStatusCode.Succeeded) ? returnValue : null;
	}

	/// <summary>
	/// Creates the save folder if needed, writes the XML and XOR-encodes the file in place. It then
	/// records the checksum of the encoded bytes in indexData under the given file name.
	/// </summary>
	public static IOStatusCode RSPSaveFile(string file, object saveObject, Type[] extraTypes = null) {
		string directory = Application.persistentDataPath + "/1.2.1";

		if(!Directory.Exists(directory)) {
			Directory.CreateDirectory(directory);
		}

		string path = directory + "/" + file;

		if(extraTypes == null) {
			extraTypes = new Type[]{};
		}

		if(XmlStorage.Save(path, saveObject, extraTypes)) {
			Util.XORFile(path, RSPCore.XorKey);

			// The checksum reaches disk only when IndexData.Save is called later, which
			// SaveAllUserData does after validation.
			indexData.SetChecksum(file, Util.GenerateChecksum(path));

			return IOStatusCode.Succeeded;
		}

		return IOStatusCode.FailedXml;
	}

	/// <summary>
	/// Advances the PlayerPrefs counter the same way the older RSPSaveFile does and copies the temp
	/// file over the new slot, overwriting it. The slot's checksum is then stored under "CS_" plus
	/// the slot name.
	/// </summary>
	[Obsolete("ReplaceFileWithTemp is deprecated. Files should no longer write to temporary files during saves.")]
	public static void ReplaceFileWithTemp(string tempFilename, string filename, string suffixKey, int maxSeriesCount) {
		int index = PlayerPrefs.GetInt(suffixKey, 0);
		index++;
		
		if(index > maxSeriesCount) {
			index = 0;
		}
		
		PlayerPrefs.SetInt(suffixKey, index);
		
		string filePath = string.Empty;
		
		if(index == -1) {
			filePath = filename;
		}
		else {
			filePath = filename.Replace(".xml", string.Empty) + "_" + index + ".xml";
		}

		string path = Application.persistentDataPath + "/1.2.1/" + filePath;
		string tempFilePath = Application.persistentDataPath + "/1.2.1/" + tempFilename;

		System.IO.File.Copy(tempFilePath, path, true);
		
		PlayerPrefs.SetString("CS_" + filePath, Util.GenerateChecksum(path));
	}

	/// <summary>
	/// Reads the first five bytes and returns true unless they spell "&lt;?xml" in UTF-8. In a file
	/// shorter than five bytes, ReadByte returns -1 for each missing byte, which casts to 255, so
	/// the file counts as encoded. A byte-order mark before the header also makes a file count as
	/// encoded.
	/// </summary>
	public static bool IsXmlFileXORed(string filename) {
		string expected = "<?xml";
		
		FileStream fs = File.OpenRead(filename);
		byte[] checkSizeBytes = new byte[5];
		
		for(int i = 0; i < checkSizeBytes.Length; i++) {
			checkSizeBytes[i] = (byte)fs.ReadByte();
		}
		
		fs.Close();
		
		return !System.Text.Encoding.UTF8.GetString(checkSizeBytes).Equals(expected);
	}

	#endregion
}
