// Stand-in for the Google Play Games plugin's PlayGamesPlatform: the local social platform (one local player, every
// call printed) under the plugin's name, with its configuration and activation; the signed-in player's achievement
// progress is kept in PlayGamesPlatform.json in the data folder, as the service keeps it for the account.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform s_Instance;

        private readonly PlayGamesClientConfiguration m_Configuration;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration) : base("PlayGamesPlatform", "PlayGamesPlatform.json")
        {
            m_Configuration = configuration;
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

        public void SignOut()
        {
            Debug.Log("[PlayGamesPlatform] SignOut");
            m_LocalUser.SetAuthenticated(false);
        }
    }
}
