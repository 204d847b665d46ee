using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Data controller.
/// </summary>
public class GoalDataController
{
	public const string OLD_SAVE_LOCATION = "1.2.1";

	public const string TIME_FORMAT = "dd/MM/yyyy H:mm:ss";
	public const string CLOUD_TIME_STAMP = "cloudTimeStamp";
	public const string LOCAL_TIME_STAMP = "localTimeStamp";
	public const float CLOUD_LOCAL_DIFFERENCE_THRESHOLD = 10f;
	public const int GOOGLE_PLAY_DATA_SLOT = 0;

	private static bool m_DialogActive = false;

	public static int OffsetHours;

	/// <summary>
	/// Saving random XorKey based on key written below.
	/// </summary>
	private static int TempXorKey = 0;
	/// <summary>
	/// Creates and stores a random key from 1 to 254 when none is stored, so later reads return the
	/// same key.
	/// </summary>
	public static int XorKey
	{
		get
		{
			int storedKey = PlayerPrefs.GetInt("Guard", -1); // Integer other than 0 = key identifier
			if (storedKey < 1) // Sanitise for erroneous values
			{
				storedKey = UnityEngine.Random.Range(1,255);
				PlayerPrefs.SetInt("Guard", storedKey);
				PlayerPrefs.Save();
			}
			return storedKey;
		}
	}

	/// <summary>
	/// Data pack for the grand index data system, a 2 step redundancy system that keeps track of the current index we've written to.
	/// </summary>
	public static IndexData indexData
	{
		get;
		private set;
	}

	/// <summary>
	/// The local copy of the player's game data.
	/// </summary>
	public static GameData gameData
	{
		get;
		private set;
	}

	/// <summary>
	/// The grabbed game data from the cloud.
	/// </summary>
	public static GameData cloudData
	{
		get;
		private set;
	}

	/// <summary>
	/// The target data we will save the GoalSystem values from.
	/// </summary>
	public static GoalSystem.GoalDataPack m_GoalData
	{
		get;
		private set;
	}


	#region Data API
	/// <summary>
	/// Loads the index data, might have to move this elsewhere if it needs to be called earlier.
	/// </summary>
	public static void LoadIndexData()
	{
		//Load the index data in the first place.
		indexData = IndexData.Load();
	}

	public static GameData LoadAllUserData()
	{
		DebugLog("LoadAllUserData called, current XorKey = " + XorKey);

		GameData loadedData = new GameData();

		if (indexData == null)
		{
			LoadIndexData();
		}

		bool succeeded = true;
		object payload = null;
		IOStatusCode status = IOStatusCode.Unknown;

		string file = string.Empty;
		string checksum = string.Empty;
		
		// Each file is read from its validated series slot, e.g. GoalData_1.xml; with no index
		// entry the slot is -1.
		file = GoalDataController.FILE_GoalRewards.Replace(".xml", "_" + indexData.GetValidatedIndex(GoalDataController.FILE_GoalRewards) + ".xml");
		checksum = indexData.GetChecksum(file);
		// Each file is checked against the checksum recorded in the index before it is read.
		payload = RSPLoadFile<GoalSystem.GoalDataPack>(file, checksum, out status);
		
		if (payload != null &&
		    status == IOStatusCode.Succeeded)
		{
			loadedData.goalData = (GoalSystem.GoalDataPack)payload;
		}

		//If failed, clear all data
		if (loadedData.goalData == null)
		{
			DebugLog("Goal data failed to load.");
			succeeded = false;
		}


		file = GoalDataController.FILE_PlayerStats.Replace(".xml", "_" + indexData.GetValidatedIndex(GoalDataController.FILE_PlayerStats) + ".xml");
		checksum = indexData.GetChecksum(file);
		payload = RSPLoadFile<Player.PlayerStats>(file, checksum, out status);
		
		if (payload != null &&
		    status == IOStatusCode.Succeeded)
		{
			loadedData.playerStats = (Player.PlayerStats)payload;
		}

		//If failed, clear all data
		if (loadedData.playerStats == null)
		{
			DebugLog("Stats data failed to load.");
			succeeded = false;
		}
		
		file = GoalDataController.FILE_PlayerInfo.Replace(".xml", "_" + indexData.GetValidatedIndex(GoalDataController.FILE_PlayerInfo) + ".xml");
		checksum = indexData.GetChecksum(file);
		payload = RSPLoadFile<PlayerInformationData>(file, checksum, out status);

		if (payload != null &&
		    status == IOStatusCode.Succeeded)
		{
			loadedData.playerInfo = (PlayerInformationData)payload;
		}

		//If failed, clear all data
		if (loadedData.playerInfo == null)
		{
			DebugLog("Info data failed to load.");
			succeeded = false;
		}

		file = GoalDataController.FILE_UnlockedSpiders.Replace(".xml", "_" + indexData.GetValidatedIndex(GoalDataController.FILE_UnlockedSpiders) + ".xml");
		checksum = indexData.GetChecksum(file);
		payload = RSPLoadFile<SpiderInfoDatabase.SpiderUnlockData[]>(file, checksum, out status);
		if (payload != null &&
		    status == IOStatusCode.Succeeded)
		{
			loadedData.spiders = new List<SpiderInfoDatabase.SpiderUnlockData>((SpiderInfoDatabase.SpiderUnlockData[])payload);
		}
		
		//If failed, clear all data
		if (loadedData.spiders == null)
		{
			DebugLog("Spider data failed to load.");
			succeeded = false;
		}

		// One failed part discards the whole set, so callers get either every part or null.
		if (!succeeded)
		{
			loadedData = null;
		}
		
		DebugLogWarning("Load success? " + (loadedData != null));
		
		if (loadedData != null)
		{
			// Loaded data is stamped with the stored local save time so it can be compared with
			// the cloud copy.
			loadedData.timestamp = GetLocalTimeStamp();
			gameData = loadedData;
		}

		return loadedData;
	}


	/// <summary>
	/// Loads the goal data.
	/// </summary>
	public static void LoadGoalData()
	{
		//Make sure the index data is loaded
		if (indexData == null)
		{
			LoadIndexData();
		}

		object loadedData = null;
		//XOR the goal system, in a way... place it inside a player pref for convenience.
		if (!string.IsNullOrEmpty(User.Instance.GetString(USER_GoalData)))
		{
			//Get the goal data
			loadedData = XmlStorage.LoadFromString(User.Instance.GetString(USER_GoalData), typeof(GoalSystem.GoalDataPack));
		}

		if (loadedData != null)
		{
			m_GoalData = (GoalSystem.GoalDataPack)loadedData;
		}
			
		//Otherwise, or if the data pack fails:
		if (loadedData == null)
		{
			//New Player setup
			m_GoalData = GoalSystem.GenerateNewData();
		}
	}

	#region CoolData
	public static DateTime GetLocalTimeStamp()
	{
		string localStamp = PlayerPrefs.GetString(GoalDataController.LOCAL_TIME_STAMP, string.Empty);
		if (string.IsNullOrEmpty(localStamp))
		{
			// With no stored stamp the local time is the earliest DateTime, so any parsed cloud
			// stamp is later.
			return new DateTime(0);
		}
		// Parsing uses the invariant culture and the fixed format, so the stamp reads the same on
		// any device locale.
		return DateTime.ParseExact(localStamp, TIME_FORMAT, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Loads all of our data
	/// </summary>
	public static void LoadCloudData(Action<GameData> lCallback)
	{
		DebugLog("Processing cloud data.");

		GoogleSaveGames.LoadGame((byte[] lData, string lError) =>
		{
			string dataAsString = string.Empty;
			if (lData != null)
			{
				dataAsString = Encoding.UTF8.GetString(lData);
			}

			//Let's decode the data now...
			if (!string.IsNullOrEmpty(dataAsString))
			{
				DebugLogWarning("Retrieved encoded cloud data, decoding now...");

				// The cloud record holds six comma-separated fields: time stamp, four Base64
				// parts, and the key they were XORed with; any other count is rejected.
				string[] dataArray = dataAsString.Split(',');

				if (dataArray.Length == 6)
				{
					try
					{
						cloudData = new GameData();

						DateTime timeStamp = DateTime.ParseExact(dataArray[0], TIME_FORMAT, CultureInfo.InvariantCulture);
						
						DebugLogWarning(string.Format("Parsed time stamp from cloud as: {0} \nDay: {1}\nMonth:{2}\nYear:{3}", 
						                                    timeStamp.ToString(TIME_FORMAT),
						                                    timeStamp.Day,
						                                    timeStamp.Month,
						                                    timeStamp.Year));
						
						byte[] goalDataBytes = Convert.FromBase64String(dataArray[1]);
						
						byte[] playerStatsBytes = Convert.FromBase64String(dataArray[2]);
						
						byte[] playerInfoBytes = Convert.FromBase64String(dataArray[3]);
						
						byte[] spiderDataBytes = Convert.FromBase64String(dataArray[4]);

						Type[] emptyExtraTypes = new Type[0];

						//the cloud data is using the most recent key to save so grab that
						int xorKey = int.Parse(dataArray[5]);

						// Kept so the local key can be switched to the cloud key if the player
						// chooses the cloud data.
						TempXorKey = int.Parse(dataArray[5]); 

						cloudData.goalData = (GoalSystem.GoalDataPack)XmlStorage.Load(Util.XORBytes(goalDataBytes, xorKey), typeof(GoalSystem.GoalDataPack), emptyExtraTypes);
						cloudData.playerStats = (Player.PlayerStats)XmlStorage.Load(Util.XORBytes(playerStatsBytes, xorKey), typeof(Player.PlayerStats), emptyExtraTypes);
						cloudData.playerInfo = (PlayerInformationData)XmlStorage.Load(Util.XORBytes(playerInfoBytes, xorKey), typeof(PlayerInformationData), emptyExtraTypes);
						object spiderObj = XmlStorage.Load(Util.XORBytes(spiderDataBytes, xorKey), typeof(SpiderInfoDatabase.SpiderUnlockData[]), emptyExtraTypes);
						cloudData.spiders = new List<SpiderInfoDatabase.SpiderUnlockData>((SpiderInfoDatabase.SpiderUnlockData[])spiderObj);
						cloudData.timestamp = timeStamp;
						
						// Success returns early; every failure path falls through to a null
						// callback.
						lCallback(cloudData);
						return;
					}
					catch (Exception ex)
					{
						DebugLogWarning("Error decoding cloud data: " + ex.Message);
					}
				}
				else
				{
					DebugLogWarning("Invalid cloud data, could not split ito expected number of components.");
				}
			}
			else
			{
				DebugLogWarning("No data to retrieve");
			}

			lCallback(null);
		});
	}


	#endregion


	/// <summary>
    /// File name the game progress save system should use next for saving.
    /// </summary>
	public static string NextSaveGoalsFile
	{
		get
		{
			// Target name for the next save, e.g. a validated index of 1 gives GoalData_0.xml
			// because the series wraps.
			return (GoalDataController.FILE_GoalRewards.Replace(".xml", string.Empty)) + "_" + indexData.GetSaveTargetIndex(GoalDataController.FILE_GoalRewards) + ".xml";
		}
	}
	
	/// <summary>
	/// The last saved file name for the game progress save system.
	/// </summary>
	public static string LastSavedGoalsFile
	{
		get
		{
			return (GoalDataController.FILE_GoalRewards.Replace(".xml", string.Empty)) + "_" + indexData.GetValidatedIndex(GoalDataController.FILE_GoalRewards) + ".xml";
		}
	}
	
	/// <summary>
	/// Saves the goal data to its appropriate location and runs checksum validation.
	/// </summary>
	public static void SaveGoalData()
	{
		//don't save null goal data
		if (m_GoalData == null)
		{
			return;
		}
		
		//Save with user as well
		User.Instance.SetSettingCloud(USER_GoalData, XmlStorage.GetXmlString(m_GoalData));
	}

	/// <summary>
	/// The Flash scenes' shared stores (User, SpiderDataController) take the Flash player, the data the Flash save
	/// points write (GameDataController.SaveAllUserData), through the mapping from the Flash save
	/// (VersionUpdater.UpdateToPlayerPrefsSystem), or through its spider part alone; the spider data controller
	/// then shows the movie's spider again. The loaded data is kept as it was.
	/// </summary>
	public static void UpdateFromFlashPlayer(bool lSpidersOnly = false)
	{
		GameData lKept = gameData;
		if (SpiderInfoDatabase.unlockedSpiders.Count == 0)
		{
			SpiderInfoDatabase.LoadAllSpiderFiles();
		}
		gameData = new GameData { playerInfo = Player.instance.data, playerStats = Player.Stats,
			spiders = SpiderInfoDatabase.unlockedSpiders, goalData = GoalSystem.instance.GetGoalDataPack() };
		if (lSpidersOnly)
		{
			SingletonMonoBehaviour<SpiderDataController>.Instance.PopulateFromOld();
		}
		else
		{
			VersionUpdater.UpdateToPlayerPrefsSystem();
		}
		SingletonMonoBehaviour<SpiderDataController>.Instance.ShowFlashSpider();
		gameData = lKept;
	}

	/// <summary>
	/// Saves the index data to the player prefs and stores the json string in there. 
	/// All saving and loading operations should now reference this class, so keep an
	/// eye out for edge cases, for the loads especially.
	/// </summary>
	private static void _SaveIndexData()
	{
		int newTargetIndex = indexData.GetSaveTargetIndex(GoalDataController.FILE_GoalRewards);
		// The save target index is recorded as validated, then the index file is written.
		indexData.SetValidatedVersion(GoalDataController.FILE_GoalRewards, newTargetIndex);

		indexData.Save();
	}
	#endregion

		
	public static void OfferCloudVersusLocal(Action lCallback = null)
	{
		// Guards against opening a second conflict dialog while one is already showing.
		if (m_DialogActive)
		{
			return;
		}
		
		m_DialogActive = true;

		UI.Instance.OldCloudConflictpopup.StartPopup(gameData, cloudData, (string button) =>
		{
			if (button.Equals("Use local data"))
			{
			}
			else if (button.Equals("Use cloud data"))
			{
				gameData = cloudData;

				//reload the goal system this is a special case
				if (GoalSystem.instance != null)
				{
					GoalSystem.instance.ReloadData();
				}

				//Only keep the same key once we get the cloud data, we're switching perspectives 
				//on how we handle XORing the data in this instance.
				PlayerPrefs.SetInt("Guard", TempXorKey);
				PlayerPrefs.Save();
			}
			
			//Always apply the temporary solution to PlayerPrefs instead of User
			VersionUpdater.UpdateToPlayerPrefsSystem();

			//Save the fact that we attempted to load already
			if (!User.Instance.IsKeyInCloudDocument(ATTEMPT_CLOUD_LOAD))
			{
				User.Instance.AddCloudKeyValidation(new SyteNix.CloudPref
				                                    {
					m_Key = ATTEMPT_CLOUD_LOAD,
					m_DataType = typeof(string)
				});
				User.Instance.SetSettingCloud(ATTEMPT_CLOUD_LOAD, true);
			}

			// Cleared only after the choice is handled, so a new dialog can open after this one
			// closes.
			m_DialogActive = false;

			if (lCallback != null)
			{
				lCallback();
			}
		});
	}
	
	/// <summary>
	/// Quits the application and forces a crash.
	/// </summary>
	private static void CrashOut()
	{
		Application.Quit();
		GameObject crasher = null;
		crasher.name = "crasher";
	}

	#region File Functions (RSP Communication Methods)
	/// <summary>
	/// Genericly load an RSP file from the user data and return it
	/// </summary>
	/// <param name="filename">The filename to read from</param>
	/// <param name="expectedChecksum">The checksum we expect this file to have, files that exist with a bad checksum are 
	/// erroneous and we need to know if they exist</param>
	/// <param name="status">The status of the load by the end of the method</param>
	public static object RSPLoadFile<T>(string filename, string expectedChecksum, out IOStatusCode status, Type[] extraTypes = null)
	{
		status = IOStatusCode.Unknown;
		string path = Application.persistentDataPath + "/" + OLD_SAVE_LOCATION + "/" + filename;
		object loadedData = null;

		if (extraTypes == null)
		{
			extraTypes = new Type[] { };
		}

		if (File.Exists(path))
		{
			string checksum = Util.GenerateChecksum(path);
			// An empty expected checksum means no save was recorded, and it is treated as a
			// mismatch.
			if (expectedChecksum.Length > 0 && expectedChecksum.Equals(checksum))
			{
				//We know the file is where we expect it, now lets check that its XOR'd by grabbing the first 5 letters
				//and seeing if its ASCII reads as "<?xml" The grabbing and reading is enclosed in IsXmlFileXORed()
				if (IsXmlFileXORed(path))
				{
					//Read the file in as bytes
					byte[] fileAsBytes = File.ReadAllBytes(path);
					loadedData = XmlStorage.Load(Util.XORBytes(fileAsBytes, XorKey), typeof(T), extraTypes);
					
					if (loadedData == null)
					{
						status = IOStatusCode.FailedXml;
					}
					else
					{
						status = IOStatusCode.Succeeded;
					}
				}
				else
				{
					status = IOStatusCode.FailedXOR;
				}
			}
			else
			{
				DebugLogError("Checksum Error: Failed to match checksum to the file: " + path + "\n" + filename + ": " + expectedChecksum + "\nChecksum calculated: " + checksum);
				status = IOStatusCode.FailedChecksum;
			}
		}
		else
		{
			status = IOStatusCode.FileNotFound;
		}

		// Anything but a successful load returns null, with the reason in status.
		return (status == IOStatusCode.Succeeded) ? loadedData : null;
	}

	/// <summary>
	/// Genericly saves a file to the user's data folder in AppData
	/// </summary>
	/// <param name="file">The file to be saved too</param>
	/// <param name="saveObject">The object to save (must be [Serializable])</param>
	public static IOStatusCode RSPSaveFile(string file, object saveObject, Type[] extraTypes = null)
	{
		string folderLocation = Application.persistentDataPath + "/" + OLD_SAVE_LOCATION;
		
		//Make sure we have a folder to save too
		if (!Directory.Exists(folderLocation))
		{
			Directory.CreateDirectory(folderLocation);
		}
		
		string folder = folderLocation + "/";
		string serializeTarget = folder + file;

		if (extraTypes == null)
		{
			extraTypes = new Type[] { };
		}

		if (XmlStorage.Save(serializeTarget, saveObject, extraTypes))
		{
			DebugLog("Saved data to file: " + serializeTarget);
			
			//XOR the file, then store the checksum of the XOR'd file
			Util.XORFile(serializeTarget, XorKey);
			indexData.SetChecksum(file, Util.GenerateChecksum(serializeTarget));

			return IOStatusCode.Succeeded;
		}

		return IOStatusCode.FailedXml;
	}

	/// <summary>
	/// Replaces the file with temporary file if it exists (gracefully failes if it does not, assumes close of save sequence).
	/// </summary>
	/// <param name="tempFilename">Temp filename.</param>
	/// <param name="filename">Filename.</param>
	[Obsolete("ReplaceFileWithTemp is deprecated. Files should no longer write to temporary files during saves.")]
	public static void ReplaceFileWithTemp(string tempFilename, string filename, string suffixKey, int maxSeriesCount)
	{
		int currentSaveSuffix = PlayerPrefs.GetInt(suffixKey, 0);
		currentSaveSuffix += 1;
		// The suffix wraps to 0 after maxSeriesCount, so only a small rotating set of files is
		// written.
		if(currentSaveSuffix > maxSeriesCount) 
		{
			//Reset, we want a series of just two saves to reduce risk of errors
			currentSaveSuffix = 0; 
		}
		
		PlayerPrefs.SetInt(suffixKey, currentSaveSuffix);
		
		string resultingFilename = string.Empty;
		
		if (currentSaveSuffix == -1)
		{
			//We're doing the first one, no suffix
			resultingFilename = filename;
		}
		else
		{
			resultingFilename = filename.Replace(".xml", string.Empty) + "_" + currentSaveSuffix + ".xml";
		}

		string appendedFile = Application.persistentDataPath + "/" + OLD_SAVE_LOCATION + "/" + resultingFilename;
		//Copy the file from the temp location to the actual save
		File.Copy(Application.persistentDataPath + "/" + OLD_SAVE_LOCATION + "/" + tempFilename, appendedFile, true);
		//Ensure the checksum synchroni-nightmares
		PlayerPrefs.SetString("CS_" + resultingFilename, Util.GenerateChecksum(appendedFile));
	}
	
	/// <summary>
	/// Determines whether this file is XORed, given the filename.
	/// </summary>
	/// <returns><c>true</c> if this instance is XORed the specified filename; otherwise, <c>false</c>.</returns>
	/// <param name="filename">Filename.</param>
	public static bool IsXmlFileXORed(string filename)
	{
		string xmlDiscriminator = "<?xml";
        using (FileStream fs = File.OpenRead(filename))
        {
            byte[] discriminator = new byte[5];
            for (int i = 0; i < discriminator.Length; i++)
                discriminator[i] = (byte)fs.ReadByte();
            // A file shorter than five bytes reads as 0xFF padding and is reported as XORed.
            return !(Encoding.UTF8.GetString(discriminator).Equals(xmlDiscriminator));
        }
    }
	#endregion

	#region Members Variables

	#region Constants
    public const string FILE_GoalRewards = "GoalData.xml";
    public const string FILE_PlayerStats = "RSPStats.xml";
    public const string FILE_PlayerInfo = "TW-Info.xml";
    public const string FILE_UnlockedSpiders = "unlockedData.xml";
	
	//List of user keys in forever cloud docs.
	public const string ATTEMPT_CLOUD_LOAD = "AttemptedGoogleLoad";
	public const string USER_GoalData = "GoalDataXML";
	#endregion

	/// <summary>
	/// Data packet for the main game data
	/// </summary>
	public class GameData
	{
		public GameData()
		{
			timestamp = new DateTime(0);
		}
		
		public DateTime timestamp;
		public GoalSystem.GoalDataPack goalData;
		public Player.PlayerStats playerStats;
		public PlayerInformationData playerInfo;
		public List<SpiderInfoDatabase.SpiderUnlockData> spiders;
	}


	/// <summary>
	/// Data structure for allowing a simple persistent data tie-in for managing the data persistence system.
	/// </summary>
	[System.Serializable]
	public class IndexData
	{
		public IndexData()
		{
			validatedIndicies = new SerializableDictionary<string, int>();
			checksumTable = new SerializableDictionary<string, string>();

		}

		public SerializableDictionary<string, int> validatedIndicies;
		public SerializableDictionary<string, string> checksumTable;

		/// <summary>
		/// The filename of the INDEX file. Will be placed inside the index folder chosen.
		/// </summary>
		public const string FILENAME = "IndexData";

		/// <summary>
        /// Gets the last validated series index for a given file name, returns -1 if not found.
        /// </summary>
        /// <returns>The last validated index.</returns>
        /// <param name="key">File name to retrieve.</param>
		public int GetValidatedIndex(string key)
		{
			if (validatedIndicies.ContainsKey(key))
			{
				return validatedIndicies[key];
			}
			else
			{
				// -1 means no save yet; the next save target for it is slot 0.
				return -1;
			}
		}

		/// <summary>
        /// Gets the checksum value for a given file name, returns string.Empty if not found
        /// </summary>
        /// <returns>The checksum.</returns>
        /// <param name="key">File Name to Retrieve</param>
		public string GetChecksum(string key)
		{
			if (checksumTable.ContainsKey(key))
			{
				return checksumTable[key];
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
        /// Sets the last validated index for a given file, if it does not exist it adds it to the table.
        /// </summary>
        /// <param name="key">File Name to retrieve.</param>
        /// <param name="value">Integer Value to write into the key file.</param>
		public void SetValidatedVersion(string key, int value)
		{
			if (validatedIndicies.ContainsKey(key))
			{
				validatedIndicies[key] = value;
			}
			else
			{
				validatedIndicies.Add(key, value);
			}
		}

		public void SetChecksum(string key, string value)
		{
			if (checksumTable.ContainsKey(key))
			{
				checksumTable[key] = value;
			}
			else
			{
				checksumTable.Add(key, value);
			}
		}

		/// <summary>
		/// Generates the save target index based on the previous validate index.
		/// </summary>
		/// <returns>The save target index.</returns>
		/// <param name="key">File name to generate</param>
		public int GetSaveTargetIndex(string key)
		{
			int lastValidatedIndex = GetValidatedIndex(key); 
			int newTargetIndex = lastValidatedIndex + 1;
			// Indices alternate between 0 and 1, so a failed write leaves the other slot intact.
			if(newTargetIndex == 2) 
			{
				newTargetIndex = 0;
			}
			return newTargetIndex;
		}

		/// <summary>
		/// Saves this index data object so that we can load index data in the future.
		/// </summary>
		public bool Save()
		{
			//Save the object to the file...
			return XmlStorage.Save(Application.persistentDataPath + "/" + OLD_SAVE_LOCATION + "/" + FILENAME, this);
		}

		/// <summary>
		/// Loads the index data for (potential) future data retrieval, used on game start-up mostly.
		/// </summary>
		/// <returns>The load.</returns>
		public static IndexData Load()
		{
			IndexData lReturn = XmlStorage.Load(Application.persistentDataPath + "/" + OLD_SAVE_LOCATION + "/" + FILENAME, typeof(IndexData)) as IndexData;
			
			if (lReturn == null)
			{
				// A missing or unreadable index file gives an empty index, so every file then
				// fails to load as if new.
				return new IndexData();
			}
			
			return lReturn;
		}
	}

	/// <summary>
	/// Type for the IO Operations Status Codes
	/// </summary>
	public enum IOStatusCode
	{
		Unknown,
		FailedChecksum,
		FailedXOR,
		FailedXml,
		FailedIntegrity,
		FileNotFound,
		Succeeded
	}

	#endregion

	#region Debug Methods
	public static void DebugLog(string lMessage)
	{
		//Purely for debug purposes
		Debug.Log(string.Format("[GameData]{0}", lMessage));
	}
	
	public static void DebugLogWarning(string lMessage)
	{
		//Purely for debug purposes
		Debug.LogWarning(string.Format("[GameData]{0}", lMessage));
	}
	
	/// <summary>
	/// Whenever something interesting happens.
	/// </summary>
	/// <param name="lMessage">Message.</param>
	public static void DebugLogError(string lMessage)
	{
		//Purely for debug purposes
		Debug.LogError(string.Format("[GameData]{0}", lMessage));
	}
	#endregion
}
