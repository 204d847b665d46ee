/*
 * Seeds a new player's saved settings from a bundled JSON template. StartupLoad checks the User
 * store for the level key, and if it is absent or a reset is requested it loads the Player/Data
 * text asset. It deserialises that asset into the private InitialPlayerData shape and copies each
 * value into User under the matching key constant. Most values go through SetSettingCloud and
 * three through SetSetting. When data already exists the method only logs.
 */
using UnityEngine;

public class PlayerLoader : SingletonMonoBehaviour<PlayerLoader>
{
    /// <summary>
    /// JsonUtility maps JSON properties to these fields by name, so each field name must match its
    /// property in Player/Data; a property missing from the file leaves the field at its default
    /// value.
    /// </summary>
    private class InitialPlayerData
    {
        public bool m_TutorialComplete;
        public bool m_GotToSecondSpider;
        public bool m_ARTutorialComplete;
        public bool m_ConditionTutorialComplete;
        public bool m_FirstARVisit;
        public bool m_ChildLockActive;
        public bool m_MusicActive;
        public bool m_GraphicsHigh;
        public bool m_SpiderWrangler;
        public bool m_HasToySpider;
        public bool m_CoinDoubler;
        public bool m_HasRatedApp;
        public bool m_CurrentlyFbConnected;
        public bool m_HasLoggedFb;
        public bool m_PostedInstallToFb;
        public bool m_PostedImageToFb;
        public bool m_GameCenter;
        public bool m_WantsNotifications;

        public int m_RewardMultiplier;
        public int m_Coins;
        public int m_Gems;
        public int m_LevelCap;
        public int m_Level;
        public int m_Exp;
        public int m_GoalsCompleted;
        public int m_SpidersCollected;
        public int m_TotalCoins;
        public int m_TotalGems;
        public int m_LastLevelBrag;

        public int m_Backflips;

        public int m_ForwardRolls;

        public int m_InfoPagesBought;

        public int m_DaysStreak;
        public int m_DailyCoinsEarned;
        public int m_DailyCoinsSpent;
        public int m_DailyGemsEarned;
        public int m_DailyGemsSpent;

        /// <summary>
        /// Strings are copied as the template gives them, including the three Last*String values
        /// that User later reads back as dates through SetDateFromString.
        /// </summary>
        public string m_LastRewardString;
        public string m_LastARString;
        public string m_LastOnTimeString;

        public string m_FbBragIdList;

        public string m_FBInviteIDs;

        public string m_OwnedItems;

        public string m_GoalDataXML;

        /// <summary>
        /// Stored as a float, matching the float type User lists for TotalTimePlayed and the float
        /// comparison made during cloud conflicts.
        /// </summary>
        public float m_TotalTimePlayed;
    }

    /// <summary>
    /// lShouldReset overwrites existing progress with the template. Apart from a reset, only the
    /// presence of the level key decides, so a store holding other keys but no level is still
    /// treated as a new player.
    /// </summary>
    public void StartupLoad(bool lShouldReset)
    {
        // With a stored level and lShouldReset false, the method writes nothing and only logs that
        // data exists.
        if (SingletonMonoBehaviour<User>.Instance.HasKey(User.m_Level) == false || lShouldReset == true)
        {
            Debug.Log("No Data = New Player");
            InitialPlayerData data;

            // If the asset is missing, Resources.Load returns null and reading asset.text on the
            // next line throws NullReferenceException before any value is written.
            TextAsset asset = Resources.Load<TextAsset>("Player/Data");
            data = JsonUtility.FromJson<InitialPlayerData>(asset.text);

            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_TutorialComplete, data.m_TutorialComplete);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_GotToSecondSpider, data.m_GotToSecondSpider);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_ARTutorialComplete, data.m_ARTutorialComplete);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_ConditionTutorialComplete, data.m_ConditionTutorialComplete);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_FirstARVisit, data.m_FirstARVisit);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_ChildLockActive, data.m_ChildLockActive);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_MusicActive, data.m_MusicActive);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_GraphicsHigh, data.m_GraphicsHigh);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_SpiderWrangler, data.m_SpiderWrangler);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_HasToySpider, data.m_HasToySpider);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_CoinDoubler, data.m_CoinDoubler);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_HasRatedApp, data.m_HasRatedApp);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_HasLoggedFb, data.m_HasLoggedFb);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_PostedInstallToFb, data.m_PostedInstallToFb);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_PostedImageToFb, data.m_PostedImageToFb);

            // These three keys use SetSetting instead of SetSettingCloud and are also absent from
            // User's m_CloudPrefList.
            SingletonMonoBehaviour<User>.Instance.SetSetting(User.m_CurrentlyFbConnected, data.m_CurrentlyFbConnected);
            SingletonMonoBehaviour<User>.Instance.SetSetting(User.m_GameCenter, data.m_GameCenter);
            SingletonMonoBehaviour<User>.Instance.SetSetting(User.m_WantsNotifications, data.m_WantsNotifications);
            
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_RewardMultiplier, data.m_RewardMultiplier);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_Coins, data.m_Coins);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_Gems, data.m_Gems);
            // Level is the key the check above looks for, so once it is stored, later calls skip
            // seeding unless lShouldReset is true.
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_Level, data.m_Level);
            // Experience comes from PlayerDataController's XP total for level 1 rather than from
            // the template, so that controller's singleton must be available when this runs.
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_Exp, SingletonMonoBehaviour<PlayerDataController>.Instance.XPTotalForLevel(1));
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_GoalsCompleted, data.m_GoalsCompleted);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_SpidersCollected, data.m_SpidersCollected);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_TotalCoins, data.m_TotalCoins);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_TotalGems, data.m_TotalGems);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_LastLevelBrag, data.m_LastLevelBrag);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_Backflips, data.m_Backflips);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_ForwardRolls, data.m_ForwardRolls);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_InfoPagesBought, data.m_InfoPagesBought);

            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_DaysStreak, data.m_DaysStreak);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_DailyCoinsEarned, data.m_DailyCoinsEarned);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_DailyCoinsSpent, data.m_DailyCoinsSpent);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_DailyGemsEarned, data.m_DailyGemsEarned);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_DailyGemsSpent, data.m_DailyGemsSpent);

            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_LastRewardString, data.m_LastRewardString);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_LastARString, data.m_LastARString);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_LastOnTimeString, data.m_LastOnTimeString);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_FbBragIdList, data.m_FbBragIdList);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_FBInviteIDs, data.m_FBInviteIDs);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_OwnedItems, data.m_OwnedItems);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_GoalDataXML, data.m_GoalDataXML);

            SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_TotalTimePlayed, data.m_TotalTimePlayed);
            
        }
        else
        {
            Debug.Log("Player Data Exists");
        }
    }
}
