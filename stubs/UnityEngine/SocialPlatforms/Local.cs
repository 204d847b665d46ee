// Stand-in for UnityEngine.SocialPlatforms.Local, the default social platform: Authenticate signs in one local player
// (fixed id and name); achievement progress is kept for the run; every call prints what it was asked. The Google Play
// Games stand-in is this platform under its own name, keeping the signed-in player's progress in a file of the data
// folder (as the service keeps it for the player's account).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        private const string LocalPlayerId = "local-player";
        private const string LocalPlayerName = "Local Player";

        protected readonly LocalUser m_LocalUser;
        private readonly Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();
        private readonly string m_Tag;
        private readonly string m_ProgressFile;

        public Local() : this("Social", null) { }

        /// <summary>
        /// A platform whose lines are printed under that name; with a file name, the progress of each player is kept
        /// in that file of the data folder ({player id: {achievement id: percent}}) and read back at sign-in.
        /// </summary>
        protected Local(string tag, string progressFile)
        {
            m_Tag = "[" + tag + "] ";
            m_ProgressFile = progressFile;
            m_LocalUser = new LocalUser(this, LocalPlayerId, LocalPlayerName);
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Debug.Log(m_Tag + "Authenticate: signed in local player '" + m_LocalUser.userName + "' (id " + m_LocalUser.id + ")");
            m_LocalUser.SetAuthenticated(true);
            Dictionary<string, double> saved;
            if (m_ProgressFile != null && ReadProgress().TryGetValue(m_LocalUser.id, out saved))
            {
                foreach (KeyValuePair<string, double> pair in saved)
                {
                    m_Achievements[pair.Key] = new Achievement(pair.Key, pair.Value);
                }
            }
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.Log(m_Tag + "ReportProgress(" + achievementID + ", " + progress + "): not signed in, not reported");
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
            // Progress never goes back, as on the services; 100 or more unlocks.
            achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            Debug.Log(m_Tag + "ReportProgress(" + achievementID + ", " + progress + "): now " + achievement.percentCompleted + "%"
                + (achievement.percentCompleted >= 100 ? " (unlocked)" : ""));
            if (m_ProgressFile != null)
            {
                Dictionary<string, Dictionary<string, double>> players = ReadProgress();
                players[m_LocalUser.id] = m_Achievements.ToDictionary(a => a.Key, a => a.Value.percentCompleted);
                File.WriteAllText(Path.Combine(Application.persistentDataPath, m_ProgressFile), JsonSerializer.Serialize(players));
            }
            if (callback != null)
            {
                callback(true);
            }
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] loaded = m_Achievements.Values.Select(a => (IAchievement)new Achievement(a.id, a.percentCompleted)).ToArray();
            Debug.Log(m_Tag + "LoadAchievements: " + loaded.Length + " achievement(s) reported so far");
            if (callback != null)
            {
                callback(loaded);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log(m_Tag + "ShowAchievementsUI: " + Describe(m_Achievements.Values));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(m_Tag + "ShowLeaderboardUI");
        }

        private Dictionary<string, Dictionary<string, double>> ReadProgress()
        {
            string file = Path.Combine(Application.persistentDataPath, m_ProgressFile);
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, double>>>(File.ReadAllText(file))
                : new Dictionary<string, Dictionary<string, double>>();
        }

        internal static string Describe(IEnumerable<Achievement> achievements)
        {
            List<string> parts = achievements.Select(a => a.id + " " + a.percentCompleted + "%").ToList();
            return parts.Count == 0 ? "no achievements reported" : string.Join(", ", parts);
        }
    }
}
