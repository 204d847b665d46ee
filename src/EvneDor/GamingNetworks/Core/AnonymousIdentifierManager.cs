using System;

using UnityEngine;

using BrivaRo;

namespace EvneDor.GamingNetworks.Core
{
    /// <summary>
    /// Keeps the user's anonymous identifier, which is also the network session id
    /// (AuthenticatedFuzzNetter.Session), under "AnonymousIdentifier" in the User store it is given
    /// (Store). It is made on first use; a gaming network login may switch it to the identifier the
    /// account already belongs to.
    /// </summary>
    public static class AnonymousIdentifierManager
    {
        public const string USER_KEY = "AnonymousIdentifier";

        /// <summary>
        /// Used while no store is given; it lasts for the run only.
        /// </summary>
        private static string s_UnstoredIdentifier;

        /// <summary>
        /// The User store (the prefs the UserBase keeps its local settings in).
        /// </summary>
        public static IPlayerPrefsAdaptor Store { get; set; }

        /// <summary>
        /// Fired with the new identifier after a switch.
        /// </summary>
        public static event Action<string> OnIdentifierChanged;

        public static string Identifier
        {
            get
            {
                string lIdentifier = ReadIdentifier();
                if (string.IsNullOrEmpty(lIdentifier))
                {
                    lIdentifier = Guid.NewGuid().ToString();
                    WriteIdentifier(lIdentifier);
                    Debug.Log("[AnonymousIdentifierManager] Created AnonymousIdentifier = " + lIdentifier);
                }
                return lIdentifier;
            }
        }

        /// <summary>
        /// Called once the server has said which user the gaming network account belongs to. A
        /// different identifier replaces the current one in place, so requests from now on (and a
        /// cloud sync running, which restarts on the session change) act for that user. With no
        /// identifier, or the current one, nothing is switched. Either way lCarryOn runs after.
        /// </summary>
        public static void OnSocialNetworkLogin(string lExistingIdentifier, Action lCarryOn)
        {
            string lCurrent = Identifier;

            if (!string.IsNullOrEmpty(lExistingIdentifier) && lExistingIdentifier != lCurrent)
            {
                Debug.Log("[AnonymousIdentifierManager] Switching AnonymousIdentifier from " + lCurrent + " to existing " + lExistingIdentifier);
                WriteIdentifier(lExistingIdentifier);

                if (OnIdentifierChanged != null)
                {
                    OnIdentifierChanged(lExistingIdentifier);
                }
            }

            if (lCarryOn != null)
            {
                lCarryOn();
            }
        }

        private static string ReadIdentifier()
        {
            if (Store == null)
            {
                return s_UnstoredIdentifier;
            }
            return Store.HasKey(USER_KEY) ? Store.GetString(USER_KEY) : null;
        }

        private static void WriteIdentifier(string lIdentifier)
        {
            if (Store == null)
            {
                Debug.LogWarning("[AnonymousIdentifierManager] No User store given: the identifier is kept for this run only.");
                s_UnstoredIdentifier = lIdentifier;
                return;
            }

            // Saved at once: losing it would part the user from their cloud data.
            Store.SetString(USER_KEY, lIdentifier);
            Store.Save();
        }
    }
}
