// Stand-in for UnityEngine.SocialPlatforms.Local, the default social platform: Authenticate signs in one local player
// (fixed id and name); achievement progress is kept for the run; every call prints what it was asked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        private const string LocalPlayerId = "local-player";
        private const string LocalPlayerName = "Local Player";

        private readonly LocalUser m_LocalUser;
        private readonly Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();

        public Local()
        {
            m_LocalUser = new LocalUser(this, LocalPlayerId, LocalPlayerName);
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Debug.Log("[Social] Authenticate: signed in local player '" + m_LocalUser.userName + "' (id " + m_LocalUser.id + ")");
            m_LocalUser.SetAuthenticated(true);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.Log("[Social] ReportProgress(" + achievementID + ", " + progress + "): no player signed in, not reported");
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
            // Progress never goes back, as on the services.
            achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            Debug.Log("[Social] ReportProgress(" + achievementID + ", " + progress + "): now " + achievement.percentCompleted + "%");
            if (callback != null)
            {
                callback(true);
            }
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] loaded = m_Achievements.Values.Select(a => (IAchievement)new Achievement(a.id, a.percentCompleted)).ToArray();
            Debug.Log("[Social] LoadAchievements: " + loaded.Length + " achievement(s) reported so far");
            if (callback != null)
            {
                callback(loaded);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("[Social] ShowAchievementsUI: " + Describe(m_Achievements.Values));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[Social] ShowLeaderboardUI");
        }

        internal static string Describe(IEnumerable<Achievement> achievements)
        {
            List<string> parts = achievements.Select(a => a.id + " " + a.percentCompleted + "%").ToList();
            return parts.Count == 0 ? "no achievements reported" : string.Join(", ", parts);
        }
    }
}
