using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class VersionUpdater
{
	//The post update version.
	//This is stored as a static so regardless of if an older version is detected or not, post-level stuff doesn't get to run.
	public static ApplicationInfo.VersionNumber m_postUpdateVersion;

    /// <summary>
    /// Must run before anything else reads ApplicationInfo.instance.version, because the stored
    /// version is overwritten with APP_VERSION at the end.
    /// </summary>
    public static void UpdateOldLocals()
    {
		//This function must be called before ApplicationInfo.Init, or the version can be stomped before we can see if we're running a new stream
        //Immediately test available space, there's no need to update files is there isn't a chance to save any data after
		if (StorageHelper.GetAvailableSpaceInMegabytes() < 1m)
        {
			NativeDialogs.Instance.ShowMessageBox("Storage Space", "Your device seems low on storage, this may result in failure to save data, please close the application and free up some memory.", new[] {"Continue"}, false, delegate (string btn){});
        }
			
		//Shut off logging until migration is complete
		XmlStorage.logToConsole = false;

		//Ensure that ApplicationInfo exists
		if (ApplicationInfo.instance == null) {
			ApplicationInfo.Init ();
		}
			
		//Setup the public reference
		var oldVersion = new ApplicationInfo.VersionNumber (ApplicationInfo.instance.version);
		var newVersion = new ApplicationInfo.VersionNumber (RSPCore.APP_VERSION);

		//Pass in new core version, if it's loading the same file, use the newest
		if (oldVersion < newVersion) {
			DebugLog ("Old version detected, upgrading from: " + oldVersion.versionString + " to " + newVersion.versionString);
			
			//We're using a new file stream, do the migration
			UpdateVersion (oldVersion, newVersion);
			DebugLog ("Version updating complete.");
		} else {
			//Update post update version
			m_postUpdateVersion = oldVersion;
		}

		//Set the app version with the new data
		ApplicationInfo.instance.SetAppVersion (RSPCore.APP_VERSION);
    }

	/// <summary>
	/// Steps are cumulative. Each block runs only when prev is below its target and then advances
	/// prev, so a 1.0 install runs every block in order while a 1.2 install starts at 1.2.1. New
	/// steps must keep ascending order and must set prev.
	/// </summary>
	public static void UpdateVersion(ApplicationInfo.VersionNumber prev, ApplicationInfo.VersionNumber curr)
    {
		//Create version instances for the update path.
		ApplicationInfo.VersionNumber updateVersion114 = new ApplicationInfo.VersionNumber("1.1.4");
		ApplicationInfo.VersionNumber updateVersion12 = new ApplicationInfo.VersionNumber("1.2");
		ApplicationInfo.VersionNumber updateVersion121 = new ApplicationInfo.VersionNumber("1.2.1");
		ApplicationInfo.VersionNumber updateVersion140 = new ApplicationInfo.VersionNumber("1.4.0");

		//If the version is less than 1.1.4
		if (prev < updateVersion114)
        {
            //Generate update logs in console
			_LogUpdate(prev, updateVersion114);

            //Declare containers
            string CurrentFileFullPath = String.Empty;
            string NewFileFullPath = String.Empty;

            //Move old TW-Info
            CurrentFileFullPath = Application.persistentDataPath + "/" + RSP.OLD_INFO_XML_FILENAME;
            
            // If there is no legacy file, nothing is copied, but the suffix pointer below is still
            // reset to 0.
            if(File.Exists(CurrentFileFullPath))
            {
                NewFileFullPath = Application.persistentDataPath + "/" + RSP.OLD_INFO_XML_FILENAME.Replace(".xml", string.Empty) + "_0.xml";
                
                // An existing _0 file is never overwritten. It is still XORed though, so running
                // this block twice on the same _0 file toggles its encoding back.
                if (!File.Exists(NewFileFullPath))
                    File.Copy(CurrentFileFullPath, NewFileFullPath);

                // The copied file is XORed in place. The original unsuffixed file is left
                // untouched.
                Util.XORFile(NewFileFullPath, RSPCore.XorKey);
            }
            
            PlayerPrefs.SetInt("currentInfoFileSuffix", 0);

            //Move old RSPStats
            CurrentFileFullPath = Application.persistentDataPath + "/" + RSP.OLD_STATS_XML_FILENAME;
            if(File.Exists(CurrentFileFullPath))
            {
                NewFileFullPath = Application.persistentDataPath + "/" + RSP.OLD_STATS_XML_FILENAME.Replace(".xml", string.Empty)  + "_0.xml";

                if (!File.Exists(NewFileFullPath))
                    File.Copy(CurrentFileFullPath, NewFileFullPath);

                Util.XORFile(NewFileFullPath, RSPCore.XorKey);
            }

            PlayerPrefs.SetInt("currentStatsFileSuffix", 0);

            //Move old unlockedData
            CurrentFileFullPath = Application.persistentDataPath + "/" + SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME;
            if(File.Exists(CurrentFileFullPath))
            {
                NewFileFullPath = Application.persistentDataPath + "/" + SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME.Replace(".xml", string.Empty) + "_0.xml";

                if (!File.Exists(NewFileFullPath))
                    File.Copy(CurrentFileFullPath, NewFileFullPath);

                Util.XORFile(NewFileFullPath, RSPCore.XorKey);
            }

            PlayerPrefs.SetInt("currentSpidersFileSuffix", 0);

            //Move old goalData
            CurrentFileFullPath = Application.persistentDataPath + "/" + GoalSystem.OLD_GOAL_XML_FILENAME;
            if(File.Exists(CurrentFileFullPath))
            {
                NewFileFullPath = Application.persistentDataPath + "/" + GoalSystem.OLD_GOAL_XML_FILENAME.Replace(".xml", string.Empty)  + "_0.xml";

                DebugLog("Located old file: " + CurrentFileFullPath + "\nMoving to new: " + NewFileFullPath);

                if (!File.Exists(NewFileFullPath))
                    File.Copy(CurrentFileFullPath, NewFileFullPath);

                Util.XORFile(NewFileFullPath, RSPCore.XorKey);
            }

            PlayerPrefs.SetInt("currentGoalsFileSuffix", 0);

            //Update old prev variable
			prev = updateVersion114;
		}

		//If the version is now less than 1.2
		if (prev < updateVersion12)
        {
            //Generate update logs in console
			_LogUpdate(prev, updateVersion12);

            //Declare containers
            String currFullpath = String.Empty;

            //Array of files for this version
            String[] filesToCheck = new String[] {RSP.OLD_INFO_XML_FILENAME.Replace(".xml", "_0.xml"),
                                                  RSP.OLD_INFO_XML_FILENAME.Replace(".xml", "_1.xml"),
                                                  RSP.OLD_INFO_XML_FILENAME.Replace(".xml", "_2.xml"),
                                                  RSP.OLD_STATS_XML_FILENAME.Replace(".xml", "_0.xml"),
                                                  RSP.OLD_STATS_XML_FILENAME.Replace(".xml", "_1.xml"),
                                                  RSP.OLD_STATS_XML_FILENAME.Replace(".xml", "_2.xml"),
                                                  SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME.Replace(".xml", "_0.xml"),
                                                  SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME.Replace(".xml", "_1.xml"),
                                                  SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME.Replace(".xml", "_2.xml"),
                                                  GoalSystem.OLD_GOAL_XML_FILENAME.Replace(".xml", "_0.xml"),
                                                  GoalSystem.OLD_GOAL_XML_FILENAME.Replace(".xml", "_1.xml"),
                                                  GoalSystem.OLD_GOAL_XML_FILENAME.Replace(".xml", "_2.xml")
            };

            // Only files that exist get a checksum key. Missing suffixes leave no "CS_" entry for
            // the 1.2.1 validation to read.
            foreach(String fileName in filesToCheck)
            {
                currFullpath = Application.persistentDataPath + "/" + fileName;

				if (File.Exists(currFullpath))
                {
					string chksum = Util.GenerateChecksum(currFullpath);

					DebugLog("Checksum for file: " + fileName + "\n" + chksum);

					PlayerPrefs.SetString("CS_"+ fileName, chksum);
				}
            }
			
            //Update old prev variable
			prev = updateVersion12;
		}

		//If the version is now less than 1.2.1
		if (prev < updateVersion121)
        {
            //Generate update logs in console
			_LogUpdate(prev, updateVersion121);

            //Load the index data
            GoalDataController.LoadIndexData();

            //Ensure the version directory exists
            string versionDir = Application.persistentDataPath + "/" + RSPCore.APP_VERSION;
            // The folder name is the current app version, not 1.2.1, so migrated files land in the
            // directory for whatever build runs the update.
            if(!Directory.Exists(versionDir))
            {
                Directory.CreateDirectory(versionDir);
            }

            //Find most recent writes
            int goalIndex = GetMostRecentWriteIndexForFile(GoalSystem.OLD_GOAL_XML_FILENAME);
            int statsIndex = GetMostRecentWriteIndexForFile(RSP.OLD_STATS_XML_FILENAME);
            int infoIndex = GetMostRecentWriteIndexForFile(RSP.OLD_INFO_XML_FILENAME);
            int spiderIndex = GetMostRecentWriteIndexForFile(SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME);

            DebugLog("Indices report back as: \nGoal = " + goalIndex + 
                     "\nStats = " + statsIndex + 
                     "\nInfo = " + infoIndex + 
                     "\nSpiders = " + spiderIndex);
            
            // The four loads are independent. One save type can fall back to fresh data while the
            // others migrate.
            string goalFile = VersionUpdater.GetValidLoadingFile(GoalSystem.OLD_GOAL_XML_FILENAME,
                                                                 goalIndex,
                                                                 typeof(GoalSystem.GoalDataPack),
                                                                 null,
                                                                 GoalSystem.ValidateFile);
        
            string statsFile = VersionUpdater.GetValidLoadingFile(RSP.OLD_STATS_XML_FILENAME,
                                                                  statsIndex,
                                                                  typeof(Player.PlayerStats),
                                                                  null,
                                                                  Player.PlayerStats.ValidateFile);

            string infoFile = VersionUpdater.GetValidLoadingFile(RSP.OLD_INFO_XML_FILENAME,
                                                                 infoIndex,
                                                                 typeof(PlayerInformationData),
                                                                 null,
                                                                 PlayerInformationData.ValidateFile);

            // A generic List needs its element and nested types registered for XML
            // deserialization, so they are passed as extraTypes.
            string spiderFile = VersionUpdater.GetValidLoadingFile(SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME,
                                                                   spiderIndex,
                                                                   typeof(List<SpiderInfoDatabase.SpiderUnlockData>),
                                                                   new[]
                                                                   {
                typeof(SpiderInfoDatabase.SpiderUnlockData),
                typeof(SpiderInfoDatabase.SpiderLockState),
                typeof(DecayingAttribute)
            },
                                                                   SpiderInfoDatabase.ValidateFile);

            DebugLog("Files report back as: \nGoal = " + goalFile +
                     "\nStats = " + statsFile +
                     "\nInfo = " + infoFile +
                     "\nSpiders = " + spiderFile);

            //Migrate files based upon the outcome
            {
                // Every branch targets the _0 suffix in versionDir, so migration always restarts
                // the save rotation at slot 0.
                string toSaveFilename = String.Empty;

                //Goal logic
                if(!String.IsNullOrEmpty(goalFile) && File.Exists(Application.persistentDataPath + "/" + goalFile))
                {
                    //Set the save to the new file
                    toSaveFilename = GoalSystem.OLD_GOAL_XML_FILENAME.Replace(".xml", "_0.xml");

                    //Copy old goal file over and be sure it's XOR'd
                    File.Copy(Application.persistentDataPath + "/" + goalFile, versionDir + "/" + toSaveFilename, true);
                    // The source may be either raw or already XORed depending on how it got there.
                    // Blindly XORing would decode an encoded copy, so this checks first.
                    if(!GoalDataController.IsXmlFileXORed(versionDir + "/" + toSaveFilename))
                    {
                        Util.XORFile(versionDir + "/" + toSaveFilename, RSPCore.XorKey);
                    }   

                    //Set hash in index data
                    GoalDataController.indexData.SetChecksum(toSaveFilename,
                                                            Util.GenerateChecksum(versionDir + "/" + toSaveFilename));

                    //Set validation version
                    GoalDataController.indexData.SetValidatedVersion(GoalSystem.OLD_GOAL_XML_FILENAME, 0);
                }
                else
                {
                    //Set the save to the new file
                    toSaveFilename = GoalSystem.OLD_GOAL_XML_FILENAME.Replace(".xml", "_0.xml");

                    //There is no file, so generate a fresh one
                    //This should be OK at this point as this is prior to any level generation
                    if(GoalDataController.RSPSaveFile(toSaveFilename, GoalSystem.GenerateNewData(), null) != GoalDataController.IOStatusCode.Succeeded)
                    {
                        //Edge case, this shouldn't be possible
                        DebugLogError("FATAL ERROR: Complete failure on goal data migration");
                    }
                    else
                    {
                        //Set validation version
                        GoalDataController.indexData.SetValidatedVersion(GoalSystem.OLD_GOAL_XML_FILENAME, 0);
                    }
                }

                //Stats logic    
                if(!String.IsNullOrEmpty(statsFile) && File.Exists(Application.persistentDataPath + "/" + statsFile))
                {
                    //Set the save to the new file
                    toSaveFilename = RSP.OLD_STATS_XML_FILENAME.Replace(".xml", "_0.xml");

                    //Copy old stats file over and be sure it's XOR'd
                    File.Copy(Application.persistentDataPath + "/" + statsFile, versionDir + "/" + toSaveFilename, true);
                    // Same XOR check as goals, applied to the stats copy.
                    if(!GoalDataController.IsXmlFileXORed(versionDir + "/" + toSaveFilename))
                    {
                        Util.XORFile(versionDir + "/" + toSaveFilename, RSPCore.XorKey);
                    }

                    //Set hash in index data
                    GoalDataController.indexData.SetChecksum(toSaveFilename,
                                                            Util.GenerateChecksum(versionDir + "/" + toSaveFilename));

                    //Set validation version
                    GoalDataController.indexData.SetValidatedVersion(RSP.OLD_STATS_XML_FILENAME, 0);
                }
                else
                {
                    //Set the save to the new file
                    toSaveFilename = RSP.OLD_STATS_XML_FILENAME.Replace(".xml", "_0.xml");

                    //There is no file, so generate a fresh one
                    //This should be OK at this point as this is prior to any level generation
                    if(GoalDataController.RSPSaveFile(toSaveFilename, new Player.PlayerStats(), null) != GoalDataController.IOStatusCode.Succeeded)
                    {
                        //Edge case, this shouldn't be possible
                        DebugLogError("FATAL ERROR: Complete failure on stats data migration");
                    }
                    else
                    {
                        //Set validation version
                        GoalDataController.indexData.SetValidatedVersion(RSP.OLD_STATS_XML_FILENAME, 0);
                    }
                }

                //Info logic  
                if(!String.IsNullOrEmpty(infoFile) && File.Exists(Application.persistentDataPath + "/" + infoFile))
                {
                    //Set the save to the new file
                    toSaveFilename = RSP.OLD_INFO_XML_FILENAME.Replace(".xml", "_0.xml");

                    //Copy old info file over and be sure it's XOR'd
                    File.Copy(Application.persistentDataPath + "/" + infoFile, versionDir + "/" + toSaveFilename, true);
                    // Same XOR check as goals, applied to the info copy.
                    if(!GoalDataController.IsXmlFileXORed(versionDir + "/" + toSaveFilename))
                    {
                        Util.XORFile(versionDir + "/" + toSaveFilename, RSPCore.XorKey);
                    }   

                    //Set hash in index data
                    GoalDataController.indexData.SetChecksum(toSaveFilename,
                                                            Util.GenerateChecksum(versionDir + "/" + toSaveFilename));

                    //Set validation version
                    GoalDataController.indexData.SetValidatedVersion(RSP.OLD_INFO_XML_FILENAME, 0);
                }
                else
                {
                    //Set the save to the new file
                    toSaveFilename = RSP.OLD_INFO_XML_FILENAME.Replace(".xml", "_0.xml");

                    //There is no file, so generate a fresh one
                    //This should be OK at this point as this is prior to any level generation
                    if(GoalDataController.RSPSaveFile(toSaveFilename, new PlayerInformationData(), null) != GoalDataController.IOStatusCode.Succeeded)
                    {
                        //Edge case, this shouldn't be possible
                        DebugLogError("FATAL ERROR: Complete failure on info data migration");
                    }
                    else
                    {
                        //Set validation version
                        GoalDataController.indexData.SetValidatedVersion(RSP.OLD_INFO_XML_FILENAME, 0);
                    }
                }

                //Spider data logic
                if(!String.IsNullOrEmpty(spiderFile) && File.Exists(Application.persistentDataPath + "/" + spiderFile))
                {
                    //Set the save to the new file
                    toSaveFilename = SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME.Replace(".xml", "_0.xml");

                    //Copy old spider file over and be sure it's XOR'd
                    File.Copy(Application.persistentDataPath + "/" + spiderFile, versionDir + "/" + toSaveFilename, true);
                    // Same XOR check as goals, applied to the spider copy.
                    if(!GoalDataController.IsXmlFileXORed(versionDir + "/" + toSaveFilename))
                    {
                        Util.XORFile(versionDir + "/" + toSaveFilename, RSPCore.XorKey);
                    }   

                    //Set hash in index data
                    GoalDataController.indexData.SetChecksum(toSaveFilename,
                                                            Util.GenerateChecksum(versionDir + "/" + toSaveFilename));

                    //Set validation version
                    GoalDataController.indexData.SetValidatedVersion(SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME, 0);
                }
                else
                {
                    //Set the save to the new file
                    toSaveFilename = SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME.Replace(".xml", "_0.xml");

                    //This doesn't need to be here, since new files don't overwrite old spider data, but for completeness
                    //Create a blank data file
                    List<SpiderInfoDatabase.SpiderUnlockData> unlockData = new List<SpiderInfoDatabase.SpiderUnlockData>();

                    // Writes an empty list so the _0 slot and its validated version exist even
                    // with no unlock history.
                    if(GoalDataController.RSPSaveFile(toSaveFilename, unlockData, null) != GoalDataController.IOStatusCode.Succeeded)
                    {
                        //Edge case, this shouldn't be possible
                        DebugLogError("FATAL ERROR: Complete failure on spider data migration");
                    }
                    else
                    {
                        //Set validation version
                        GoalDataController.indexData.SetValidatedVersion(SpiderInfoDatabase.OLD_UNLOCK_XML_FILENAME, 0);
                    }
                }

                //Save the index file
                GoalDataController.indexData.Save();
            }

            //Update old prev variable
			prev = updateVersion121;
		}

		//If the version is now less than 1.4.0
		if (prev < updateVersion140)
        {
            //Generate update logs in console
			_LogUpdate(prev, updateVersion140);
            
            // Records the version the player came from before jumping straight to curr. Later code
            // can compare against m_postUpdateVersion to run one-off upgrade steps.
            m_postUpdateVersion = prev;

            //Update old prev variable
			prev = curr;
		}
		else
		{
			//Always check the up to date version
			//This plays off the assumption that if it needed an earlier version update, we'd be returned back to this function with the current version at that time
			//This wouldn't apply if it needed a later version update, hence the redundancy
			prev = curr;
			// Already at 1.4.0 or later, so there is no older data to report. The post-update
			// version equals the current one.
			m_postUpdateVersion = curr;
		}

		// Defensive re-entry for versions past the last known step. Since prev was just set to
		// curr, this never recurses as written.
		if (prev < curr) {
			UpdateVersion (prev, curr);
		}
	}

    /// <summary>
    /// Updates old locals to cloud, does not wipe files
    /// </summary>
    public static void UpdateToPlayerPrefsSystem()
    {
        //Prior to the call, the game will load the imported user data
        //This is considered the last valid and uncorrupted content at this point

        if(GoalDataController.gameData == null)
            return;

        // Tutorials
        User.Instance.SetSettingCloud("TutorialComplete", GoalDataController.gameData.playerInfo.GetBool("TutorialComplete"));
        User.Instance.SetSettingCloud("ARTutorialComplete", GoalDataController.gameData.playerInfo.GetBool("HasPlayedAR"));
        User.Instance.SetSettingCloud("ConditionTutorialComplete", GoalDataController.gameData.playerInfo.GetBool("TempHumidIntroduction"));
        // Inverted on purpose: FirstARVisit is true when the video has not been watched.
        User.Instance.SetSettingCloud("FirstARVisit", !GoalDataController.gameData.playerInfo.GetBool("HasWatchedARVideo"));

        // Settings
        User.Instance.SetSettingCloud("ChildLockActive", GoalDataController.gameData.playerInfo.GetBool("ChildMode"));
        // Inverted on purpose: MusicActive is the opposite of the old mute flag.
        User.Instance.SetSettingCloud("MusicActive", !GoalDataController.gameData.playerInfo.GetBool("MuteAudio"));
        User.Instance.SetSettingCloud("GraphicsHigh", GoalDataController.gameData.playerInfo.GetBool("QualityOverride"));
        User.Instance.SetSettingCloud("SpiderWrangler", GoalDataController.gameData.playerInfo.GetBool("AutomaticSpiderUnlock"));
        User.Instance.SetSettingCloud("HasToySpider", GoalDataController.gameData.playerInfo.GetBool("TruSpiderUnlocked"));
        User.Instance.SetSettingCloud("CoinDoubler", GoalDataController.gameData.playerInfo.GetBool("PurchasedGoldDoubler"));
        User.Instance.SetSettingCloud("HasRatedApp", GoalDataController.gameData.playerInfo.GetBool("HasRated"));
        User.Instance.SetSettingCloud("HasLoggedFb", GoalDataController.gameData.playerInfo.GetBool("Has_Logged_Facebook"));
        User.Instance.SetSettingCloud("PostedInstallToFb", GoalDataController.gameData.playerInfo.GetBool("HasPostedInstallToFacebook"));
        User.Instance.SetSettingCloud("PostedImageToFb", GoalDataController.gameData.playerInfo.GetBool("HasPostedImageToFacebook"));

        // Current Stats
        User.Instance.SetSettingCloud("RewardMultiplier", GoalDataController.gameData.playerInfo.GetInt("successive_days"));
        User.Instance.SetSettingCloud("Coins", GoalDataController.gameData.playerInfo.GetInt("UserCurrencyPoints"));
        User.Instance.SetSettingCloud("Gems", GoalDataController.gameData.playerInfo.GetInt("UserHardCurrency"));
        User.Instance.SetSettingCloud("Level", GoalDataController.gameData.playerStats.level);
        User.Instance.SetSettingCloud("Exp", GoalDataController.gameData.playerInfo.GetInt("total_xp"));
        User.Instance.SetSettingCloud("GoalsCompleted", GoalDataController.gameData.playerStats.goalsComplete);
        User.Instance.SetSettingCloud("SpidersCollected", GoalDataController.gameData.playerStats.spidersOwned);

        // Totals Stats
        User.Instance.SetSettingCloud("TotalCoins", GoalDataController.gameData.playerStats.totalGold);
        User.Instance.SetSettingCloud("TotalGems", GoalDataController.gameData.playerStats.totalGems);
        User.Instance.SetSettingCloud("LastLevelBrag", GoalDataController.gameData.playerInfo.GetInt("LastLevelBrag"));
        User.Instance.SetSettingCloud("Backflips", GoalDataController.gameData.playerInfo.GetInt("BackflipTotal"));
        User.Instance.SetSettingCloud("ForwardRolls", GoalDataController.gameData.playerInfo.GetInt("FrontRollTotal"));
        User.Instance.SetSettingCloud("InfoPagesBought", GoalDataController.gameData.playerInfo.GetInt("TotalInfoPurchased"));

        // Reward Tracking
        User.Instance.SetSettingCloud("DaysStreak", GoalDataController.gameData.playerInfo.GetInt("successive_days"));
        // Stamped as yesterday, so a daily reward or AR check compares as already eligible today.
        User.Instance.SetSettingCloud("LastRewardString", DateTime.Today.AddDays(-1).ToString());
        User.Instance.SetSettingCloud("LastARString", DateTime.Today.AddDays(-1).ToString());
        // Written with the default ToString format for the device culture. SetDateFromString below
        // must parse that same culture's format.
        User.Instance.SetSettingCloud("LastOnTimeString", DateTime.Now.ToString());

        // Misc
        User.Instance.SetSettingCloud("FbBragIdList", GoalDataController.gameData.playerInfo.GetString("FacebookBragIdList"));
        User.Instance.SetSettingCloud("FBInviteIDs", GoalDataController.gameData.playerInfo.GetString("FBInviteIDs"));
        User.Instance.SetSettingCloud("GoalDataXML", XmlStorage.GetXmlString(GoalDataController.gameData.goalData));

        // Calculated Values
        float ttp = GoalDataController.gameData.playerStats.timePlayedMins * 60; // Get total seconds played
        User.Instance.SetSettingCloud("TotalTimePlayed", ttp);

        // Uses SetSetting rather than SetSettingCloud, so this opt-in is stored on the device
        // only.
        User.Instance.SetSetting("WantsNotifications", true); // opt's in notifications using user settings

        // Pull date strings from human readable format and update the user vars;
        if (!User.Instance.SetDateFromString("LastRewardString", ref User.Instance.m_LastReward))
        {
            User.Instance.SetDate(DateTime.Today, ref User.Instance.m_LastReward, "LastRewardString");
        }

        if (!User.Instance.SetDateFromString("LastOnTimeString", ref User.Instance.m_LastOnTime))
        {
            User.Instance.SetDate(DateTime.Now, ref User.Instance.m_LastOnTime, "LastOnTimeString");
        }

        if (!User.Instance.SetDateFromString("LastARString", ref User.Instance.m_LastAR))
        {
            User.Instance.SetDate(DateTime.Today, ref User.Instance.m_LastAR, "LastARString");
        }
        
        // Populate Species attributes from key value store
        SpiderDataController.Instance.PopulateFromOld();
    }

    /// <summary>
    /// Validators return Succeeded only for a usable file. Any other status makes
    /// GetValidLoadingFile try an older suffix.
    /// </summary>
    public delegate GoalDataController.IOStatusCode ValidationDelegate(string file, string expectedChecksum);

    /// <summary>
    /// Walks backward from the most recently written suffix to find a save that passes
    /// validationMethod. Returns the suffixed file name, not a full path.
    /// </summary>
    public static string GetValidLoadingFile(string file, int index, Type objectType, Type[] extraTypes, ValidationDelegate validationMethod)
    {
        int filesChecked = 0;

        string validFile = String.Empty;

        if(extraTypes == null)
            extraTypes = new Type[0];

        // Tries at most four candidates (filesChecked 0 through 3). With only three suffixes, the
        // first index can be tried a second time before giving up, for example start 1, then 1, 0,
        // 2, 1.
        while(filesChecked <= 3)
        {
            string filename = file.Replace(".xml", "_" + index + ".xml");
			// Reads the checksum stored by the 1.2 step under "CS_" plus the suffixed name. A file
			// that never got a checksum gives PlayerPrefs' default value, and the validator
			// decides what that means.
			string checksum = PlayerPrefs.GetString("CS_"+ filename);

            DebugLog("1.1.4 > 1.2.1 update. Attempting file validation for: " + filename);

            // The "../" prefix is passed straight to the validator. The names are relative to
            // wherever validationMethod resolves paths, not to persistentDataPath itself.
            GoalDataController.IOStatusCode status = validationMethod("../" + filename, checksum);

            if(status == GoalDataController.IOStatusCode.Succeeded)
            {
                //File validated, save the file and stop cycling
                validFile = filename;
                break;
            }
            else
            {
                DebugLog("Validation failed: " + status);

                //File invalid, attempt to validate the next available file
                filesChecked++;
                index--;

                // Indices wrap downward through 2, 1, 0, then back to 2. A starting index of -1,
                // which GetMostRecentWriteIndexForFile returns when no file exists, becomes 2
                // after the first failure, so a fresh install still walks every suffix.
                if(index == -1)
                    index = 2;//OLD_FILE_SAVE_INTERVAL
            }
        }

        // Empty when no candidate validated. Callers treat an empty result as "generate fresh
        // data" instead of copying.
        return validFile;
    }

    /// <summary>
    /// Returns the suffix 0 to 2 whose file has the latest write time, or -1 if none of the three
    /// exist. On equal times the lower suffix wins, because only a strictly newer time replaces it.
    /// </summary>
    private static int GetMostRecentWriteIndexForFile(string filename)
    {
        int index = -1;
        // Tick zero is earlier than any real file time, so the first existing file always sets the
        // index.
        DateTime recentTime = new DateTime(0);

        // Three slots are the rotating save suffixes _0, _1 and _2 that the 1.2 step checksums.
        for(int a = 0; a < 3; a++)//OLD_FILE_SAVE_INTERVAL
        {
            string filenameAtIndex = filename.Replace(".xml", "_" + a + ".xml");
            
            if(File.Exists(Application.persistentDataPath + "/" + filenameAtIndex))
            {
                DateTime fileTime = File.GetLastWriteTime(Application.persistentDataPath + "/" + filenameAtIndex);

                if(fileTime > recentTime)
                {
                    index = a;
                    recentTime = fileTime;
                }
            }
        }

        return index;
    }
    
	//Min argument to improve legibility
	private static void _LogUpdate(ApplicationInfo.VersionNumber prev,  ApplicationInfo.VersionNumber curr)
    {
		DebugLog("Version prev(" + prev.versionString + ") less than version(" + curr.versionString + "), updating.");
	}

    /// <summary>
    /// Left empty, so every DebugLog, DebugLogWarning and DebugLogError call here produces no
    /// output, including the fatal migration messages.
    /// </summary>
    public static void DebugLog(string lMessage)
    {
    }

    public static void DebugLogWarning(string lMessage)
    {
    }

    public static void DebugLogError(string lMessage)
    {
    }
}
