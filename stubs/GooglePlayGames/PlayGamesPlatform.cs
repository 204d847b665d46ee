// Stand-in for the Google Play Games plugin's PlayGamesPlatform: an ISocialPlatform that signs in one local player
// (fixed id and name), keeps achievement progress for the run and prints every call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private const string LocalPlayerId = "local-player";
        private const string LocalPlayerName = "Local Player";

        private static PlayGamesPlatform s_Instance;

        private readonly PlayGamesClientConfiguration m_Configuration;
        private readonly LocalUser m_LocalUser;
        private readonly Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            m_Configuration = configuration;
            m_LocalUser = new LocalUser(this, LocalPlayerId, LocalPlayerName);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                }
                return s_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_Instance != null)
            {
                Debug.Log("[PlayGamesPlatform] InitializeInstance: already initialised, configuration ignored");
                return;
            }
            Debug.Log("[PlayGamesPlatform] InitializeInstance (saved games " + (configuration.SavedGamesEnabled ? "enabled" : "disabled") + ")");
            s_Instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes this platform the one Social talks to.</summary>
        public static PlayGamesPlatform Activate()
        {
            Debug.Log("[PlayGamesPlatform] Activate: Social.Active is now Google Play Games");
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Debug.Log("[PlayGamesPlatform] Authenticate: signed in local player '" + m_LocalUser.userName + "' (id " + m_LocalUser.id + ")");
            m_LocalUser.SetAuthenticated(true);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void SignOut()
        {
            Debug.Log("[PlayGamesPlatform] SignOut");
            m_LocalUser.SetAuthenticated(false);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.Log("[PlayGamesPlatform] ReportProgress(" + achievementID + ", " + progress + "): not signed in, not reported");
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }
            Achievement achievement;
            if (!m_Achievements.TryGetValue(achievementID, out achievement))
            {
                achievement = new Achievement(achievementID, 0);
                m_Achievements[achievementID] = achievement;
            }
            // Progress never goes back; 100 or more unlocks.
            achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            Debug.Log("[PlayGamesPlatform] ReportProgress(" + achievementID + ", " + progress + "): now " + achievement.percentCompleted + "%"
                + (achievement.percentCompleted >= 100 ? " (unlocked)" : ""));
            if (callback != null)
            {
                callback(true);
            }
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] loaded = m_Achievements.Values.Select(a => (IAchievement)new Achievement(a.id, a.percentCompleted)).ToArray();
            Debug.Log("[PlayGamesPlatform] LoadAchievements: " + loaded.Length + " achievement(s) reported so far");
            if (callback != null)
            {
                callback(loaded);
            }
        }

        public void ShowAchievementsUI()
        {
            List<string> parts = m_Achievements.Values.Select(a => a.id + " " + a.percentCompleted + "%").ToList();
            Debug.Log("[PlayGamesPlatform] ShowAchievementsUI: " + (parts.Count == 0 ? "no achievements reported" : string.Join(", ", parts)));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[PlayGamesPlatform] ShowLeaderboardUI");
        }
    }
}
