/*
 * Stores and syncs the player's save data through the UserBase store. String constants name the
 * fixed keys, typed getters wrap GetSetting, and most values are written with SetSettingCloud.
 * Spider records are kept as JSON strings under each species name; GetAllSpiderData seeds them
 * from a generic template, and the save methods write them back from SpiderDataController. Dates
 * live both in DateTime fields and as invariant-culture strings. The Cloud_ overrides react to
 * downloads, conflicts and upgrade requirements, and HandleCloudAction later turns the pending
 * CloudActionRequired state into the matching popup.
 */
using UnityEngine;
using System.Collections.Generic;
using EvneDor.CloudDocument.Core;
using EvneDor.CloudDocument.CloudDocumentManager;
using SyteNix;
using System;
using System.Globalization;

public class User : UserBase<User>
{
    public const int m_LevelCap = 30;

    public const int m_BronzeLevel = 5;
    public const int m_SilverLevel = 10;
    public const int m_GoldLevel = 15;

    /// <summary>
    /// Each string is the storage key itself, and HasKey and GetSetting look values up by it, so
    /// changing a value leaves existing saves under the old key unread.
    /// </summary>
    public const string m_TutorialComplete = "TutorialComplete";
    public const string m_GotToSecondSpider = "GotToSecondSpider";
    public const string m_ARTutorialComplete = "ARTutorialComplete";
    public const string m_ConditionTutorialComplete = "ConditionTutorialComplete";

    public const string m_FirstARVisit = "FirstARVisit";

    public const string m_ChildLockActive = "ChildLockActive";
    public const string m_MusicActive = "MusicActive";
    public const string m_GraphicsHigh = "GraphicsHigh";
    public const string m_SpiderWrangler = "SpiderWrangler";
    public const string m_HasToySpider = "HasToySpider";
    public const string m_CoinDoubler = "CoinDoubler";

    public const string m_HasRatedApp = "HasRatedApp";


    public const string m_CurrentlyFbConnected = "CurrentlyFbConnected";
    public const string m_HasLoggedFb = "HasLoggedFb";
    public const string m_PostedInstallToFb = "PostedInstallToFb";
    public const string m_PostedImageToFb = "PostedImageToFb";

    public const string m_GameCenter = "GameCenter";
    public const string m_AttemptedGoogleLoad = "AttemptedGoogleLoad";
    public const string m_WantsNotifications = "WantsNotifications";

    public const string m_BeenToStore = "BeenToStore";

    public const string m_RewardMultiplier = "RewardMultiplier";
    public const string m_Coins = "Coins";
    public const string m_Gems = "Gems";
    public const string m_Level = "Level";
    public const string m_Exp = "Exp";
    public const string m_GoalsCompleted = "GoalsCompleted";
    public const string m_SpidersCollected = "SpidersCollected";

    public const string m_TotalCoins = "TotalCoins";
    public const string m_TotalGems = "TotalGems";
    public const string m_LastLevelBrag = "LastLevelBrag";

    public const string m_Backflips = "Backflips";

    public const string m_ForwardRolls = "ForwardRolls";

    public const string m_InfoPagesBought = "InfoPagesBought";

    public const string m_DaysStreak = "DaysStreak";
    public const string m_DailyCoinsEarned = "DailyCoinsEarned";
    public const string m_DailyCoinsSpent = "DailyCoinsSpent";
    public const string m_DailyGemsEarned = "DailyGemsEarned";
    public const string m_DailyGemsSpent = "DailyGemsSpent";

    public const string m_LastRewardString = "LastRewardString";
    public const string m_LastARString = "LastARString";
    public const string m_LastOnTimeString = "LastOnTimeString";

    public const string m_FbBragIdList = "FbBragIdList";

    public const string m_FBInviteIDs = "FBInviteIDs";

    public const string m_OwnedItems = "OwnedItems";

    public const string m_GoalDataXML = "GoalDataXML";

    /// <summary>
    /// In-memory dates: SetDate updates such a field by ref and stores its string under a key such
    /// as m_LastRewardString, and SetDateFromString fills the field back from that string.
    /// </summary>
    public DateTime m_LastReward;
    public DateTime m_LastAR;
    public DateTime m_LastOnTime;

    public const string m_TotalTimePlayed = "TotalTimePlayed";
    
    /// <summary>
    /// Pairs keys with the type their value is stored as, in the same CloudPref form that
    /// GetAllSpiderData passes to AddCloudKeyValidation for spider keys. CurrentlyFbConnected,
    /// GameCenter and WantsNotifications are not in it; StartupLoad writes those three with
    /// SetSetting rather than SetSettingCloud.
    /// </summary>
    List<CloudPref> m_CloudPrefList = new List<CloudPref>()
    {
        new CloudPref() { m_Key = User.m_TutorialComplete, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_GotToSecondSpider, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_ARTutorialComplete, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_ConditionTutorialComplete, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_FirstARVisit, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_ChildLockActive, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_MusicActive, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_GraphicsHigh, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_SpiderWrangler, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_HasToySpider, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_CoinDoubler, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_HasRatedApp, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_HasLoggedFb, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_PostedInstallToFb, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_PostedImageToFb, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_BeenToStore, m_DataType = typeof(bool) },
        new CloudPref() { m_Key = User.m_RewardMultiplier, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_Coins, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_Gems, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_Level, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_Exp, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_GoalsCompleted, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_SpidersCollected, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_TotalCoins, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_TotalGems, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_LastLevelBrag, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_Backflips, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_ForwardRolls, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_InfoPagesBought, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_DaysStreak, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_DailyCoinsEarned, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_DailyCoinsSpent, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_DailyGemsEarned, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_DailyGemsSpent, m_DataType = typeof(int) },
        new CloudPref() { m_Key = User.m_LastRewardString, m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_LastARString, m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_LastOnTimeString, m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_FbBragIdList, m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_FBInviteIDs, m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_OwnedItems , m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_GoalDataXML , m_DataType = typeof(string) },
        new CloudPref() { m_Key = User.m_TotalTimePlayed, m_DataType = typeof(float) },
    };

    protected override int LocalDataStructureVersion { get { return 1; } }
    public override int CloudDataStructureVersion { get { return 1; } }
    public override float CloudSyncPeriod { get { return 60; } }
    
    public event Action OnCloudDataDownloaded;

    public event CloudDocumentManager.SynchronisationDataRequiresUpgradeDelegate OnDataRequiresUpgrade;
    
    public override void Awake()
    {
        base.Awake();

        // base.Awake runs before Initialise, and GetSetting is called only after Initialise has
        // given the store its log handler and prefs adaptor.
        Initialise(CreateLogHandler(), new ObscuredPrefsAdaptor(Application.isEditor), null);

        string anonymousIdentifier = string.Empty;
        GetSetting("AnonymousIdentifier", out anonymousIdentifier);
        Debug.Log("AnonymousIdentifier = " + anonymousIdentifier);
    }

    private ILogHandler CreateLogHandler()
    {
        // Hands the store Unity's default logger, so its messages go to the normal console.
        return Debug.logger;
    }

    /// <summary>
    /// Returns false and leaves lDateToSet untouched when the key holds null or an empty string.
    /// Otherwise it overwrites lDateToSet and returns true. A non-empty string that neither culture
    /// can parse makes ParseStoredDate throw instead of returning false.
    /// </summary>
    public bool SetDateFromString(string lDateKey, ref DateTime lDateToSet)
    {
        string lDateString = GetString(lDateKey);
        if (string.IsNullOrEmpty(lDateString) == false)
        {
            lDateToSet = ParseStoredDate(lDateString);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reads a stored date: written in the invariant culture, or by an older save in the current
    /// culture.
    /// </summary>
    public static DateTime ParseStoredDate(string lDateString)
    {
        DateTime lParsedDate;
        // The invariant parse is tried first because SetDate writes that form. Only when it fails
        // does DateTime.Parse fall back to the current culture, and that throws FormatException on
        // text neither culture accepts.
        return DateTime.TryParse(lDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out lParsedDate) ? lParsedDate : DateTime.Parse(lDateString);
    }

    /// <summary>
    /// Saved in the invariant culture; SetDateFromString also reads older values written in the
    /// current culture.
    /// </summary>
    public void SetDate(DateTime lNewTime, ref DateTime lDateToSet, string lDateKey)
    {
        // The field keeps full precision, but the invariant ToString form carries whole seconds
        // only, so a date read back later can be earlier by less than a second.
        lDateToSet = lNewTime;
        SetSettingCloud(lDateKey, lNewTime.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Builds one SpiderData per entry of SpiderDataController.m_SpiderOrder, in that order, except
    /// that ToySpider is left out unless HasToySpider is set. With five species including ToySpider
    /// and HasToySpider false, four entries come back. Missing species are seeded first, so every
    /// entry is parsed from stored JSON.
    /// </summary>
    public List<SpiderData> GetAllSpiderData()
    {
        List<SpiderData> lSpiderDataList = new List<SpiderData>();
        TextAsset asset;

        for (int i = 0; i < SpiderDataController.m_SpiderOrder.Count; i++)
        {
            if (SpiderDataController.m_SpiderOrder[i] == "ToySpider" && !GetBool(User.m_HasToySpider))
            {
                continue;
            }

            // The species key is registered on every pass, before the existence check, so it is
            // registered whether it was already stored or is about to be seeded.
            AddCloudKeyValidation(new CloudPref() { m_Key = SpiderDataController.m_SpiderOrder [i], m_DataType = typeof(string) });

            if (HasKey (SpiderDataController.m_SpiderOrder [i]))
            {
                Debug.Log("Spider Data Exists");
                lSpiderDataList.Add(JsonUtility.FromJson<SpiderData>(GetSpidersData(SpiderDataController.m_SpiderOrder[i])));
            }
            else
            {
                Debug.Log("No Data = New Spider");
                // Every new spider starts from the same generic template. The template is stored
                // under the species name and then read back through GetSpidersData, so both
                // branches parse stored text.
                asset = Resources.Load<TextAsset>("Spiders/Generic/Data");
                SetSettingCloud(SpiderDataController.m_SpiderOrder[i], asset.text);
                lSpiderDataList.Add(JsonUtility.FromJson<SpiderData>(GetSpidersData(SpiderDataController.m_SpiderOrder[i])));
            }
        }

        return lSpiderDataList;
    }

    public void SaveAllSpiderData()
    {
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList == null || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList == null)
        {
            return;
        }

        // Writes m_SpiderDataList[i] under m_SpiderInfoList[i].species, so the two lists must
        // share indices and the info list must be at least as long as the data list.
        for (int i = 0; i < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList.Count; ++i)
        {
            SetSettingCloud(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i].species, JsonUtility.ToJson(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i]));
        }
    }

    /// <summary>
    /// Each argument left null falls back to the controller's current m_SpiderData or m_SpiderInfo.
    /// If either is still null, nothing is saved and nothing is logged. Passing only lSpiderToSave
    /// stores it under the current spider's species.
    /// </summary>
    public void SaveSpiderData(SpiderData lSpiderToSave = null, SpiderInfo lSpiderInfo = null)
    {
        if (lSpiderToSave == null && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null)
        {
            lSpiderToSave = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData;
        }

        if (lSpiderInfo == null && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo != null)
        {
            lSpiderInfo = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo;
        }

        if (lSpiderToSave != null && lSpiderInfo != null)
        {
            Debug.Log("Saving Spider Data for" + lSpiderInfo.species + " to Player Prefs");
            SetSettingCloud(lSpiderInfo.species, JsonUtility.ToJson(lSpiderToSave));
        }
    }

    /// <summary>
    /// The typed getters ignore GetSetting's result, so a missing key yields whatever GetSetting
    /// leaves in its out parameter.
    /// </summary>
    public bool GetBool(string lVariableKey)
    {
        bool lVarToGet;
        GetSetting(lVariableKey, out lVarToGet);
        return lVarToGet;
    }

    public int GetInt(string lVariableKey)
    {
        int lVarToGet;
        GetSetting(lVariableKey, out lVarToGet);
        return lVarToGet;
    }

    public string GetString(string lVariableKey)
    {
        string lVarToGet;
        GetSetting(lVariableKey, out lVarToGet);
        return lVarToGet;
    }

    public float GetFloat(string lVariableKey)
    {
        float lVarToGet;
        GetSetting(lVariableKey, out lVarToGet);
        return lVarToGet;
    }

    public string GetSpidersData(string lKey)
    {
        string lVarToGet;
        // Unlike the other getters, this one checks GetSetting's result, but only to log an error.
        // The out value is still returned, and GetAllSpiderData passes it straight to JsonUtility.
        if (GetSetting(lKey, out lVarToGet) == false)
        {
            Debug.LogError("You have tried to access a spider that does not exist");
        }
        return lVarToGet;
    }

    protected override void OnLoadedNewLocalDataStructureVersion(int lPreviousVersion)
    {
    }

    protected override void OnLoadedFreshInstall() {  }

    protected override bool IsSavingEnabled()
    {
        // Saving is allowed only while the loading screen is visible, or while a MenuUI instance
        // exists and is active. MenuUI is null-checked but UI is not, so the UI singleton must
        // exist.
        if (SingletonMonoBehaviour<UI>.Instance.LoadingScreen.gameObject.activeSelf || (SingletonMonoBehaviour<MenuUI>.Instance != null && SingletonMonoBehaviour<MenuUI>.Instance.gameObject.activeSelf))
        {
            return true;
        }
        return false;
   }

    protected override void Cloud_OnDataDownloaded()
    {
        // The event fires only when it has subscribers and the tutorial is complete. In every
        // other case, including a finished tutorial with no subscribers, the spider controller is
        // notified and GameLoader is set up for a mid-tutorial load.
        if (OnCloudDataDownloaded != null && SingletonMonoBehaviour<User>.Instance.GetBool(User.m_TutorialComplete))
        {
            OnCloudDataDownloaded();
        }
        else
        {
            SingletonMonoBehaviour<SpiderDataController>.Instance.OnCloudDataDownloaded();
            SingletonMonoBehaviour<GameLoader>.Instance.SetupForMidTutorialCloudDataLoad();
        }
    }

    protected override void Cloud_OnConflictOccurred(CloudDocument local, CloudDocument remote, Action<CloudDocument> acceptState)
    {
        // Accepts the remote document outright when the local one has no MexicanRedknee entry, or
        // an empty one, or when both record the same TotalTimePlayed. Otherwise the conflict popup
        // receives both documents and acceptState.
        if (local.Content.ContainsKey("MexicanRedknee") == false)
        {
            // There are no key locally so its probably a fresh install so just accept the cloud data... this is nessecary because otherwise they will have the default spider data
            Debug.Log("No spider key exists locally so no local data accepting cloud data");
            acceptState(remote);
        }
        else if (string.IsNullOrEmpty((string)local.Content["MexicanRedknee"]))
        {
            Debug.Log("Spider key exists locally, but has no data, so no local data accepting cloud data");
            acceptState(remote);
        }
        else if(local.Content.ContainsKey(User.m_TotalTimePlayed) == true && remote.Content.ContainsKey(User.m_TotalTimePlayed) == true)
        {
            Debug.Log("Checking if user time played is the same as if it is data in both will be the same so accepting cloud data"); 
            // Exact float equality decides the outcome: 125.5 against 125.5 accepts the cloud
            // copy, while 125.5 against 90 shows the popup. The unboxing casts require both values
            // to be boxed floats; any other boxed type throws InvalidCastException.
            if ((float)local.Content[User.m_TotalTimePlayed] == (float)remote.Content[User.m_TotalTimePlayed])
            {
                acceptState(remote);
            }
            else
            {
                Debug.Log("Data is different, showing cloud conflict screen.");
                SingletonMonoBehaviour<UI>.Instance.CloudConflictpopup.Initialise(local, remote, acceptState);
            }
        }
        else // There is game progress locally so require the player to make a decision
        {
            // Also reached when only one document, or neither, holds TotalTimePlayed.
            Debug.Log("Data is different, showing cloud conflict screen.");
            SingletonMonoBehaviour<UI>.Instance.CloudConflictpopup.Initialise(local, remote, acceptState);
        }
    }

    protected override void Cloud_OnClientUpgradeRequired()
    {
        // When no update popup was shown recently, Cloud_OnRequireUpdateNotified waits until the
        // popup raises OnScreenDismissed; HandleCloudAction shows that popup for REQUIRES_UPDATE.
        // Otherwise the notification is sent at once with no popup.
        if (SingletonMonoBehaviour<UI>.Instance.ClientUpdatePopup.HasShownRecently() == false)
        {
            SingletonMonoBehaviour<UI>.Instance.ClientUpdatePopup.OnScreenDismissed += Cloud_OnClientUpgradeAcknowledged;
        }
        else
        {
            Cloud_OnClientUpgradeAcknowledged();
            Debug.Log("[User] Cloud_OnClientUpgradeRequired skipped showing message, as have shown one recently.");
        }
    }

    private void Cloud_OnClientUpgradeAcknowledged()
    {
        // Unsubscribing first makes each subscription notify only once. In the recently-shown
        // branch the handler was never added, so this removal does nothing.
        SingletonMonoBehaviour<UI>.Instance.ClientUpdatePopup.OnScreenDismissed -= Cloud_OnClientUpgradeAcknowledged;
        Cloud_OnRequireUpdateNotified();
    }

    protected override void Cloud_OnDataRequiresUpgrade(int savedVersion, Dictionary<string, System.Object> content, Action<Dictionary<string, System.Object>> storeUpgradedDocument)
    {
        // Only a subscriber can call storeUpgradedDocument; with none attached, nothing here
        // stores an upgraded document.
        if (OnDataRequiresUpgrade != null)
        {
            OnDataRequiresUpgrade(savedVersion, content, storeUpgradedDocument);
        }
    }

    protected override void Cloud_OnSynchronisationError(EvneDor.FuzzNetError error) { }

    public void HandleCloudAction()
    {
        // Downloaded data is processed first. The switch then reads CloudActionRequired again, so
        // whatever state ProcessDownloadedData leaves is handled in the same call. States other
        // than the three cases below open no popup.
        if (SingletonMonoBehaviour<User>.Instance.CloudActionRequired == eCloudActionRequired.DATA_DOWNLOADED)
        {
            SingletonMonoBehaviour<User>.Instance.ProcessDownloadedData();
        }

        switch (SingletonMonoBehaviour<User>.Instance.CloudActionRequired)
        {
            case eCloudActionRequired.FAILED_SYNC:

                // This is the popup that Cloud_OnConflictOccurred initialises with both documents,
                // and it is shown only when its own check passes.
                if (SingletonMonoBehaviour<UI>.Instance.CloudConflictpopup.IsInitialisedCorrectly())
                {
                    SingletonMonoBehaviour<UI>.Instance.CloudConflictpopup.ShowMenu();
                }

                break;
            case eCloudActionRequired.USER_RESOLVING:

                SingletonMonoBehaviour<UI>.Instance.CloudSyncPopup.ShowMenu();

                break;

            case eCloudActionRequired.REQUIRES_UPDATE:

                SingletonMonoBehaviour<UI>.Instance.ClientUpdatePopup.ShowMenu();

                break;
        }
    }
}
