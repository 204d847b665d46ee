using Facebook.Unity;
using EvneDor;
using EvneDor.GamingNetworks.GamingNetworkManager;
using GooglePlayGames.BasicApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/*
Purpose: This script performs the Game load and connects with the cloud before doing so.
It also handles setting up the data for a player who left midway through the tutorial.
*/
public class GameLoader : SingletonMonoBehaviour<GameLoader>
{

    private DateTime m_CloudTimeStamp; //The time stamps of last sync to the cloud.

    public override void Awake()
    {
        Debug.LogWarning("[Submission]Setting Moonbug state to off.");
        MoonBug.State(MoonBug.eBehaviors.Off);
        base.Awake();
    }

    //Auto called at the start of the scene, before frame 1.
    void Start()
    {
        SingletonMonoBehaviour<UI>.Instance.SplashScreen.SetActive(true);    //Turn on the splash screen

        //Set Google Play Games configuration.
        PlayGamesClientConfiguration lConfig = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(lConfig);

        if (SingletonMonoBehaviour<FFAchievementManager>.Instance != null)
        {
            SingletonMonoBehaviour<FFAchievementManager>.Instance.ActivateGPGS();
        }

        //Setup the in game localisations module.
        SingletonMonoBehaviour<LocalisationManager>.Instance.Init();

        //Update legacy items if any.
        VersionUpdater.UpdateOldLocals();

        StartCoroutine(PlayVideo());
    }

    IEnumerator PlayVideo()
    {

        //Playing moved manually created logo video
        Handheld.PlayFullScreenMovie("IntroVideo.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);

        // Two end-of-frame yields give the full-screen movie call time to return control before
        // the wait popup and sign-in start.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        //Turn on the CloudLoad.
        SingletonMonoBehaviour<UI>.Instance.PleaseWaitPopup.StartPopup(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PleaseWait_Cloud));

        //Move through to usual login procedure.
        //Login into the platform.
        DebugLog("Video complete, checking for social platform sign-in");
        // If no achievement manager exists, no sign-in or sync is started, so this coroutine ends
        // and loading never continues from here.
        if (SingletonMonoBehaviour<FFAchievementManager>.Instance != null)
        {
            DebugLog("Achievement manager exists performing sign in");
            SingletonMonoBehaviour<FFAchievementManager>.Instance.SignIn(
            (bool lSuccess) =>
            {
                //When we are logged in check if we need to perform a Cloud save load.
                if (lSuccess)
                {
                    Debug.Log("Social login success so connecting cloud save up to it.");
                    GamingNetworkManager.Connect(Social.localUser, (FuzzNetError lErrorObject) =>
                    {
                        Debug.Log("Attempted social platform/cloud save connect, continuing into game.");
                        // The sync runs whether or not the cloud connect reported an error, so a
                        // failed connect still reaches OnSyncComplete.
                        SingletonMonoBehaviour<User>.Instance.CloudSyncForce(lSyncSuccess => StartCoroutine(OnSyncComplete(lSyncSuccess)));
                    });
                }
                else
                {
                    Debug.Log("Social login unsuccessful so continue with generic cloud save.");
                    SingletonMonoBehaviour<User>.Instance.CloudSyncForce(lSyncSuccess => StartCoroutine(OnSyncComplete(lSyncSuccess)));
                }
            });
        }
    }

    /// <summary>
    /// Runs once the forced cloud sync reports back. The sync result is not used here; loading
    /// always continues into LoadFromCloud.
    /// </summary>
    IEnumerator OnSyncComplete(bool lSyncSuccess)
    {
        //While the popup is enabled wait.
        SingletonMonoBehaviour<UI>.Instance.PleaseWaitPopup.StopPopup();
        // The sync may have raised the cloud conflict popup. Loading must wait until the player
        // closes it, otherwise the game would load before the choice of save is applied.
        while (SingletonMonoBehaviour<UI>.Instance.CloudConflictpopup.gameObject.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }
        string lAnonymousIdentifier = string.Empty;
        SingletonMonoBehaviour<User>.Instance.GetSetting("AnonymousIdentifier", out lAnonymousIdentifier);
        Debug.Log("Post social login attempt AnonymousIdentifier = " + lAnonymousIdentifier);
        DebugLog("Sync complete so can beging load into game.");
        DebugLog("AttemptedGoogleLoad: " + (SingletonMonoBehaviour<User>.Instance.IsKeyInCloudDocument("AttemptedGoogleLoad") ? "Key exists." : "Key does not exist."));
        LoadFromCloud();
    }

    void LoadFromCloud()
    {
        //We cannot be sure that Android check for cloud load has been attempted so intiaitate it.
        if (SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn)
        {
            // The AttemptedGoogleLoad key in the cloud document marks that the Google cloud check
            // has already run, so it is done only once. When the key is missing the check runs and
            // may offer a local-versus-cloud choice.
            if (SingletonMonoBehaviour<User>.Instance.IsKeyInCloudDocument("AttemptedGoogleLoad"))
            {
                DebugLog("AttemptedGoogleLoad exists so no need for google cloud check.");
                //This attempt of a GooglePlay login was after the save file has been created so carry on with normal loading in.
                _ContinueLoadingIntoGame();
            }
            else
            {
                //Only attempt the google load once per device.
                DebugLog("AttemptedGoogleLoad does not exists so check google cloud.");
                // LoggedIn is always true in this branch, so this takes the successful-login path
                // of _droidAuthCallback.
                _droidAuthCallback(SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn);
            }
        }
        else
        {
            _ContinueLoadingIntoGame();
        }
    }

    private void _ContinueLoadingIntoGame()
    {
        // Saves from before 1.4.0 are moved to the PlayerPrefs system before StartGame reads any
        // setting.
        if (VersionUpdater.m_postUpdateVersion < new ApplicationInfo.VersionNumber("1.4.0"))
        {
            //Import existing data used in version 1.3.1 and below
            GoalDataController.GameData lData = GoalDataController.LoadAllUserData();
            VersionUpdater.UpdateToPlayerPrefsSystem();
        }

        //Carry on with normal loading in.
        StartCoroutine(StartGame());
    }

    //Load Data and move to fressh scene.
    IEnumerator StartGame()
    {

        // When the cloud data is to be used, local data setup is skipped entirely so cloud values
        // are not overwritten by local defaults or the tutorial reset.
        if (SingletonMonoBehaviour<User>.Instance.CloudActionRequired != SyteNix.eCloudActionRequired.UseCloudData)
        {
            // With no TutorialComplete key this is treated as a first boot. With the key present,
            // the tutorial flags choose between a full reset, a reset to the second-spider
            // checkpoint, or a normal load.
            if (SingletonMonoBehaviour<User>.Instance.HasKey("TutorialComplete"))
            {
                // The player left the tutorial before reaching the second spider, so player and
                // spider data start again from the beginning.
                if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && !SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
                {   // keep track that second spider is has been spawned so we can still adjust values if needed
                    SingletonMonoBehaviour<PlayerDataController>.Instance.PopulateData(true);
                    SingletonMonoBehaviour<SpiderDataController>.Instance.ResetSpiderData();
                }
                else
                {
                    SingletonMonoBehaviour<PlayerDataController>.Instance.PopulateData(false);
                    SingletonMonoBehaviour<SpiderDataController>.Instance.PopulateString();

                    // The player left the tutorial after the second spider was reached. Progress
                    // is rebuilt to fixed checkpoint values so the rest of the tutorial behaves
                    // the same for everyone.
                    if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
                    {
                        // reset to post #2 spider data values
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Coins", 0);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Gems", 1);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Level", 3);
                        // Exp is the total needed for level 3 plus 690, putting the player part
                        // way into level 3 rather than exactly at its start.
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Exp", SingletonMonoBehaviour<PlayerDataController>.Instance.XPTotalForLevel(3) + 690);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("GoalsCompleted", 5);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("SpidersCollected", 1);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalCoins", 386);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalGems", 2);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Backflips", 0);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("ForwardRolls", 0);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("DaysStreak", 0);
                        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("GoalDataXML", string.Empty);

                        // reset prep new spider
                        string lSecondSpider = SpiderDataController.m_SpiderOrder[1];
                        TextAsset lSpiderText = Resources.Load<TextAsset>("Spiders/Generic/Data");
                        SingletonMonoBehaviour<User>.Instance.SetSetting(lSecondSpider, lSpiderText.text);
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1] = JsonUtility.FromJson<SpiderData>(SingletonMonoBehaviour<User>.Instance.GetSpidersData(lSecondSpider));
                        // This price is overwritten further down by CalculateSpiderCost(2).
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_BuyPrice = 336;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_SpiderExp = 99;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_CurrentLifeStage = 2;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Mood = 80f;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Health = 75f;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Temp = 18f;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Humidity = 60f;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_ScreenCondition = 14f;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_IsSpecial = false;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_IsBought = true;
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].SetRewardDateFromFile();
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].SetTimerLeaveFromFile();
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_StoreIndex = 2;
                        // The store index must be set to 2 before this line so the cost matches
                        // the spider's store slot.
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_BuyPrice = SingletonMonoBehaviour<SpiderDataController>.Instance.CalculateSpiderCost(2);

                        SingletonMonoBehaviour<SpiderDataController>.Instance.CheckSpiderRewards();
                    }
                }
            }
            else
            {
                // first time booting
                SingletonMonoBehaviour<PlayerDataController>.Instance.PopulateData(true);
                SingletonMonoBehaviour<SpiderDataController>.Instance.PopulateString();
            }
        }

        //Data is now available without a need of callback as we know due to above checks it has been loaded/set.
        GoalDataController.LoadGoalData();


        // A GameObject named GoalsController must exist in the scene, or AddComponent throws on
        // null.
        GameObject GoalsController = GameObject.Find("GoalsController");

        // The goal system is attached only after LoadGoalData, so ReloadData can read the goal
        // data that was just loaded.
        GoalSystem myGoalSystem = GoalsController.AddComponent<GoalSystem>();
        myGoalSystem.goalPoolXml = Resources.Load<TextAsset>("Goals/GoalPoolData");
        myGoalSystem.ReloadData();

        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
        {
            SingletonMonoBehaviour<TutorialUI>.Instance.Init();

            if (SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
            {
                // The goal texts must match the goal pool exactly. These are the tutorial goals a
                // player has already finished by the second-spider checkpoint.
                myGoalSystem.ForceGoalComplete("Reveal your first creepy arachnid by tapping the crate to smash it open.", false);
                myGoalSystem.ForceGoalComplete("Name your fearsome spider.", false);
                myGoalSystem.ForceGoalComplete("Use the touch screen to play with your spider by tapping and dragging.", false);
                myGoalSystem.ForceGoalComplete("Unlock and view all the tabs on the information card.", false);
                myGoalSystem.ForceGoalComplete("Spend coins to unlock the next crate and become the proud owner of a second spider.", false);
            }
        }

        // A short pause before changing scene lets the goal and tutorial setup finish this frame.
        yield return new WaitForSeconds(0.1f);
        //Load into the game.
        ChangeScene.Instance.StartGame();
    }

    /// <summary>
    /// Applies the same mid-tutorial reset as StartGame after cloud data has replaced local data.
    /// Here it reuses the existing GoalSystem.instance and reloads goals itself.
    /// </summary>
    public void SetupForMidTutorialCloudDataLoad()
    {
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && !SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
        {   // keep track that second spider is has been spawned so we can still adjust values if needed
            SingletonMonoBehaviour<PlayerDataController>.Instance.PopulateData(true);
            SingletonMonoBehaviour<SpiderDataController>.Instance.ResetSpiderData();
        }
        else if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
        {
            // reset to post #2 spider data values
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Coins", 0);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Gems", 1);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Level", 3);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Exp", SingletonMonoBehaviour<PlayerDataController>.Instance.XPTotalForLevel(3) + 690);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("GoalsCompleted", 5);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("SpidersCollected", 1);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalCoins", 386);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalGems", 2);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("Backflips", 0);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("ForwardRolls", 0);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("DaysStreak", 0);
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("GoalDataXML", string.Empty);

            // reset prep new spider
            string lSecondSpider = SpiderDataController.m_SpiderOrder[1];
            TextAsset lSpiderText = Resources.Load<TextAsset>("Spiders/Generic/Data");
            SingletonMonoBehaviour<User>.Instance.SetSetting(lSecondSpider, lSpiderText.text);
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1] = JsonUtility.FromJson<SpiderData>(SingletonMonoBehaviour<User>.Instance.GetSpidersData(lSecondSpider));
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_BuyPrice = 336;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_SpiderExp = 99;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_CurrentLifeStage = 2;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Mood = 80f;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Health = 75f;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Temp = 18f;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_Humidity = 60f;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_ScreenCondition = 14f;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_IsSpecial = false;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_IsBought = true;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].SetRewardDateFromFile();
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].SetTimerLeaveFromFile();
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_StoreIndex = 2;
            SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[1].m_BuyPrice = SingletonMonoBehaviour<SpiderDataController>.Instance.CalculateSpiderCost(2);

            SingletonMonoBehaviour<SpiderDataController>.Instance.CheckSpiderRewards();
        }

        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
        {
            SingletonMonoBehaviour<TutorialUI>.Instance.Init();

            GoalDataController.LoadGoalData();
            GoalSystem.instance.ReloadData();

            if (SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
            {
                // The same tutorial goals as in StartGame are forced complete here.
                GoalSystem.instance.ForceGoalComplete("Reveal your first creepy arachnid by tapping the crate to smash it open.", false);
                GoalSystem.instance.ForceGoalComplete("Name your fearsome spider.", false);
                GoalSystem.instance.ForceGoalComplete("Use the touch screen to play with your spider by tapping and dragging.", false);
                GoalSystem.instance.ForceGoalComplete("Unlock and view all the tabs on the information card.", false);
                GoalSystem.instance.ForceGoalComplete("Spend coins to unlock the next crate and become the proud owner of a second spider.", false);
            }
        }
    }

    /// <summary>
    /// On success this loads cloud data and then compares it with local data. On failure it tells
    /// the player and continues with local data only.
    /// </summary>
    private void _droidAuthCallback(bool lGoogleLoginSuccess)
    {
        DebugLog("Android GooglePlay Authentication callback with result: " + lGoogleLoginSuccess);

        if (lGoogleLoginSuccess)
        {
            GoalDataController.LoadCloudData((GoalDataController.GameData lCloudData) =>
            {
                if (lCloudData == null)
                {
                    _CloudLoadFailed();
                    return;
                }

                // The cloud timestamp is stored so _OldCloudLoadIntoGame can compare it with the
                // local save.
                m_CloudTimeStamp = lCloudData.timestamp;

                DebugLog("Data hase been loaded from the cloud.");

                _OldCloudLoadIntoGame(true);
            });

        }
        else
        {
            //Alert to any save data issues.
            NativeDialogs.Instance.ShowMessageBox("Failed.", "Failed to connect to Google Play, unable to check for cloud save.", new string[] { "Continue" },
                false, button =>
                {
                    _OldCloudLoadIntoGame(false);
                });
        }
    }

    /// <summary>
    /// Decides between cloud and local saves. The player is asked to choose when only cloud data
    /// exists, or when both exist and their timestamps differ by more than 10 seconds.
    /// </summary>
    private void _OldCloudLoadIntoGame(bool haveLoadedFromCloud)
    {
        //Load cloud data in Fuzzynet or Social logged exists.
        DebugLog("Old cloud load, have we loaded data from the cloud ? " + haveLoadedFromCloud);
        //Pull in local save data.
        GoalDataController.GameData lLocalData = GoalDataController.LoadAllUserData();

        if (lLocalData == null)
        {
            //No local data.
            if (haveLoadedFromCloud)
            {
                //User must have play in the past and so has cloud data.
                GoalDataController.OfferCloudVersusLocal(() =>
                {
                    DebugLog("User chosen local or cloud data. Loading into FirstScene.");
                    StartCoroutine(StartGame());
                });
            }
            else
            {
                //This is a new user as there is no existing local/cloud data.
                //Proceed as usual but noting as new user.
                DebugLog("No cloud data, no local data, NEW USER!");
                StartCoroutine(StartGame());
            }
        }
        else if (haveLoadedFromCloud)
        {
            //A local and cloud file exists.
            //The two are different as decided by comparing recorded timestamps, 10 second tolerance is allowed for extreme offline play.
            if (Mathf.Abs((float)(lLocalData.timestamp - m_CloudTimeStamp).TotalSeconds) > 10)
            {
                //Since the two history are different, break the tie by asking the player which of the two they wish to keep.
                GoalDataController.OfferCloudVersusLocal(() =>
                {
                    DebugLog("User chosen local or cloud data. Loading into FirstScene.");
                    StartCoroutine(StartGame());
                });
            }
            else
            {
                //Carry on with normal loading in.
                DebugLog("Cloud and local data are the same, load through.");
                if (VersionUpdater.m_postUpdateVersion < new ApplicationInfo.VersionNumber("1.4.0"))
                {
                    //Import existing data used in version 1.3.1 and below
                    VersionUpdater.UpdateToPlayerPrefsSystem();
                }
                StartCoroutine(StartGame());
            }
        }
        else
        {
            DebugLog("No cloud data, Loading into FirstScene.");
            if (VersionUpdater.m_postUpdateVersion < new ApplicationInfo.VersionNumber("1.4.0"))
            {
                //Import existing data used in version 1.3.1 and below
                VersionUpdater.UpdateToPlayerPrefsSystem();
            }
            StartCoroutine(StartGame());
        }
    }

    /// <summary>
    /// A failed cloud load is handled as though no cloud data exists, so loading continues with
    /// local data.
    /// </summary>
    private void _CloudLoadFailed()
    {
        DebugLog("Failed to load data.");
        _OldCloudLoadIntoGame(false);
    }

    //Code for debug messages.
    public static void DebugLog(string lMessage)
    {
        Debug.Log(string.Format("[IntroVideo]{0}", lMessage));
    }

    public static void DebugLogWarning(string lMessage)
    {
        Debug.LogWarning(string.Format("[IntroVideo]{0}", lMessage));
    }

    public static void DebugLogError(string lMessage)
    {
        Debug.LogError(string.Format("[IntroVideo]{0}", lMessage));
    }
}
