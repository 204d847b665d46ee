using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity wrapper for the Play Games away library.
/// Achievements allow us to display goals to the player
/// which can be redeemed for in game benefits as well as
/// be posted externally via social channels.
/// 
/// </summary>
public class SpidersAchievements
{
    public const string BACKFLIP_TOTAL	= "BackflipTotal";
    public const string FRONTROLL_TOTAL	= "FrontRollTotal";

    private static List<GPGAchievementMetadata>		_achieveProgress;
    /// <summary>
    /// The steps values here feed only GetPercentageOfSteps. Progress checks use the step counts in
    /// the service metadata.
    /// </summary>
    private static List<Achievement>				_achievementList = new List<Achievement>()
    {
        new Achievement("RaiseSpider"		, "RaiseSpider"				, "ACHIEVEMENT_ID_RAISE_SPIDER"		, 0 ), // raise a star spider
        
        new Achievement("Spiders_5"			, "ModestCollection"		, "ACHIEVEMENT_ID_SPIDERS_5"		, 5 ), // buy 5 spiders
        new Achievement("Spiders_10"		, "FewSpiderMore"			, "ACHIEVEMENT_ID_SPIDERS_10"		, 10), // buy 10 spiders
        new Achievement("Spiders_15"		, "Arachnophile"			, "ACHIEVEMENT_ID_SPIDERS_15"		, 15), // buy 15 spiders
        
        new Achievement("Info_10"			, "CuriousNature"			, "ACHIEVEMENT_ID_INFO_10"			, 10), // 10 info bytes used
        new Achievement("Info_25"			, "KnowledgeSeeker"			, "ACHIEVEMENT_ID_INFO_25"			, 25), // 25 info bytes used
        new Achievement("Info_50"			, "MustHaveData"			, "ACHIEVEMENT_ID_INFO_50"			, 50), // 50 info bytes used
        
        new Achievement("BuyPremium"		, "HereForFun"				, "ACHIEVEMENT_ID_BUY_PREMIUM"		, 0 ), // Buy Premium
        
        new Achievement("Backflip_100"		, "SpectacularSpiderCircus"	, "ACHIEVEMENT_ID_BACKFLIP_100"		, 100), // 100 Backflips
        new Achievement("ForwardRoll_100"	, "ThatsHowIRoll"			, "ACHIEVEMENT_ID_FORWARDROLL_100"	, 100), // 100 Forwardrolls

	    new Achievement("Level_5"			, "WoodenSpider"			, "ACHIEVEMENT_ID_LEVEL_5"			, 0 ), // Reach player level 5
	    new Achievement("Level_10"			, "TinSpider"				, "ACHIEVEMENT_ID_LEVEL_10"			, 0 ), // Reach player level 10
	    new Achievement("Level_15"			, "CrystalSpider"			, "ACHIEVEMENT_ID_LEVEL_15"			, 0 ), // Reach player level 15
	    new Achievement("Level_20"			, "ChinaSpider"				, "ACHIEVEMENT_ID_LEVEL_20"			, 0 ), // Reach player level 20
	    new Achievement("Level_25"			, "SilverSpider"			, "ACHIEVEMENT_ID_LEVEL_25"			, 0 ), // Reach player level 25
	    
        new Achievement("Days_7"			, "SevenDays"				, "ACHIEVEMENT_ID_DAYS_7"			, 7 ), // Play 7 consecutive days
        new Achievement("Days_14"			, "FourteenDays"			, "ACHIEVEMENT_ID_DAYS_14"			, 14), // Play 14 consecutive days
        new Achievement("Days_30"			, "ThirtyDays"				, "ACHIEVEMENT_ID_DAYS_30"			, 30), // Play 30 consecutive days
        
        new Achievement("StunFlying"		, "StunFun"					, "ACHIEVEMENT_ID_STUN_FLYING"		, 0 ), // Stun a fly by playing
        new Achievement("HandFeed"			, "HelpingHand"				, "ACHIEVEMENT_ID_HAND_FEED"		, 0 ), // Hand feed your spider         
    };
    

    /// <summary>
    /// Entries must match the name field in _achievementList exactly, or they are ignored.
    /// </summary>
    private static string[] _spiderUnlockAcheivements	= { "Spiders_5", "Spiders_10", "Spiders_15", };
    private static string[] _infoAchievements			= { "Info_10", "Info_25", "Info_50", };
    private static string[] _streakAchievements			= { "Days_7", "Days_14", "Days_30", };
    
    /// <summary>
    /// Written on every Authenticate call and read only by the quiet failure handler.
    /// </summary>
    private static bool _loudAuthOnQuietFail			= false;
    
    /// <summary>
    /// Not read in the shown code. The unlock call passes its own fixed flag.
    /// </summary>
    public static bool displayAchievementToast			= true;

    public static bool authenticationInProgress { get; private set; }
    private static System.Action<bool> _authCallback;

    /// <summary>
    /// Main method to use when asking the user to sign in. If the user is
    /// not signed in yet, a "quiet" sign in is attempted first; if that
    /// fails, the interactive sign in may follow.
    /// </summary>
    /// <param name='loudAuthenticationIfFail'>
    /// If true, an interactive sign in is started when the quiet sign in fails.
    /// If false, a failed quiet sign in ends the attempt and the callback
    /// reports the user as not signed in.
    /// </param>
    /// <param name='authCallback'>
    /// Will be called when a sign in method has completed with 
    /// true for success or false for failure.
    /// </param>
    public static void Authenticate( bool loudAuthenticationIfFail = true, System.Action<bool> authCallback = null )
    {
        // A later call replaces any pending callback, so only the latest caller is notified when a
        // sign in finishes.
        _authCallback = authCallback;
        // Kept in a field because the quiet failure handler runs later and needs to know whether
        // to go on to the interactive sign in.
        _loudAuthOnQuietFail = loudAuthenticationIfFail;
        authenticationInProgress = true;
        
        if( PlayGameServices.isSignedIn() )
        {
            // No handler is subscribed in this branch.
            Debug.LogWarning("User already signed in to play services as : " + PlayGameServices.getLocalPlayerInfo().name);
            authenticationInProgress = false;
            if(_authCallback != null)
            {
                _authCallback(true);
                _authCallback = null;
            }
        }
        else
        {
            // Handlers are subscribed before the silent attempt starts, so its result event is
            // caught.
            _ManageSubscriptionForQuietAuth();
            
            Debug.LogWarning("Attempting quiet auth for google play.");
            PlayGameServices.attemptSilentAuthentication();
        }
    }
    
    /// <summary>
    /// If we signed in this method will sign out the user.
    /// NEVER CALL THIS FOR ANY REASON BUT WHEN THE APPLICATION
    /// IS FULLY SHUTTING DOWN (AND LONG AS WE START AS NOT SIGNED IN).
    /// </summary>
    public static void Disconnected()
    {
        // Signing out only when signed in avoids a sign out call with no session.
        if( PlayGameServices.isSignedIn() )
        {
            Debug.LogWarning("Signing user out of play services");
            PlayGameServices.signOut();
        }
    }

    /// <summary>
    /// Returns true if the user is signed in to play games.
    /// </summary>
    public static bool IsAuthenticated()
    {
        return PlayGameServices.isSignedIn();
    }
    

    /// <summary>
    /// Call once to either unsubscribe callbacks from
    /// a quiet authentication or to sbuscribe callbacks to a quiet
    /// authentication.
    /// </summary>
    private static void _ManageSubscriptionForQuietAuth( bool unsubscribeOnly = false )
    {
        // Removing first keeps each handler subscribed at most once, however often this is called.
        // Removing a handler that is not subscribed does nothing in C#.
        GPGManager.authenticationFailedEvent -= _QuietAuthenticationFailed;
        GPGManager.authenticationSucceededEvent -= _QuietAuthenticationSuccess;
        
        if( !unsubscribeOnly )
        {
            Debug.Log("Subscribing quiet auth callbacks.");
            GPGManager.authenticationFailedEvent += _QuietAuthenticationFailed;
            GPGManager.authenticationSucceededEvent += _QuietAuthenticationSuccess;
        }
    }
    
    /// <summary>
    /// Call once to either unsubscribe callbacks from
    /// the normal authentication or to subscribe callbacks to a normal
    /// authenticaiton.
    /// </summary>
    private static void _ManageSubscriptionForLoudAuth( bool unsubscribeOnly = false )
    {
        // Same remove-then-add rule as the quiet subscription, so repeated failures never stack
        // duplicate handlers.
        GPGManager.authenticationFailedEvent -= _NormalAuthenticationFailed;
        GPGManager.authenticationSucceededEvent -= _NormalAuthenticationSuccess;
        
        if( !unsubscribeOnly )
        {
            Debug.Log("Subscribing loud auth callbacks.");
            GPGManager.authenticationFailedEvent += _NormalAuthenticationFailed;
            GPGManager.authenticationSucceededEvent += _NormalAuthenticationSuccess;
        }
    }
    
    
    /**
     * Callbacks for a failed and successful authentication, 
     * handling here so that we can create specific feedback if 
     * a user has authentication issues when becoming authenticated.
     **/
    private static void _QuietAuthenticationFailed( string data )
    {
        Debug.LogWarning("Authentication failed: " + data);
        // Clears any partial sign in state before the interactive attempt or before reporting
        // failure.
        PlayGameServices.signOut(); // Signout incase we are signed in in some weird way
        
        // Quiet handlers come off and loud ones go on before authenticate() is called, so the
        // interactive result reaches the normal handlers and not the quiet failure path again.
        _ManageSubscriptionForQuietAuth(true);
        
        if( _loudAuthOnQuietFail )
        {
            _ManageSubscriptionForLoudAuth();
            PlayGameServices.authenticate();
        }
        else
        {
            authenticationInProgress = false;
            if(_authCallback != null)
            {
                _authCallback(false);
                // Cleared after use so each Authenticate callback fires once at most.
                _authCallback = null;
            }
        }
    }
    private static void _QuietAuthenticationSuccess( string data )
    {
        Debug.LogWarning("User authentication has completed successfully: " + data);
        
        _ManageSubscriptionForQuietAuth(true);
        
        authenticationInProgress = false;
        if(_authCallback != null)
        {
            _authCallback(true);
            _authCallback = null;
        }
    }
    private static void _NormalAuthenticationSuccess( string data )
    {
        Debug.LogWarning("User authentication has completed successfully: " + data);
        
        _ManageSubscriptionForLoudAuth(true);
        
        authenticationInProgress = false;
        if(_authCallback != null)
        {
            _authCallback(true);
            _authCallback = null;
        }
    }
    private static void _NormalAuthenticationFailed( string data )
    {
        Debug.LogWarning("Authentication failed: " + data);
        
        _ManageSubscriptionForLoudAuth(true);
        
        authenticationInProgress = false;
        if(_authCallback != null)
        {
            _authCallback(false);
            _authCallback = null;
        }
    }
    
    /// <summary>
    /// Handler for loaded cloud data: stops listening for further loads and,
    /// if data was returned, saves all user data.
    /// </summary>
    private static void _InitAuthCloudCheck( int key, string data )
    {
        // The handler removes itself, so it handles only one cloud load per subscription.
        GPGManager.loadCloudDataForKeySucceededEvent -= _InitAuthCloudCheck;
        
        // Saving happens only when the load returned data. Null or empty data leaves the saved
        // state alone.
        if(!string.IsNullOrEmpty(data))
        {
            GameDataController.SaveAllUserData( false, null, true );
        }
    }
    
    /// <summary>
    /// Call this method if the user is authenticated to show the 
    /// all achievements page from play games.
    /// </summary>
    public static void ShowAchievementUI()
    {
        // When signed out, nothing is shown and the caller is not told.
        if(PlayGameServices.isSignedIn())
        {
            PlayGameServices.showAchievements();
        }
    }



    /// <summary>
    /// Simple method to unlock a basic achievement with 
    /// no progress that can be acheived once, for more complex 
    /// achievements with progress bars, use SetAchievementProgress
    /// </summary>
    /// <param name="id">string of achievement ID.</param>
    /// 
    public static void UnlockAchievement( string id )
    {
        // A value of 1 is what unlocks an achievement whose service metadata has no steps. Any
        // other value does nothing to such an achievement.
        SetAchievementProgress( id, 1 );
    }
    
    /// <summary>
    /// Sets the achievement progress for incremental achievements,
    /// based on the users passed in steps. This value will never go down
    /// and is safe to send the same number over without fear of the state
    /// of the achievement regressing.
    /// </summary>
    /// <param name='referenceName'>
    /// Reference name of the achievement.
    /// </param>
    /// <param name='progressSteps'>
    /// Progress steps, this must be the users total (the total progress that matches
    /// the value used to create the achievement. For example, if we want an achievement
    /// of 10 kills to increase to status as _Expert_, and the player gets 3 kills each game,
    /// the first game we can tell the user they Have 3 kills (3/10), and we send this progress
    /// up. The next game we send up their TOTAL of 6 kills (6/10). Then 9.... and eventually 12.
    /// Have confidence that this method eshures that user progress will never regress in their
    /// achievement status, and thus when they do reach 12 by the steps provided we have valid
    /// progress for this achievement.
    /// </param>
    public static void SetAchievementProgress( string referenceName, int progressSteps )
    {
        // Progress sent while signed out is not queued. Counted achievements catch up on a later
        // call because callers send totals, not increments.
        if( IsAuthenticated() )
        {
            Achievement ach	= null;
            
            // Lets find the related achievement for the given name.
            for( int i = 0; i < _achievementList.Count; ++i )
            {
                ach = _achievementList[i];
                // Lookup is by the name field. A misspelled name matches nothing and the call does
                // nothing.
                if( ach.name.Equals(referenceName) )
                {
                    // Really inefficient, would be caching or something previously if we wern't
                    // so low in effort.
                    if( _achieveProgress == null )
                    {
                        Debug.LogWarning( "Requesting current achievement meta data." );
                        // Metadata is fetched once and then cached for the session. Later calls
                        // use the cache, which is updated locally below.
                        _achieveProgress = PlayGameServices.getAllAchievementMetadata();
                    }
                    
                    if( _achieveProgress != null )
                    {
                        GPGAchievementMetadata data = null;
                        
                        // Look through meta data for coresponding value.
                        for( int j = 0; j < _achieveProgress.Count; ++j )
                        {
                            // Only droidID is matched against the service ids. iosID is not used
                            // here.
                            if( _achieveProgress[j].achievementId.Equals(ach.droidID) )
                            {
                                data = _achieveProgress[j];
                                
                                // Completed achievements are skipped, so repeated unlock or
                                // progress calls for them send nothing.
                                if(!data.IsComplete() )
                                {
                                    // Lets figure out how much progress we need to send up.
                                    if( data.numberOfSteps == 0 )
                                    {
                                        if( progressSteps == 1 )
                                        {
                                            Debug.LogWarning("Achievement is not incremental, simply unlock it.");
                                            PlayGameServices.unlockAchievement( ach.droidID, true );
                                            
                                            FFFlurry.LogEventWithParameters( "Achievement Unlocked",
                                                                             new Dictionary<string,string>(){{"ID",data.name}}, false );
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Current progress " + ach.name + " = " + data.completedSteps + "   vs target = " + progressSteps );
                                        // The service call takes an increment, so the difference
                                        // from the cached total is sent. For example, with 6
                                        // cached and a total of 9, 3 is sent. With a total of 4,
                                        // the result is negative and nothing is sent.
                                        int completeSteps = progressSteps - data.completedSteps;
                                        
                                        if( completeSteps > 0 )
                                        {
                                            Debug.LogWarning("Increasing incremental progress by " + completeSteps);
                                            PlayGameServices.incrementAchievement( ach.droidID, completeSteps );
                                        }
                                        
                                        // The cache keeps the higher of the two totals, so
                                        // resending the same total sends nothing and a lower total
                                        // never lowers it.
                                        data.completedSteps = Mathf.Max( progressSteps, data.completedSteps );
                                        data.progress = _achieveProgress[j].completedSteps / data.numberOfSteps;
                                        
                                        if( data.progress >= 1 )
                                        {
                                            FFFlurry.LogEventWithParameters( "Achievement Unlocked",
                                                                             new Dictionary<string,string>(){{"ID",data.name}}, false );
                                        }
                                    }
                                }

                                break;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Unable to check meta data, cannot increase achievement value.");
                    }
                    
                    // Stops at the first name match, so names in _achievementList must be unique.
                    break;
                }
            }
        }
        else
        {
            Debug.LogWarning("Unable to award acheivement '" + referenceName + "', User not authenticated at this time.");
        }
    }
    
    public static void SetSpiderCount( int spiders )
    {
        // Every tier gets the same total and works out its own difference. For example, 7 spiders
        // gives 7/5 on Spiders_5, 7/10 on Spiders_10 and 7/15 on Spiders_15.
        for( int i = 0; i < _spiderUnlockAcheivements.Length; ++i )
        {
            SetAchievementProgress( _spiderUnlockAcheivements[i], spiders );
        }
    }
    
    public static void SetPlayerLevel( int playerLevel )
    {
        // Each threshold is checked on its own, so level 17 unlocks Level_5, Level_10 and Level_15
        // in one call. Tiers already complete are skipped further down.
        if( playerLevel >= 5 )
        {
            UnlockAchievement("Level_5");
        }
        if( playerLevel >= 10 )
        {
            UnlockAchievement("Level_10");
        }
        if( playerLevel >= 15 )
        {
            UnlockAchievement("Level_15");
        }
        if( playerLevel >= 20 )
        {
            UnlockAchievement("Level_20");
        }
        if( playerLevel >= 25 )
        {
            UnlockAchievement("Level_25");
        }
    }
    
    public static void SetStreakProgress( int consecutiveDays )
    {
        for( int i = 0; i < _streakAchievements.Length; ++i )
        {
            SetAchievementProgress( _streakAchievements[i], consecutiveDays );
        }
    }
    
    public static void SetInfoPurchase( int totalInfo )
    {
        for( int i = 0; i < _infoAchievements.Length; ++i )
        {
            SetAchievementProgress( _infoAchievements[i], totalInfo );
        }
    }

    /// <summary>
    /// Fetches all the achievement meta data for the user, and logs the
    /// current progress for each db entry to the logs. if we needed
    /// to show progress to the user us this here, or get progress 
    /// on load to compare the current state of the player from our 
    /// saved file.
    /// </summary>
    public static void LogProgress()
    {
        if( _achieveProgress == null )
        {
            Debug.LogWarning( "Requesting current achievement meta data." );
            _achieveProgress = PlayGameServices.getAllAchievementMetadata();
        }
        
        for( int i = 0; i < _achieveProgress.Count; ++i )
        {
            Debug.Log( "Achievement: " + _achieveProgress[i].name 
						+ "\nID: " + _achieveProgress[i].achievementId
						+"\nIncremental : " + (_achieveProgress[i].numberOfSteps > 0 ? "Yes" : "No")
						+ "\nState: " + _achieveProgress[i].state 
						+ "\nComplete: " 
						+ (_achieveProgress[i].numberOfSteps > 0 
							? _achieveProgress[i].progress.ToString()
							: (_achieveProgress[i].state == 0 ? "Yes" : "No") ) );
        }
    }







    /// <summary>
    /// Simple container for the map between trophy referece name (for us to
    /// use as usable text) and iOS and Android id's for each achievement
    /// as defined in our itunes connect and developer console.
    /// </summary>
    private class Achievement
    {
        public string name;
        public string iosID;
        /// <summary>
        /// Matched against achievementId in the service metadata.
        /// </summary>
        public string droidID;
        public int steps;
        
        /// <summary>
        /// Not in use, nice attempt, not worth to get the
        /// floating point to be correct since the last 
        /// 5 steps will still unlock the achievement, but
        /// it doesn't show progress appropriately.
        /// </summary>
        public float GetPercentageOfSteps( int stepTarget )
        {
            return Mathf.Clamp01( stepTarget / steps );
        }

        public Achievement( string name, string ios, string doid, int steps )
        {
            this.name = name;

            iosID = ios;

            droidID = doid;

            this.steps = steps;
        }
    }
}
