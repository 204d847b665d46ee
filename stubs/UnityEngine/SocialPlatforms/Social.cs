// Stand-in for UnityEngine.SocialPlatforms.Social: the static front of the active social platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    public static class Social
    {
        private static ISocialPlatform s_Active;

        /// <summary>The platform the calls below go to: the local one until a plugin (Google Play Games) sets its own.</summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new Local();
                }
                return s_Active;
            }
            set
            {
                s_Active = value;
            }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
