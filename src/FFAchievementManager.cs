/*
 * Handles Google Play Games sign-in and achievements through Unity's Social API. ActivateGPGS and
 * SignIn first ask Google Play services, through a JNI call, whether they are available. OnAuthCB
 * stores the sign-in result in the login flag and the GameCenter user setting, loads achievements
 * on success and calls the stored callback once. CompleteChallenge looks up the inspector entry
 * for a game enum value and reports progress under its Android ID, but only while logged in. The
 * show calls do nothing, and GetName returns Guest, when the player is not logged in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class FFAchievementManager : SingletonMonoBehaviour<FFAchievementManager>
{
    public delegate void AchievmentCallback(bool lResult);
    /// <summary>
    /// playServicesInstallState casts the returned integer straight to this enum, so a code not
    /// named here still casts but matches no member.
    /// </summary>
    enum PlayGamesInstallState
    {
        INVALID_PLATFORM = -1,
        SUCCESS = 0,
        SERVICE_MISSING = 1,
        SERVICE_UPDATE_REQUIRED = 2,
        SERVICE_DISABLED = 3,
        SERVICE_INVALID = 9,
        SERVICE_UPDATING = 18
    }

    [Serializable]
    public class FAchievement
    {
        public FFAchievement m_Type;
        public string m_iOSID = string.Empty;
        public string m_AndroidID = string.Empty;
        public int m_Count;
        /// <summary>
        /// m_Count is the total needed for completion and m_CountScale divides the reported total;
        /// both are used only by the counted CompleteChallenge.
        /// </summary>
        public int m_CountScale = 1;
    }

    public FAchievement[] m_Achievements;

    bool m_Loggedin = false;
    bool m_LoggingIn = false;

    /// <summary>
    /// Filled by OnLoadAC once a login succeeds.
    /// </summary>
    IAchievement[]                        m_AchievementList;
    Dictionary<string, IScore[]>        m_ScoreList;

    AchievmentCallback                    m_Callback;

    public bool LoggedIn { get { return m_Loggedin; } }
    public bool IsLoggingIn { get { return m_LoggingIn; } }

    /// <summary>
    /// Makes Play Games the Social platform, with debug logging on, only when services report
    /// SUCCESS; the return value says whether that happened.
    /// </summary>
    public bool ActivateGPGS()
    {
        PlayGamesInstallState
            installState = playServicesInstallState();

        if (installState == PlayGamesInstallState.SUCCESS)
        {
            PlayGamesPlatform.DebugLogEnabled = true;

            PlayGamesPlatform.Activate();
            return true;
        }
        return false;
    }


    /// <summary>
    /// When services are not available, the callback gets false at once and no authentication
    /// starts.
    /// </summary>
    public void SignIn(AchievmentCallback lCallback)
    {
        m_Callback = lCallback;

        PlayGamesInstallState
            installState = playServicesInstallState();

        if (installState != PlayGamesInstallState.SUCCESS)
        {
            m_Callback(false);
            return;
        }

        UnityEngine.Debug.Log("Authenticating Social Platform.");
        Social.localUser.Authenticate(OnAuthCB);
        m_LoggingIn = true;
    }

    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
        m_Loggedin = m_LoggingIn = false;

        User.Instance.SetSetting("GameCenter", false);
    }

    void OnAuthCB(bool lResult)
    {
        UnityEngine.Debug.Log("Authentication Complete, setting up achievement manager.");

        m_LoggingIn = false;
        // The GameCenter setting and the login flag are both set from this one result.
        User.Instance.SetSetting("GameCenter", lResult);
        m_Loggedin = lResult;

        if (m_Loggedin)
            Social.LoadAchievements(OnLoadAC);

        if (m_Callback != null)
        {
            m_Callback(lResult);
            // Cleared after the call so that a later authentication result does not call it again.
            m_Callback = null;
        }
    }

    public void OnLoadAC(IAchievement[] achievements)
    {
        m_AchievementList = achievements;
        DebugLog(string.Format("Loaded Achievements: {0}", achievements.Length.ToString()));
    }


    /// <summary>
    /// Reports full completion (100) for the entry; NONE and _MAX are never reported.
    /// </summary>
    public void CompleteChallenge(FFAchievement lType)
    {
        if (m_Loggedin && lType != FFAchievement.NONE && lType != FFAchievement._MAX)
        {
            FAchievement
                achievement = GetAchievement(lType);

            if (achievement != null)
            {
                Social.ReportProgress(achievement.m_AndroidID, 100, OnUnlockAC);

                SpidersMetrics.LogEventWithParameters("Achievement Unlocked", new Dictionary<string, string> { { "ID", achievement.m_AndroidID } });
            }
            else
                Debug.LogError("[FFAchievementManager] Cannot find Achievement " + lType);
        }
    }

    public void CompleteChallenge(FFAchievement lType, int lTotalComplete)
    {
        if (m_Loggedin && lType != FFAchievement.NONE && lType != FFAchievement._MAX)
        {
            FAchievement
                achievement = GetAchievement(lType);

            if (achievement != null)
            {
                // Example: m_Count 10, scale 1, total 4 gives 10 × 4 / 1 = 40; m_Count 5, scale
                // 100, total 250 gives 20 × 250 / 100 = 50.
                double
                    value = (100f / achievement.m_Count) * lTotalComplete / achievement.m_CountScale;

                Social.ReportProgress(achievement.m_AndroidID, value, OnUnlockAC);

                // The unlock analytics event fires only once progress reaches 100.
                if (value >= 100)
                {
                    SpidersMetrics.LogEventWithParameters("Achievement Unlocked", new Dictionary<string, string> { { "ID", achievement.m_AndroidID } });
                }
            }
            else
                Debug.LogError("[FFAchievementManager] Cannot find Achievement " + lType);
        }
    }

    /// <summary>
    /// Linear search of the loaded achievements by ID; returns null when none matches.
    /// </summary>
    IAchievement GetIAchievement(string lChallenge)
    {
        for (int i = 0; i < m_AchievementList.Length; i++)
        {
            if (m_AchievementList[i].id == lChallenge)
            {
                return m_AchievementList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first configured entry with that type, or null.
    /// </summary>
    FAchievement GetAchievement(FFAchievement lType)
    {
        for (int i = 0; i < m_Achievements.Length; i++)
        {
            if (m_Achievements[i].m_Type == lType)
                return m_Achievements[i];
        }
        return null;
    }

    public void OnUnlockAC(bool lResult)
    {
        DebugLog(string.Format("OnUnlockAC {0}", lResult.ToString()));
    }

    public void ShowAchievements()
    {
        if (m_Loggedin)
            Social.ShowAchievementsUI();
    }

    public void ShowLeaderboards()
    {
        if (m_Loggedin)
            Social.ShowLeaderboardUI();
    }

    public string GetName()
    {
        if (m_Loggedin)
            return Social.localUser.userName;
        return "Guest";
    }


    public void DebugLog(string lLog)
    {
        MoonBug.Log(string.Format("[Achievment]{0}", lLog));
    }

    /// <summary>
    /// Gets the current Android activity from UnityPlayer and passes it to
    /// GooglePlayServicesUtil.isGooglePlayServicesAvailable.
    /// </summary>
    private PlayGamesInstallState playServicesInstallState()
    {
        AndroidJavaClass
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        AndroidJavaObject
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass
            jd = new AndroidJavaClass("com.google.android.gms.common.GooglePlayServicesUtil");

        int
            isAvailable = jd.CallStatic<int>("isGooglePlayServicesAvailable", jo);

        return (PlayGamesInstallState)isAvailable;
    }


}
