using UnityEngine;
using System;
using System.Collections.Generic;
using Scaleform;
using Scaleform.GFx;
using Facebook;
using System.Text.RegularExpressions;
using GFxValue = Scaleform.GFx.Value;

/// <summary>
/// Subclass of the Scaleform Movie; the constructor overwrites the static instance, so the most
/// recently constructed movie is the one every static caller reaches.
/// </summary>
public class ScaleformMovie : Movie
{
    /// <summary>
    /// Names must match, case for case, the type strings the movie passes to PopupClosed, because
    /// that method converts them with Enum.Parse, which throws ArgumentException on an unknown
    /// name.
    /// </summary>
    private enum PopupType {GemPopup, GoldPopup, GoalPopup, LevelUp, InfoPage, StatsPage, QuestPanel, PurpleBar, Rate}
    /// <summary>
    /// Parsed from the page name in StatsPageOpened with Enum.Parse, so the movie's page names must
    /// equal these identifiers exactly.
    /// </summary>
    private enum StatsPages {Main, Growth, Happiness, Health, TempHumid, Cleaning}
    /// <summary>
    /// Steps of the first-time temperature and humidity prompts: BeginTempHumidInteraction starts
    /// at Humidity, the first spray moves to Temperature, and the first temperature change moves to
    /// Final.
    /// </summary>
    private enum TempHumidState {Humidity, Temperature, Final}
    /// <summary>
    /// Action deferred until a goal or level-up popup is dismissed; PopupClosed carries it out,
    /// while LoadLevelByName and OnTransitionOutStart reset it to None so it can't outlive a scene
    /// change.
    /// </summary>
    public enum ActionOnGoalDismiss {None, LoadARScene, LoadSpiderUnlock}
    /// <summary>
    /// Character limit for typed spider names; it caps the native prompt and is also applied again
    /// after stripping in RenameCurrentSpider.
    /// </summary>
    public const int MAX_USER_DEFINED_NAME = 18;
    /// <summary>
    /// Character limit handed to the native email prompt in NewsletterSignUp.
    /// </summary>
    private const int MAX_EMAIL_LENGTH = 254;
    public static bool confirmFacebookLogin;
    /// <summary>
    /// True from the first menu load in OnRegisterSWFCallback and from each OnTransitionInStart
    /// until OnTransitionOutEnd; while it is true LoadLevelByName and LoadLevelByNameQuick ignore
    /// requests and device tilt isn't streamed.
    /// </summary>
    public static bool isTransitionUnderway;
    /// <summary>
    /// Written only through SetScaleformInputLock; panels such as info, stats, food and the
    /// temperature tool set it while they hold the screen and clear it when they close.
    /// </summary>
    public static bool isInputLocked;
    private const bool AUTO_OPEN_PURCHASED_SPIDER = true;
    private const bool AUTO_OPEN_MENU_BAR = false;
    // Per-Instance Declarations
    public bool iapLock;
    /// <summary>
    /// Render texture passed in at construction and kept for the movie's lifetime.
    /// </summary>
    public RenderTexture RenderableTexture;
    [HideInInspector]
    public bool seenWelcomeScreen;
    /// <summary>
    /// True only while ForceTutorialSkip is running its steps.
    /// </summary>
    public bool isTutSkipInProgress;
	/// <summary>
	/// Root movie value; null until OnRegisterSWFCallback, which is why several senders check it
	/// before invoking.
	/// </summary>
	private GFxValue movie;
    /// <summary>
    /// Species captured when a rename dialog opens, so the paid rename callback still edits that
    /// spider even if the active spider has changed by the time the user answers.
    /// </summary>
    private string _renameSpecies;
    /// <summary>
    /// Marks the store parchment as open; GotoCurrencyStore does nothing on the main menu unless it
    /// is set, and ReturnToStore and ParchmentClosing clear it.
    /// </summary>
    private bool _isParchmentOpen;
    /// <summary>
    /// Copy of the menu bar state taken just before a menu load forces the bar closed.
    /// </summary>
    private bool _didLeaveMenuBarOpen;
    /// <summary>
    /// Local mirror of the menu bar: ForceOpenMenuBar and OnMenuBarOpen set it, ForceCloseMenuBar
    /// and OnMenuBarClose clear it.
    /// </summary>
    private bool _isMenuBarOpen;
    /// <summary>
    /// Snapshot of the menu bar state when a tab window opens; OnTabWindowClosed reopens the bar
    /// only if it was open then.
    /// </summary>
    private bool _openMenuAfterPanel;
    /// <summary>
    /// Derived in SetCorrectHandState: true after an "info" label without "-1", false after
    /// "info-1".
    /// </summary>
    private bool _infoActive;
    /// <summary>
    /// Same rule as the info flag but for "stats" labels; OnMenuBarOpen uses both to move the
    /// tutorial hand back to the tabs.
    /// </summary>
    private bool _statsActive;
    /// <summary>
    /// Species queued by SetSpider and applied in OnTransitionInEnd; it may carry "_gift" and
    /// "_blind" markers that are stripped there and turned into player flags.
    /// </summary>
    private string _spiderToLoadOnTransition;
    /// <summary>
    /// Gem price of the timer last shown by SetEatingTimer or SetMoltingTimer; BuyActiveTimer
    /// charges this amount rather than a price from the movie.
    /// </summary>
    private int _activeTimerCost;
    /// <summary>
    /// Current step of the first-time temperature and humidity prompts.
    /// </summary>
    private TempHumidState _tempHumidPromptStage;
    public bool needToGotoARTutorial;
    /// <summary>
    /// Static, so only the first main-menu reveal after the program starts takes the first-opening
    /// branch in OnTransitionOutStart, even if a new movie is constructed.
    /// </summary>
    private static bool _firstCurtainOpening = true;
    /// <summary>
    /// Tick of the previous receipt callback; -1 means no receipt has been seen yet.
    /// </summary>
    private long TEMPORARY_IAP_TICK_FIX = -1;
    /// <summary>
    /// 2,500,000 DateTime ticks of 100 ns each is 0.25 seconds, the window within which a repeated
    /// receipt callback is ignored.
    /// </summary>
    private long IAP_DELAY_TICKS = 2500000;
    /// <summary>
    /// Set to the wait time on registration and to 30 to 40 seconds by ResetHintTimer.
    /// </summary>
    private float _hintTimer = -1;
    /// <summary>
    /// Base hint delay in seconds used by both hint timer assignments.
    /// </summary>
    private float _hintWaitTime = 30;
    /// <summary>
    /// Cooldown in seconds for info purchases; Update counts it down and PurchaseSpiderInformation
    /// only acts once it reaches zero or below.
    /// </summary>
    private float _infoPurchaseDelay = -1;
    /// <summary>
    /// Decided in OnTransitionInStart and consumed in OnTransitionOutEnd, where it completes the
    /// tutorial for players still below level 5.
    /// </summary>
    private bool _completeTutorialOnTransitionEnd;
    /// <summary>
    /// Movie object that receives friend score text; it is kept across the asynchronous Facebook
    /// login and score fetch so the reply can find it.
    /// </summary>
    private GFxValue _friendCardForSending;
    /// <summary>
    /// Pending action for the next goal or level-up popup dismissal; see ActionOnGoalDismiss.
    /// </summary>
    public ActionOnGoalDismiss goalDismissAction;
    /// <summary>
    /// True while a cleaning purchase waits on a gold shortfall, so a successful gem-to-gold
    /// conversion in AttemptActiveConversion can finish the cleaning.
    /// </summary>
    public bool cleanScreenOnConversion;

    // Static Declarations
    public static string lastTab = string.Empty;

    // Static Accessors
    public static ScaleformMovie instance {get; private set;}

	/// <summary>
	/// Runs before the SWF has registered, so it only stores state and wires callbacks and makes no
	/// movie calls.
	/// </summary>
	public ScaleformMovie (SFManager sfmgr, SFMovieCreationParams cp, RenderTexture renderableTexture) : base (sfmgr, cp)
	{
		RenderableTexture = renderableTexture;
		instance = this;
        SetFocus(true);
        // Plain assignment replaces any handler already set on FFInAppPurchase, so only this movie
        // gets store-data and receipt notifications.
        FFInAppPurchase.instance.OnRetrieveStoreData = OnIAPGetData;
        FFInAppPurchase.instance.OnGetReceipt = IAPRecieptCallback;
	}

    #region Initialization and Output
	/// <summary>
	/// Called with the root movie once the SWF registers; it must run before any method that
	/// invokes the root without a null check.
	/// </summary>
	public void OnRegisterSWFCallback (GFxValue movieRef)
	{
        _hintTimer = _hintWaitTime;
        movie = movieRef;

        // Both debug flags start true; TriggerWelcomeScreen later resends the second flag as the
        // inverse of the sandbox-purchase setting.
        movie.Invoke("SetDebugMode", new object[]{true, true});

        // Screen size and the first-play flag are sent before the first menu loads so the movie
        // can lay out and branch on them.
        SendScreenHeightWidth();
        SendFirstTimeFlag();

        // All three branches load MainMenu instantly and set sceneToLoad to "mainMenu"; they
        // differ only in logging.
        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("UNITY : Loading main menu instantly.");
            LoadNewMenuInstantly("MainMenu");
            RSPCore.instance.sceneToLoad = "mainMenu";
        }
        else if(TutorialSystem.tutorialState < 2)
        {
            LoadNewMenuInstantly("MainMenu");
            RSPCore.instance.sceneToLoad = "mainMenu";
        }
        else
        {
            Debug.Log("UNITY : Loading main menu instantly.");
            LoadNewMenuInstantly("MainMenu");
            RSPCore.instance.sceneToLoad = "mainMenu";
        }

        // Blocks LoadLevelByName until the first OnTransitionOutEnd, so no second load can start
        // during start-up.
        isTransitionUnderway = true;

        // Seeding happens once: the presence of RecordReplays marks that defaults were written,
        // with replays taken from PhoneOptimizer.isSlowDevice and commentary set to -1.
        if(!Player.instance.data.ContainsBool("RecordReplays"))
        {
            Player.instance.data.SetData("RecordReplays", PhoneOptimizer.isSlowDevice);
            Player.instance.data.SetData("CommentaryState", -1);
        }
    }

    /// <summary>
    /// Per-frame work: runs down the info purchase cooldown and streams device tilt to the main
    /// menu.
    /// </summary>
    public override void Update ()
    {
        // The cooldown may end slightly below zero; PurchaseSpiderInformation treats any value at
        // or below zero as expired.
        if(_infoPurchaseDelay > 0)
        {
            _infoPurchaseDelay -= Time.deltaTime;
        }

        // Tilt is only streamed on the main menu, and SendDeviceTiltXYZ itself skips frames during
        // transitions.
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            SendDeviceTiltXYZ();
        }
    }

    /// <summary>
    /// UnityEngine.Random.value lies in 0 to 1, so the timer becomes 30 to 40 seconds; for example
    /// a random value of 0.5 gives 35.
    /// </summary>
    public void ResetHintTimer()
    {
        _hintTimer = _hintWaitTime + (UnityEngine.Random.value * 10);
    }

    /// <summary>
    /// Only effective if called after OnTransitionInStart in a transition, because that method
    /// overwrites the same flag.
    /// </summary>
    public void CompleteTutorialOnStart()
    {
        _completeTutorialOnTransitionEnd = true;
    }

    /// <summary>
    /// Asks the movie to show the daily prize game only when no DailyPrizeCrateGame exists yet;
    /// otherwise it just logs an error.
    /// </summary>
    public void TriggerDailyPrizeGame()
    {
        if(DailyPrizeCrateGame.instance == null)
        {
            movie.Invoke("TriggerDailyPrizeGame");
        }
        else
        {
            Debug.LogError("INSTANCE EXISTS");
        }
    }

    /// <summary>
    /// Kills any running prize game and instantiates a fresh one from the Resources asset
    /// "DailyPrizeGame", handing it the movie object so it can drive that UI.
    /// </summary>
    public void TriggerDailyPrizeGamePrefab(GFxValue scaleformObject)
    {
        if(DailyPrizeCrateGame.instance != null)
        {
            DailyPrizeCrateGame.instance.Kill();
        }
        // Requires a DailyPrizeGame asset carrying DailyPrizeCrateGame under a Resources folder;
        // the loaded asset is a template and the scene gets the instantiated copy.
        DailyPrizeCrateGame prizeGame = Resources.Load("DailyPrizeGame", typeof(DailyPrizeCrateGame)) as DailyPrizeCrateGame;
        prizeGame = UnityEngine.Object.Instantiate(prizeGame) as DailyPrizeCrateGame;
        prizeGame.SetScaleformObject(scaleformObject);
    }

    /// <summary>
    /// Tears down the prize game, resumes the main-menu popup chain and video button, then clears
    /// CanPlayPrizeGame so later passes of PostWelcomeScreenPopups take the sale or store branches.
    /// </summary>
    public void DailyPrizeUIClosed()
    {
        if(DailyPrizeCrateGame.instance != null)
        {
            DailyPrizeCrateGame.instance.Kill();
        }
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            PostWelcomeScreenPopups();
            MainMenu.instance.TriggerVideoButton(true);
        }

        Player.instance.data.SetData("CanPlayPrizeGame", false);
    }

    /// <summary>
    /// Runs at the start of a curtain close; LoadNewMenu also calls it directly, so it runs at
    /// least once per menu load.
    /// </summary>
    public void OnTransitionInStart ()
    {
        isTransitionUnderway = true;
        CloseTutorialBox();

        // Example: tutorialState at completeFirstDrop, level 3, loading SpiderUnlock sets the
        // completion flag; the same player loading ARScene or ARTutorial clears it so the AR
        // tutorial can still run.
        if(!RSPCore.instance.sceneToLoad.Equals("ARScene") &&
            !RSPCore.instance.sceneToLoad.Equals("ARTutorial") &&
            TutorialSystem.tutorialState >= (int)TutorialSystem.TS.completeFirstDrop &&
            (!TutorialSystem.isComplete || Player.instance.currentXPLevel < 5))
        {
            // Both this flag and the forced isComplete stay in effect until OnTransitionOutEnd
            // checks the level again.
            _completeTutorialOnTransitionEnd = true;
            TutorialSystem.isComplete = true;//Trick the curtains into ending all the interactions.
        }
        else
        {
            _completeTutorialOnTransitionEnd = false;
        }
    }

    /// <summary>
    /// Runs with the curtains closed: settles food, applies any queued spider and then either jumps
    /// to the AR tutorial or lets RSPCore act on the closed curtains.
    /// </summary>
    public void OnTransitionInEnd ()
    {
        // Only when the current scene is SpiderUnlock with active unlock data.
        if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && SpiderInfoDatabase.activeUnlockData != null)
        {
            // A dropped food object that never started an eating timer is handed to
            // CrateDeliveryController's feeding event before the scene changes.
            if(SpiderInfoDatabase.activeUnlockData.eatingTimer == null)
            {
                DropableFood existingFood = GameObject.FindObjectOfType(typeof(DropableFood)) as DropableFood;
                if(existingFood != null)
                {
                    CrateDeliveryController.instance.TriggerFeedingEvent2(existingFood);
                }
            }

            // Sale countdown displays belong to the spider unlock UI and are all destroyed here.
            SalesController.DestroyAllDisplayUpdaters();
        }

        // SPIDER SPAWNING/CHANGE SCENARIOS
        if(!string.IsNullOrEmpty(_spiderToLoadOnTransition))
        {
            string debugLog = "SetSpider called with:" + _spiderToLoadOnTransition;
            if(_spiderToLoadOnTransition.Contains("_gift"))
            {
                _spiderToLoadOnTransition = _spiderToLoadOnTransition.Replace("_gift", string.Empty);
                debugLog += "\nspider is gift, enabling ribbon.";
                Player.instance.isCurrentSpiderGift = true;
            }
            else
            {
                debugLog += "\nspider was not gift, disabling ribbon.";
                Player.instance.isCurrentSpiderGift = false;
            }
            if(_spiderToLoadOnTransition.Contains("_blind"))
            {
                debugLog += "\nSpider was blind, setting flag for mystery sticker.";
                Player.instance.isSpiderMystery = true;
                _spiderToLoadOnTransition = _spiderToLoadOnTransition.Replace("_blind", string.Empty);
            }
            else
            {
                debugLog += "\nSpider was not blind, setting flag for logo sticker.";
                Player.instance.isSpiderMystery = false;
            }
            // Loading must come first: UnlockSpider reads the name from the data bundle that
            // LoadActiveSpider has just made active.
            SpiderInfoDatabase.LoadActiveSpider(_spiderToLoadOnTransition);
            SpiderInfoDatabase.UnlockSpider(SpiderInfoDatabase.activeDataBundle.name);

            // This replaces the gift flag set from the marker: it ends true only when unlock data
            // exists and the species equals firstSpiderSpecies, ignoring case.
            if(SpiderInfoDatabase.activeUnlockData != null && _spiderToLoadOnTransition.Equals(SpiderInfoDatabase.firstSpiderSpecies, System.StringComparison.OrdinalIgnoreCase))
            {
                Player.instance.isCurrentSpiderGift = true;
            }
            else
            {
                Player.instance.isCurrentSpiderGift = false;
            }
        }

        // Set by GotoAR; the AR tutorial is loaded straight through Application.LoadLevel and
        // RSPCore's closed-curtain handling is skipped for this transition.
        if(needToGotoARTutorial)
        {
            needToGotoARTutorial = false;
            Application.LoadLevel("ARTutorial");
        }
        else
        {
            RSPCore.instance.ActOnClosedCurtains();
        }
        // The TRU button is hidden on every closed-curtain step; OnTransitionOutEnd shows it again
        // on the main menu when eligible.
        movie.Invoke("HideTRUButton");
    }

    /// <summary>
    /// Runs as the curtains start to open on the new scene; clears RSPCore's loading flag and sets
    /// up scene-specific UI.
    /// </summary>
    public void OnTransitionOutStart ()
    {
        RSPCore.instance.loading = false;
        if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock)
        {
            // we need to reset music in spider unlock because this isnt MonoB
            BackgroundMusicManager.ChangeTrack(SpiderInfoDatabase.activeDataBundle.newHabitat);

            if(Player.instance != null && SpiderInfoDatabase.activeUnlockData != null)
            {
                // Full unlock buttons appear only when (not first play or premium spider) and not
                // first delivery; every other case gets a lone Back button.
                if(!Player.instance.isFirstTimePlaying || SpiderInfoDatabase.activeUnlockData.isPremium)
                {
                    if(!SpiderInfoDatabase.activeUnlockData.firstTimeDelivery)
                    {
                        ShowUnlockButtons();
                    }
                    else
                    {
                        movie.Invoke("ClearAllMenuButtons", string.Empty);
                        movie.Invoke("AddMenuButton", "Back");
                    }
                }
                else
                {
                    movie.Invoke("ClearAllMenuButtons", string.Empty);
                    movie.Invoke("AddMenuButton", "Back");
                }
            }

            // In the returnToUnlock0 tutorial step the tutorial points at the food button on
            // arrival.
            if(TutorialSystem.tutorialState == (int)TutorialSystem.TS.returnToUnlock0)
            {
                TutorialSystem.instance.PointToFood();
            }
        }

        // Static flag means this runs once per program start; shop music starts here only if the
        // welcome screen was already seen, otherwise WelcomeScreenComplete starts it.
        if(_firstCurtainOpening && RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            _firstCurtainOpening = false;
            if(seenWelcomeScreen)
            {
                BackgroundMusicManager.ChangeTrack("UISpiderShop");
            }
        }

        // AR scene UI is initialised only when its controller already exists.
        if(RSPCore.currentScene == RSPCore.CurrentScene.AR && ARTestController.instance != null)
        {
            ARTestController.instance.InitScaleformCalls();
        }

        // The TRU scanner gets a visible menu bar with just Back and no currency display.
        if(TRUScannerUI.instance != null)
        {
            movie.Invoke("SetMenuBarVisible", "YES");
            movie.Invoke("SetCurrencyVisible", "NO");
            movie.Invoke("ClearAllMenuButtons", string.Empty);
            movie.Invoke("AddMenuButton", "Back");
        }

        // The main menu object is destroyed whenever another scene is entered.
        if(RSPCore.currentScene != RSPCore.CurrentScene.MainMenu && MainMenu.instance != null)
        {
            MainMenu.instance.Destroy();
        }

        // Any deferred popup action from the previous scene is dropped.
        goalDismissAction = ActionOnGoalDismiss.None;
    }

    /// <summary>
    /// Runs once the curtains have fully opened; releases the transition lock and finishes
    /// per-scene setup, including advert pacing on the main menu.
    /// </summary>
    public void OnTransitionOutEnd ()
    {
        // The level is checked again here because XP may have changed since OnTransitionInStart
        // set the flag.
        if(_completeTutorialOnTransitionEnd && Player.instance.currentXPLevel < 5)
        {
            TutorialSystem.instance.TutorialComplete();
        }


        // From here LoadLevelByName and tilt streaming work again.
        isTransitionUnderway = false;
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            if(Player.instance.isFirstTimePlaying)
            {
                ClearFirstTimeFlag();
            }

            // The welcome screen is shown directly; passing Complete to the advert callback just
            // calls TriggerWelcomeScreen.
            if(!seenWelcomeScreen)
            {
                _PreWelcomeAdvertComplete(FFAdverts.AdDisplayResult.Complete);
            }
            else
            {
                if(TutorialSystem.isComplete && !Player.instance.data.GetBool("TruSpiderUnlocked") && BuildConfig.instance.includeTRUContent)
                {
                    movie.Invoke("ShowTRUButton");
                }
                else
                {
                    movie.Invoke("HideTRUButton");
                }
                SetInviteVisible(FFFacebook.IsLoggedIn());
                // Counter of main-menu returns: stored 2 becomes 3 and shows an interstitial,
                // stored 5 becomes 6 and triggers a house advert then resets to 0, and any other
                // value goes straight to FinishReturnToMainMenuSetup.
                int adCount = Player.instance.data.GetInt("AdvertVisitCounter");
                adCount += 1;
                bool forceNoAd = false;

                if(adCount == Mathf.FloorToInt(3))
                {
                    // With an interstitial the store setup runs from the advert's completion
                    // callback instead of immediately.
                    VelreLorAdverts.DisplayInterstitialAdvert(FinishReturnToMainMenuSetup);
                }
                else
                {
                    if(adCount >= 6)
                    {
                        MessagesDatabase.TriggerAdvert();
                        adCount = 0;
                        forceNoAd = true;
                    }
                    // FinishReturnToMainMenuSetup only treats Unknown differently, so both Cached
                    // and Complete still open the store.
                    FinishReturnToMainMenuSetup(forceNoAd ? FFAdverts.AdDisplayResult.Cached : FFAdverts.AdDisplayResult.Complete);
                }

                // Saved in all three cases, including the reset to 0.
                Player.instance.data.SetData("AdvertVisitCounter", adCount);
            }
        }
        else if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock)
        {
            // The habitat's shared code steps the NGUI tutorial while the user store's tutorial is not done; it is
            // started as the NGUI game starts it (GameLoader).
            if(!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
            {
                SingletonMonoBehaviour<TutorialUI>.Instance.Init();
            }
            // Tells the crate controller the curtains are open so the unlock scene can start.
            CrateDeliveryController.instance.CurtainsOpen();
            // The Back button is added only once the tutorial reaches introClean.
            if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.introClean)
            {
                instance.ShowAnUnlockButton("Back");
            }
            // Counts one GOTO_UNLOCK objective step for each arrival at the unlock scene.
            if(GoalSystem.instance != null)
            {
                GoalSystem.instance.ModifyObjectiveValue("GOTO_UNLOCK", 1);
            }
        }
        else if(RSPCore.currentScene == RSPCore.CurrentScene.AR && TutorialSystem.tutorialState >= (int)TutorialSystem.TS.resetVideoWatched)
        {
            // AR recording starts automatically once the tutorial has passed resetVideoWatched.
            VideoRecording.instance.StartRecording();
        }

        if(TRUScannerUI.instance != null)
        {
            // The scanner instruction popup appears every time the TRU scanner scene is entered.
            PopupManager.instance.TriggerTutorialPop("Point your camera at the back of your toy spider box until it is highlighted on the screen. Then tap the box to unlock your exclusive spider.");
        }

        // Reset after every transition so a currency-button press only affects the return it was
        // made for.
        BackFlowHelper.didPressCurrencyButton = false;

        //Trigger PostAR adverts after the AR scene is exited
        if(RSPCore.previousScene == RSPCore.CurrentScene.AR && RSPCore.currentScene != RSPCore.CurrentScene.AR)
        {
            // Runs only on the first transition out of AR, since previousScene then equals AR
            // while the current scene does not.
            VelreLorAdverts.DisplayInterstitialAdvert(_PostARAdvertComplete);
        }

    }

    /// <summary>
    /// Returns the content of the root's menuLoader, or null when the loader is missing.
    /// </summary>
    public GFxValue GetActiveSubMovie()
    {
        GFxValue loader = movie.GetMember("menuLoader");
        if(loader != null)
        {
            return loader.GetMember("content");
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Invokes a one-argument function on the loaded sub-menu; when the loader or its content is
    /// missing the call is logged and dropped, so messages sent before a menu finishes loading are
    /// lost.
    /// </summary>
    public void CallMovieMethod(string method, string args)
    {
        GFxValue loader = movie.GetMember("menuLoader");
        if(loader != null)
        {
            GFxValue content = loader.GetMember("content");

            if(content != null) 
            {
                content.Invoke(method, args);
            }
            else
            {
                Debug.LogError("Unble to find menuLoader.content");
            }
        }
        else
        {
            Debug.LogError("Unble to find menuLoader");
        }
    }

    /// <summary>
    /// Records the bar state, asks the movie for an animated load, closes the bar, clears any
    /// delivery refusal box, hides both tutorial hands, then starts the transition logic itself.
    /// </summary>
    public void LoadNewMenu(string menu)
    {
        _didLeaveMenuBarOpen = _isMenuBarOpen;
        movie.Invoke("LoadNewMenu", menu);
        ForceCloseMenuBar();
        if(TutorialSystem.isComplete && DeliverySpider.instance != null && DeliverySpider.refusalMessageActive)
        {
            CloseTutorialBox();
        }
        HideAnywhereHand();
        SetHand(0);
        OnTransitionInStart();
        // When leaving the main menu its cached spider data is cleared.
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            SpiderInfoDatabase.ClearAllData();
        }
    }

    /// <summary>
    /// Instant load: no transition callbacks, hand reset or data clearing, only the bar close and
    /// refusal-box cleanup.
    /// </summary>
    public void LoadNewMenuInstantly(string menu)
    {
        _didLeaveMenuBarOpen = _isMenuBarOpen;
        ForceCloseMenuBar();
        movie.Invoke("LoadNewMenuInstantly", menu);
        if(TutorialSystem.isComplete && DeliverySpider.instance != null && DeliverySpider.refusalMessageActive)
        {
            CloseTutorialBox();
        }
    }

    public void CloseCurtainsWithoutLoad ()
    {
        // Closes the curtains without loading a scene; GotoAR relies on this so OnTransitionInEnd
        // can load the AR tutorial itself.
        movie.Invoke("CloseCurtainsWithoutLoad");
    }

    public void ForceOpenCurtains ()
    {
        movie.Invoke("ForceOpenCurtains");
    }

    /// <summary>
    /// Frame and text are joined with '|', so ("frame", "text") becomes "frame|text"; the photo
    /// thumbnail is hidden while the popup is up and PopupClosed shows it again.
    /// </summary>
    public void TriggerPopup(string frame, string text)
    {
        if(movie != null)
        {
            movie.Invoke("TriggerPopup", frame + "|" + text);
            PhotoPreview.HideThumbnail();
        }
        else
        {
            Debug.Log("Unable to triger popup, movie instance does not exist.");
        }
    }

    /// <summary>
    /// Reports the popup as finished to PopupManager and, after the tutorial, clears the delivery
    /// spider's refusal flag.
    /// </summary>
    public void SetNoPopupOnScreen ()
    {
        PopupManager.instance.OnPopupComplete();
        if(TutorialSystem.isComplete && DeliverySpider.instance != null && DeliverySpider.refusalMessageActive)
        {
            DeliverySpider.refusalMessageActive = false;
        }
    }

    /// <summary>
    /// Sends "soft|hard", for example 400 gold and 2 gems becomes "400|2".
    /// </summary>
    public void SendCurrency()
    {
        if(movie != null)
        {
            movie.Invoke("UpdateCurrency", Tapsad.instance.softCurrency + "|" + Tapsad.instance.hardCurrency);
        }
    }

    /// <summary>
    /// Height is normalised to 768 and width scaled to match: a 1136x640 screen gives 1136 * 1.2 =
    /// 1363.2, rounded up to 1364, so "1364|768" is sent.
    /// </summary>
    public void SendScreenHeightWidth()
    {
        Vector2 size = new Vector2(Mathf.CeilToInt(Screen.width * (768f / Screen.height)), 768);

        Debug.LogWarning("ScreenSize: " + Screen.width + " x " + Screen.height + "   treating as: " + size.ToString());

        movie.Invoke("SetScreenResolution", size.x + "|" + size.y);
    }

    public void SetLocalFullScreenAdEnabled(bool enabled)
    {
        movie.Invoke("SetFullscreenBannerAdVisible", enabled ? "YES" : "NO");
    }

    /// <summary>
    /// "gold" and "spiders" open that store tab when already on the main menu, otherwise they only
    /// load the main menu; "phobia" and "stress" open store pages only with a connection; any other
    /// value does nothing.
    /// </summary>
    public void LocalAdPressed(string ad)
    {
        if(ad.Equals("gold", System.StringComparison.OrdinalIgnoreCase))
        {
            // Compared with the loaded Unity level name, ignoring case, rather than RSPCore's
            // scene enum.
            if(!Application.loadedLevelName.Equals("mainMenu", System.StringComparison.OrdinalIgnoreCase))
            {
                LoadLevelByName("mainMenu", false);
            }
            else
            {
                CallMovieMethod("OpenParchmentStore", "Gold");
            }
        }
        else if(ad.Equals("spiders", System.StringComparison.OrdinalIgnoreCase))
        {
            if(!Application.loadedLevelName.Equals("mainMenu", System.StringComparison.OrdinalIgnoreCase))
            {
                LoadLevelByName("mainMenu", false);
            }
            else
            {
                CallMovieMethod("OpenParchmentStore", "Spiders");
            }
        }
        else if(ad.Equals("phobia", System.StringComparison.OrdinalIgnoreCase))
        {
            if(RSPCore.HasNetConnection)
            {
                Util.OpenAppStore("PHOBIA_APP_STORE_ID");
            }
        }
        else if(ad.Equals("stress", System.StringComparison.OrdinalIgnoreCase))
        {
            if(RSPCore.HasNetConnection)
            {
                Util.OpenAppStore("STRESS_APP_STORE_ID");
            }
        }
    }

    public void ClearFirstTimeFlag()
    {
        Player.instance.ClearFirstTimePlayFlag();
    }

    public void RequestChildMode ()
    {
        SendChildMode();
    }

    public void SendChildMode ()
    {
        // Child mode is read from saved player data and sent to the loaded sub-menu as YES or NO.
        CallMovieMethod("SetChildLock", Player.instance.data.GetBool("ChildMode") ? "YES" : "NO");
    }
    
    /// <summary>
    /// Progress is rounded to two decimals first: 0.4567 becomes 0.46.
    /// </summary>
    public void SendLevelLoadProgress (float floatInString)
    {
        string data = FlashSafeFloat(floatInString).ToString();
        movie.Invoke("SetLoadPercent", data);
    }

    public void RequestFirstPlayFlag()
    {
        SendFirstTimeFlag();
    }

    public void SendFirstTimeFlag()
    {
        // Sent to the root movie, so it works before any sub-menu is loaded.
        movie.Invoke("ReceiveFirstPlayFlag", 
            Player.instance.isFirstTimePlaying ? "YES" : "NO");
    }
    #endregion

    #region Flash Interaction Delegates
    /// <summary>
    /// Shows a message box only when achievement authentication failed; success needs no response.
    /// </summary>
    private void _AchievementAuthResponse(bool success)
    {
        if(!success)
        {
            NativeDialogs.Instance.ShowMessageBox("Failed.", "Failed to connect to Google Play.", new string[]{"Continue"}, 
                false, delegate(string btn) {});
        }
    }

    /// <summary>
    /// Handles a menu bar press in two stages: scene-specific actions first, then the Quest button,
    /// tutorial box cleanup and input consumption for every scene, and finally the bar closes
    /// unless a branch cleared menuBarMutable.
    /// </summary>
    public void MenuBarButtonPressed(string button)
    {
        bool menuBarMutable = true;//returnings false means we dont want it closed by the below method
        switch(RSPCore.currentScene)
        {
            case RSPCore.CurrentScene.MainMenu:
            {
                // Most names are compared ignoring case; "everyplay", "googlePlay" and
                // "gameCenter" must match exactly.
                if(button.Equals("Video", System.StringComparison.OrdinalIgnoreCase))
                {
                    RSPCore.instance.enableVideoReward = true;
                }
                else if(button.Equals("Settings", System.StringComparison.OrdinalIgnoreCase))
                {
                    CallMovieMethod("SetHighQualityFlag", PhoneOptimizer.isSlowDevice ? "NO" : "YES");
                    CallMovieMethod("ShowSettingsPopup", "NO");
                }
                else if(button.Equals("Back", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Back only acts while store swapping is allowed; the bar then closes only
                    // when returning from the gold store with no return scene, evaluated before
                    // ReturnToPrevious changes those values.
                    if(BackFlowHelper.canSwapStores)
                    {
                        menuBarMutable = BackFlowHelper.isGoldStore && string.IsNullOrEmpty(BackFlowHelper.returnScene);
                        BackFlowHelper.ReturnToPrevious();
                    }
                }
                else if(button.Equals("everyplay"))
                {
                    CallMovieMethod("DisplayEverplaySettings", string.Empty);
                }

                // When not yet authenticated, authentication runs with UI and failure is reported
                // through _AchievementAuthResponse.
                if(button.Equals("googlePlay") || button.Equals("gameCenter"))
                {
                    if(SpidersAchievements.IsAuthenticated())
                    {
                        SpidersAchievements.ShowAchievementUI();
                    }
                    else
                    {
                        SpidersAchievements.Authenticate(true, _AchievementAuthResponse);
                    }
                }
            }break;

            case RSPCore.CurrentScene.SpiderUnlock:
            {
                if(button.Equals("Back", System.StringComparison.OrdinalIgnoreCase))
                {
                    LoadLevelByName("MainMenu", false);
                    BackFlowHelper.returnScene = string.Empty;
                    BackFlowHelper.didPressCurrencyButton = false;
                    BackFlowHelper.isGoldStore = false;
                }
                else if(button.Equals("AR", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Checks run in this order and the first failure shows its popup: molting
                    // timer, eating timer, molt preparation, not adult, then (after the tutorial)
                    // happiness or health below 0.75. Example: an adult at 0.7 happiness after the
                    // tutorial gets "Too Unhappy".
                    DeliverySpider del = GameObject.FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;

                    string spiderName = SpiderInfoDatabase.activeUnlockData.hasBeenNamed ? SpiderInfoDatabase.activeUnlockData.GetDisplayName() : "your spider";

                    if(SpiderInfoDatabase.activeUnlockData.moltingTimer != null)
                    {
                        GeneralPopup("Finish Molting", "You cannot use Augmented Reality until " + spiderName + " has finished molting.");
                    }
                    else if(SpiderInfoDatabase.activeUnlockData.eatingTimer != null)
                    {
                        GeneralPopup("Finish Eating", "You cannot use Augmented Reality until " + spiderName + " has finished eating.");
                    }
                    else if(del != null && del.informedOfMoltPrep)
                    {
                        GeneralPopup("Finish Molting", "You cannot use Augmented Reality until " + spiderName + " has finished molting.");
                    }
                    else if(SpiderInfoDatabase.activeUnlockData.growthState != SpiderInfoDatabase.SpiderGrowthState.Adult)
                    {
                        GeneralPopup("Too Young", spiderName + " must be an adult before you can use Augmented Reality.");
                    }
                    else if(TutorialSystem.isComplete && SpiderInfoDatabase.activeUnlockData.GetCurrentHappiness() < 0.75f)
                    {
                        GeneralPopup("Too Unhappy", "You need to cheer " + spiderName + " up before you can use Augmented Reality.");
                    }
                    else if(TutorialSystem.isComplete && SpiderInfoDatabase.activeUnlockData.GetCurrentHealth() < 0.75f)
                    {
                        GeneralPopup("Too Sick", "You need to feed " + spiderName + " some food for strength before you can use Augmented Reality.");
                    }
                    else
                    {
                        del.PrepForAR();
                        // TRU mode is switched on only for the "ToySpider" species.
                        ARTestController.DEV_TRU_MODE = SpiderInfoDatabase.activeSpiderSpecies.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase);
                    }
                }
                else if(button.Equals("Info", System.StringComparison.OrdinalIgnoreCase))
                {
                    if(RSPCore.useAnalytics)
                    {
                        FFFlurry.LogEvent("Info Opened");
                    }
                    // Input is locked while the info page is open; the InfoPage case in
                    // PopupClosed releases it.
                    SetScaleformInputLock(true);
                    ShowInfo();
                    ShowHand(0);
                }
                else if(button.Equals("Stats", System.StringComparison.OrdinalIgnoreCase))
                {
                    if(RSPCore.useAnalytics)
                    {
                        FFFlurry.LogEvent("Stats Opened");
                    }
                    Debug.Log("about to check attrib");
                    // The objective step is delayed rather than applied at once, and the tutorial
                    // gets its attribute-check trigger before the page opens.
                    GoalSystem.instance.DelayedModifyObjectiveValue("CHECK_ATTRIB", 1, 4);
                    TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.checkAttrib);
                    ShowHand(0);
                    SetScaleformInputLock(true);

                    ShowStats();
                }
                else if(button.Equals("Food", System.StringComparison.OrdinalIgnoreCase))
                {
                    DeliverySpider del = GameObject.FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;
                    DropableFood curFood = GameObject.FindObjectOfType(typeof(DropableFood)) as DropableFood;
                    // Nothing happens without active unlock data; otherwise eating, molting and
                    // molt preparation each block the food drawer, in that order.
                    if(SpiderInfoDatabase.activeUnlockData != null)
                    {
                        if(SpiderInfoDatabase.activeUnlockData.eatingTimer != null || curFood != null)
                        {
                            string spiderName = SpiderInfoDatabase.activeUnlockData.hasBeenNamed ? SpiderInfoDatabase.activeUnlockData.GetDisplayName() : "Your spider";
                            GeneralPopup("Eating", spiderName + " is already eating a bug, finish eating this bug first.");
                        }
                        else if(SpiderInfoDatabase.activeUnlockData.moltingTimer != null || 
                            (CrateDeliveryController.instance != null && CrateDeliveryController.instance.isMoulting))
                        {
                            string spiderName = SpiderInfoDatabase.activeUnlockData.hasBeenNamed ? SpiderInfoDatabase.activeUnlockData.GetDisplayName() : "Your spider";
                            GeneralPopup("Molting", spiderName + " will have to finish molting before you can do that.");
                        }
                        else if(del != null && del.informedOfMoltPrep)
                        {
                            string spiderName = SpiderInfoDatabase.activeUnlockData.hasBeenNamed ? SpiderInfoDatabase.activeUnlockData.GetDisplayName() : "Your spider";
                            GeneralPopup("Molting", spiderName + " needs to molt before another feeding, trigger a molt from the attributes menu.");
                        }
                        else
                        {
                            ShowFood();
                        }
                    }
                }
                else if(button.Equals("Camera", System.StringComparison.OrdinalIgnoreCase))
                {
                    GameUI.Instance.ScreenshotSetup();
                }
            }break;

            case RSPCore.CurrentScene.AR:
            {
                if(button.Equals("Back", System.StringComparison.OrdinalIgnoreCase))
                {
                    Debug.Log("BackPressed, Video Recorder exists? " + (VideoRecording.instance != null));
                    // While recording is running (after resetVideoWatched, or always for
                    // ToySpider), the first Back only stops recording; break leaves the switch, so
                    // the shared handling below still runs but LeaveAR waits for a second Back.
                    if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.resetVideoWatched 
                        || SpiderInfoDatabase.activeSpiderSpecies.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase))
                    {
                        if(VideoRecording.instance != null && VideoRecording.instance.recording)
                        {
                            VideoRecording.instance.StopRecording(true);
                            break;
                        }
                    }
                        
                    LeaveAR();
                }
                if(button.Equals("AR", System.StringComparison.OrdinalIgnoreCase) && ARTestController.instance != null)
                {
                    ARTestController.instance.ARMenuButtonPressed();
                    TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.ARButt);
                }
                if(button.Equals("Camera", System.StringComparison.OrdinalIgnoreCase) && ARTestController.instance != null)
                {
                    ARTestController.instance.ARCameraButtonPressed();
                }

                if(button.Equals("Light", System.StringComparison.OrdinalIgnoreCase) || 
                    button.Equals("LightOn", System.StringComparison.OrdinalIgnoreCase) ||
                    button.Equals("LightOff", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Light buttons keep the menu bar open so the light can be toggled repeatedly.
                    menuBarMutable = false;
                    if(ARTestController.instance != null)
                    {
                        ARTestController.instance.ARLightButtonPressed();
                    }
                }

                if(button.Equals("Info", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Info in AR forces the AR video to play again.
                    GotoAR(true);
                }
            }break;

            case RSPCore.CurrentScene.TRUScan:
            {
                if(button.Equals("Back", System.StringComparison.OrdinalIgnoreCase))
                {
                    LoadLevelByName("MainMenu", false);
                }
            }break;
        }


        // Quest is handled in every scene: the open menu bar state is recorded and the goal list
        // is sent.
        if(button.Equals("Quest", System.StringComparison.OrdinalIgnoreCase))
        {
            if(RSPCore.useAnalytics)
            {
                FFFlurry.LogEvent("Quests Opened");
            }
            OnTabWindowOpened();
            GoalSystem.instance.SendToFlash();
        }

        if(TutorialSystem.isComplete && DeliverySpider.instance != null && DeliverySpider.refusalMessageActive)
        {
            CloseTutorialBox();
        }

        // Tells the game's touch controllers that this touch belonged to the UI.
        DidConsumeInput();

        if(menuBarMutable)
        {
            ForceCloseMenuBar();
        }
    }

    public void AMenuWasClosed()
    {
        TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.none);
    }

    /// <summary>
    /// Marks the parchment open whatever value is passed.
    /// </summary>
    public void AllowStoreSwap(bool allow)
    {
        BackFlowHelper.canSwapStores = allow;
        _isParchmentOpen = true;
    }

    public void ForceVariableParchmentOpen(bool value)
    {
        _isParchmentOpen = value;
    }

    /// <summary>
    /// Picks one active sale at random; if it belongs to a spider the spider store opens, otherwise
    /// the currency store.
    /// </summary>
    public void GotoActiveSale()
    {
        List<string> activeSales = SalesController.GetActiveSaleItemIDS();
        Debug.LogWarning("GotoActiveSale()... active sales: " + activeSales.Count);
        SpiderInfoDatabase.SpiderUnlockData spider = SpiderInfoDatabase.GetUnlockedData(activeSales[UnityEngine.Random.Range(0, activeSales.Count)]);
        if(spider != null)
        {
            Debug.LogWarning("Sale is spider, goto spider menu.");
            ReturnToStore(false);
        }
        else
        {
            GotoCurrencyStore();
        }
    }

    /// <summary>
    /// On the main menu this only works while the parchment is open; it reuses NotEnoughFunds to
    /// open the gold store and then records that the currency button was pressed.
    /// </summary>
    public void GotoCurrencyStore()
    {
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && !_isParchmentOpen)
        {
            Debug.Log("Parchment not open, doing nothing.");
            return;
        }
        else if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            CallMovieMethod("ForceClosePopups", string.Empty);
        }
        NotEnoughFunds();
        movie.Invoke("HideQuestPanel");
        BackFlowHelper.didPressCurrencyButton = true;
    }
    #endregion

    #region Menu Bar Callbacks
    /// <summary>
    /// The flag tells the movie whether to interrupt a running bar tween.
    /// </summary>
    public void ForceOpenMenuBar(bool overrideActiveTween = false)
    {
        _isMenuBarOpen = true;
        movie.Invoke("ForceOpenMenuBar", overrideActiveTween);
    }

    /// <summary>
    /// Closing the bar also hides the tutorial hand and menu button hand through ShowHand(0).
    /// </summary>
    public void ForceCloseMenuBar()
    {
        _isMenuBarOpen = false;
        movie.Invoke("ForceCloseMenuBar", string.Empty);
        ShowHand(0);
    }

    public void OnMenuBarClose()
    {
        _isMenuBarOpen = false;
    }

    /// <summary>
    /// Movie callback when the bar opens: releases the input lock, closes panels that would overlap
    /// it, refreshes the Quest badge and clears any delivery refusal box.
    /// </summary>
    public void OnMenuBarOpen()
    {
        SetScaleformInputLock(false);

        if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock)
        {
            CallMovieMethod("ClosePanelForMenuBar", string.Empty);

            //since a menu bar click closes the stats, 
            //we need to set hand back to the tab position as the original state hand wont correct as workflow assumes window open
            if(_infoActive)
            {
                SetCorrectHandState("info-1");
            }
            if(_statsActive)
            {
                SetCorrectHandState("stats-1");
            }
        }
        else if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            CallMovieMethod("ForceClosePopups", string.Empty);
        }

        _isMenuBarOpen = true;
        movie.Invoke("HideQuestPanel");
        movie.Invoke("SpecialHideModPanel");
        TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.openMenuBar);
        if(GoalSystem.instance != null)
        {
            SetMenuButtonIconNumber("Quest", GoalSystem.instance.NumberOfActiveGoals());
        }

        if(TutorialSystem.isComplete & DeliverySpider.instance != null && DeliverySpider.refusalMessageActive)
        {
            CloseTutorialBox();
        }
    }
    #endregion

    #region Currency Callbacks
    /// <summary>
    /// Singular only for exactly one: (1, 50) gives "Convert 1 Gem into 50 Gold?", (3, 150) gives
    /// "3 Gems"; 0 also reads "Gem".
    /// </summary>
    public void TriggerCurrencyConversion(int fromGems, int toGold)
    {
        if(movie != null)
        {
            movie.Invoke("DisplayCurrencyConversion", 
                "Convert " + fromGems + (fromGems > 1 ? " Gems" : " Gem") + " into " + toGold + " Gold?");
        }
    }

    /// <summary>
    /// Converts Tapsad.activeConversion, with gems in x and gold in y; the conversion is cleared at
    /// the end in every case, even when Tapsad.instance is missing.
    /// </summary>
    public void AttemptActiveConversion()
    {
        if(Tapsad.instance != null)
        {
            if(Tapsad.instance.hardCurrency >= Tapsad.activeConversion.x)
            {
                // Gems are spent before gold is awarded, and the gold shower of 16 is shown
                // afterwards.
                Tapsad.instance.SpendHardCurrency((int)Tapsad.activeConversion.x);
                Tapsad.instance.AwardSoftCurrency((int)Tapsad.activeConversion.y, false);
                movie.Invoke("TriggerCurrencyShower", "gold", 16);
                // A cleaning purchase that failed for lack of gold is finished now that gold was
                // converted.
                if(cleanScreenOnConversion)
                {
                    cleanScreenOnConversion = false;
                    EndCleaningActivity();
                    CallMovieMethod("CloseCleaningWindow", string.Empty);
                }
            }
            else
            {
                // Too few gems sends the player to the gold store and drops any pending cleaning.
                NotEnoughFunds();
                BackFlowHelper.didPressCurrencyButton = true;

                if(cleanScreenOnConversion)
                {
                    cleanScreenOnConversion = false;
                }
            }
        }
        Tapsad.ClearActiveConversion();
    }

    public void ClearActiveConversion()
    {
        Tapsad.ClearActiveConversion();
    }
    #endregion

    #region Main Menu Calls\Callbacks
    public void SetMainMenuObject(GFxValue sfObject)
    {
        // Hands the main menu's movie object to MainMenu so it can create its instance.
        MainMenu.CreateInstance(sfObject);
    }

    /// <summary>
    /// Full main-menu data push; spider files are loaded first because the sheet data is built from
    /// them.
    /// </summary>
    public void RequestMainMenuInit()
    {
        SpiderInfoDatabase.LoadAllSpiderFiles();
        SendSpiderSheetData();
        SendRealMoneyData();
        SendChildMode();
        SendCurrency();
        SendXP ();
        SendFacebookOptionStatus();
        SendFacebookStatus(FFFacebook.IsLoggedIn());
        SendMuteFlag();

        // Reports YES once the tutorial passes completeFirstDrop, which can happen before
        // TutorialSystem.isComplete is set.
        CallMovieMethod("IsTutorialComplete", TutorialSystem.tutorialState >= (int)TutorialSystem.TS.completeFirstDrop ? "YES" : "NO");
        CallMovieMethod("SetStoreNoAdsVisible", Player.instance.data.GetBool("HideAdverts") ? "NO" : "YES");
        if(seenWelcomeScreen) //stop the flash timeline messing this up when the welcome screen is open
        {
            movie.Invoke("SetCurrencyVisible", "YES");
            movie.Invoke("SetMenuBarVisible", "YES");
            if(TutorialSystem.isComplete && !Player.instance.data.GetBool("TruSpiderUnlocked") && BuildConfig.instance.includeTRUContent)
            {
                movie.Invoke("ShowTRUButton");
            }
            else
            {
                movie.Invoke("HideTRUButton");
            }
            SetInviteVisible(FFFacebook.IsLoggedIn());
        }
        // Buttons are rebuilt from scratch each time: Settings always, everyplay only after the
        // tutorial when the recorder is ready.
        movie.Invoke("SetCurrencyButtonEnabled", "YES");
        movie.Invoke("ClearAllMenuButtons", string.Empty);
        movie.Invoke("AddMenuButton", "Settings");
        if(TutorialSystem.isComplete && VideoRecording.instance.readyToRecord)
        {
            movie.Invoke("AddMenuButton", "everyplay");
        }
    }

    /// <summary>
    /// The advert result is ignored; the welcome screen is always shown.
    /// </summary>
    private void _PreWelcomeAdvertComplete(FFAdverts.AdDisplayResult result)
    {
        TriggerWelcomeScreen();
    }

    /// <summary>
    /// Sends "frame|title|content" from MessagesDatabase, or a placeholder triple when no message
    /// is available so the movie still gets three fields.
    /// </summary>
    public void TriggerWelcomeScreen()
    {
        Debug.Log("Need to display welcome screen, first grab a welcome message.");
        MessagesDatabase.WelcomeMessage curMessage = MessagesDatabase.GetWelcomeMessage();
        if(curMessage == null)
        {
            Debug.Log("Null message returned. send blank to avoid crash");
            CallMovieMethod("TriggerWelcomeScreen", "normal|title|content");
        }
        else
        {
            Debug.Log("Message selected: \nFrame: " + curMessage.frame + "\nTitle: " + curMessage.title + "\nContent: " + curMessage.content);
            CallMovieMethod("TriggerWelcomeScreen", curMessage.frame + "|" + curMessage.title + "|" + curMessage.content);
        }
        movie.Invoke("SetDebugMode", new object[]{true, !BuildConfig.instance.useSandboxPurchases});
    }

    /// <summary>
    /// Rebuilds the main menu after a return: the gold store path gets Back and Settings, the
    /// spider store path gets Settings and clears the return scene; an Unknown result skips opening
    /// the store but the buttons are still rebuilt.
    /// </summary>
    public void FinishReturnToMainMenuSetup(FFAdverts.AdDisplayResult result)
    {
        movie.Invoke("ClearAllMenuButtons", string.Empty);

        if(BackFlowHelper.isGoldStore || BackFlowHelper.didPressCurrencyButton)
        {
            if(result != FFAdverts.AdDisplayResult.Unknown)
            {
                CallMovieMethod("OpenParchmentStore", "Gold");
            }
            movie.Invoke("AddMenuButton", "Back");
            movie.Invoke("AddMenuButton", "Settings");
        }
        else
        {
            if(result != FFAdverts.AdDisplayResult.Unknown)
            {
                CallMovieMethod("OpenParchmentStore", "Spiders");
            }
            movie.Invoke("AddMenuButton", "Settings");
            BackFlowHelper.returnScene = string.Empty;
        }

        if(TutorialSystem.isComplete && VideoRecording.instance.readyToRecord)
        {
            movie.Invoke("AddMenuButton", "everyplay");
        }

        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.goToQuests)
        {
            movie.Invoke("AddMenuButton", "Quest");
        }
    }

    public void SetHighQuality(bool useHighQuality)
    {
        // Stored override is 2 for high quality and 1 otherwise.
        Player.instance.data.SetData("QualityOverride", useHighQuality ? 2 : 1);
    }

    /// <summary>
    /// Sets up the spider store tab: buttons, music, scroll to a just-unlocked ToySpider, and a
    /// level correction for the second-spider tutorial goal.
    /// </summary>
    public void OnOpenSpiderStore()
    {
        movie.Invoke("SetCurrencyButtonEnabled", "YES");
        movie.Invoke("ClearAllMenuButtons", string.Empty);
        movie.Invoke("AddMenuButton", "Settings");
        movie.Invoke("AddMenuButton", "googlePlay");
        if(TutorialSystem.isComplete && VideoRecording.instance.readyToRecord)
        {
            movie.Invoke("AddMenuButton", "everyplay");
        }
        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.goToQuests)
        {
            movie.Invoke("AddMenuButton", "Quest");
        }
        if(TRUScannerUI.didJustUnlockTRUSpider)
        {
            // The scroll to the ToySpider happens once; the unlock flag is cleared straight after.
            CallMovieMethod("SetSpiderMenuScroll", "ToySpider");
            TRUScannerUI.didJustUnlockTRUSpider = false;
        }

        BackFlowHelper.isGoldStore = false;
        BackgroundMusicManager.ChangeTrack("UISpiderShop");

        // Gives exactly XPTotalForLevel(3) minus the current XP, lifting the player to the level-3
        // total, then resends and saves the spider sheet.
        if(GoalSystem.instance.GoalIsActiveByGoalID("TUT-BuySecondSpider") && Player.instance.currentXPLevel < 3)
        {
            Debug.LogWarning("Correcting level error, leveling user to level 3");
            Player.instance.GiveXP(Player.instance.XPTotalForLevel(3) - Player.instance.currentXP);
            SendSpiderSheetData();
            GameDataController.SaveAllUserData(false);
        }

        MainMenu.instance.TriggerVideoButton(true);
    }
    
    /// <summary>
    /// Sets up the gold store: the currency button is disabled since the player is already there,
    /// Back is added, and sales data is polled.
    /// </summary>
    public void OnOpenGoldStore()
    {
        ForceCloseMenuBar();

        movie.Invoke("SetCurrencyButtonEnabled", "NO");
        movie.Invoke("ClearAllMenuButtons", string.Empty);
        movie.Invoke("AddMenuButton", "Back");
        movie.Invoke("AddMenuButton", "Settings");
        movie.Invoke("AddMenuButton", "googlePlay");
        if(TutorialSystem.isComplete && VideoRecording.instance.readyToRecord)
        {
            movie.Invoke("AddMenuButton", "everyplay");
        }
        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.goToQuests)
        {
            movie.Invoke("AddMenuButton", "Quest");
        }
        // During the greetMerchant steps the store scrolls to "Gold_1".
        if(!TutorialSystem.isComplete && TutorialSystem.tutorialState >= (int)TutorialSystem.TS.greetMerchant &&
            TutorialSystem.tutorialState <= (int)TutorialSystem.TS.greetMerchant2)
        {
            CallMovieMethod("SetStoreMenuScroll", "Gold_1");
        }
        BackFlowHelper.isGoldStore = true;
        BackgroundMusicManager.ChangeTrack("UIRealMoneyShop");
        SalesController.Instance.PollForSalesData();

        MainMenu.instance.TriggerVideoButton(true);
    }

    /// <summary>
    /// If saved data says the tutorial is complete, the runtime flag is forced true and players
    /// below level 5 get the completion run again, with XP requirements and the store refreshed.
    /// </summary>
    public void WelcomeScreenComplete()
    {
        seenWelcomeScreen = true;
        TutorialSystem.seenWelcome = true;
        BackgroundMusicManager.ChangeTrack("UISpiderShop");
        if(Player.instance.data.GetBool("TutorialComplete"))
        {
            if(!TutorialSystem.isComplete)
            {
                TutorialSystem.isComplete = true;
            }
            if(Player.instance.currentXPLevel < 5)
            {
                Debug.Log("Completing tutorial from welcome screen dismiss");
                TutorialSystem.instance.TutorialComplete();
                SpiderInfoDatabase.UpdateXPRequirements();
                SendSpiderSheetData();
                CallMovieMethod("RefreshSpiderStore", string.Empty);
            }
        }
        PostWelcomeScreenPopups();
    }

    /// <summary>
    /// Moving the launch tick 30 seconds earlier makes ForceSaleAdvert false from now on: 10 s
    /// after launch the elapsed time becomes 40 s, past the 30 s window.
    /// </summary>
    public void AdvertScreenClosed()
    {
        RSPCore.launchTick -= 300000000;//300000000 is 30 seconds from the launch tick. allows the load time to not eat the timer
        PostWelcomeScreenPopups();
        MainMenu.instance.TriggerVideoButton(true);
    }

    /// <summary>
    /// Chooses one post-welcome step by priority: daily prize game, then a forced sale advert,
    /// otherwise the rate prompt, store opening, TRU and invite buttons, bars and the Crate button.
    /// </summary>
    public void PostWelcomeScreenPopups()
    {
        if(Player.instance.data.GetBool("CanPlayPrizeGame"))
        {
            TriggerDailyPrizeGame();
        }
        else if(ForceSaleAdvert())
        {
            RSPCore.launchTick -= 300000000;//300000000 is 30 seconds from the launch tick. allows the load time to not eat the timer
            MessagesDatabase.TriggerAdvert();
        }
        else
        {
            if(RSPCore.instance.triggerRateMsg)
            {
                RateThisApp.OpenOrResume("RATE_APP_STORE_ID");
                RSPCore.instance.triggerRateMsg = false;
            }

            // The active advert is cleared so a later AdvertPurchaseRequested can't act on an old
            // one.
            MessagesDatabase.activeAdvert = null;

            if(BackFlowHelper.isGoldStore || BackFlowHelper.didPressCurrencyButton)
            {
                CallMovieMethod("OpenParchmentStore", "Gold");
            }
            else
            {
                CallMovieMethod("OpenParchmentStore", "Spiders");
            }

            if(TutorialSystem.isComplete && !Player.instance.data.GetBool("TruSpiderUnlocked") && BuildConfig.instance.includeTRUContent)
            {
                movie.Invoke("ShowTRUButton");
            }
            else
            {
                movie.Invoke("HideTRUButton");
            }
            SetInviteVisible(FFFacebook.IsLoggedIn());
            ShowMenuAndCurrency();
            CallMovieMethod("AddMenuBarButton", "Crate");
        }
    }

    /// <summary>
    /// True only within 30 seconds (300,000,000 ticks) of RSPCore.launchTick and while at least one
    /// sale is active.
    /// </summary>
    public bool ForceSaleAdvert()
    {
        return System.DateTime.Now.Ticks - RSPCore.launchTick < 300000000 && SalesController.GetActiveSaleCount() > 0;
    }

    /// <summary>
    /// Stores the child mode flag and logs an analytics event for the new value.
    /// </summary>
    public void SetChildLock(bool value)
    {
        Debug.LogWarning("SetChildLock called with value: " + value);
        if(value)
        {
            Player.instance.data.SetData("ChildMode", true);
            if(RSPCore.useAnalytics)
            {
                FFFlurry.LogEvent("ChildMode On");
            }
        }
        else
        {
            Player.instance.data.SetData("ChildMode", false);
            if(RSPCore.useAnalytics)
            {
                FFFlurry.LogEvent("ChildMode Off");
            }
        }
    }

    public void SendStoreStuff ()
    {
    }

    public void SendPhobiaIsInstalled()
    {
        // Reports to the sub-menu whether the URL scheme checked by DetectIfAnotherAppIsInstalled
        // is available, as YES or NO.
        CallMovieMethod("SetPhobiaIsInstalled", 
            DetectIfAnotherAppIsInstalled.CheckIfAppInstalled("fbYOUR_FACEBOOK_APP_ID://") ? "YES" : "NO");
    }

    /// <summary>
    /// Requests are ignored while the curtains are closing, so the spider applied in
    /// OnTransitionInEnd can't change mid-close.
    /// </summary>
    public void SetSpider ( string name )
    {
        Debug.Log("Set Spider called with spider: " + name);
        if(!RSPCore.curtainsClosing)
        {
            _spiderToLoadOnTransition = name;
        }
    }
    
    public void SendSpiderSheetData()
    {
        //Force the first spider purchased during the tutorial
        if(TutorialSystem.tutorialState < (int)TutorialSystem.TS.brokenSpiderRequest0)
        {
            SpiderInfoDatabase.SetSpiderLockState(SpiderInfoDatabase.firstSpiderSpecies, 
                SpiderInfoDatabase.SpiderLockState.Purchased.ToString());
        }

        string spiderData = SpiderInfoDatabase.GetMainMenuSpiderData();
        string newUnlocks = SpiderInfoDatabase.GetNewUnlocksString();
        // New unlocks are highlighted before the data arrives and their flags are cleared after,
        // so each unlock is highlighted in one send only.
        CallMovieMethod("HighlightNewSpiders", newUnlocks);
        CallMovieMethod("PopulateSpiderData", spiderData);
        SpiderInfoDatabase.ClearNewlyUnlockedFlags();
    }

    public void SendRealMoneyData()
    {
        // Store data is processed before the string is built from it.
        StoreHelper.ProcessAppStoreData();
        string realMoneyData = StoreHelper.GetStoreString();
        CallMovieMethod("PopulateRealMoneyData", realMoneyData);
    }

    public void WatchVideoAd()
    {
        RSPCore.instance.enableVideoReward = true;
    }

    public void SendDeviceTiltXYZ ()
    {
        if(!isTransitionUnderway)
        {
            // Sends gravity as "x|y|z" from the gyroscope.
            CallMovieMethod("ReceiveDeviceTilt", 
                Input.gyro.gravity.x + "|" + Input.gyro.gravity.y + "|" + Input.gyro.gravity.z);
        }
    }

    public void SetVideoForGoldEnabled(bool enabled) {}

    public void SetResetEnabled(bool enabled)
    {
        CallMovieMethod("SetResetEnabled", enabled ? "YES" : "NO");
    }

    public void MakeStorePurchase(string itemID, bool fromAdvert)
    {
        // The ProPack can't be bought until the tutorial is complete.
        if(itemID.Equals("ProPack") && !TutorialSystem.isComplete)
        {
            GeneralPopup("Item Locked", "You must complete the tutorial before you can purchase this item.");
        }
        else
        {
            StoreHelper.wasAdvertTriggered = fromAdvert;
            Debug.Log("Make store purchase called: " + itemID + ", checking if item is on sale.");
            SalesController.SaleEvent saleData = SalesController.GetSaleData(itemID);
            // With an active sale the purchase uses the item id prefixed with "Discount", so
            // "Gold_1" becomes "DiscountGold_1".
            if(saleData != null && saleData.IsSaleActive())
            {
                Debug.Log("Active sale found for item, purchasing discount item.");
                StoreHelper.PurchaseMade("Discount" + itemID);
            }
            else
            {
                Debug.Log("No active sale for that item, purchasing full price");
                StoreHelper.PurchaseMade(itemID);
            }
        }
    }

    public void IAPRecieptCallback(FFInAppPurchase.StoreItem item)
    {
        Debug.Log("IAPReceiptCallback called for item: " + (item != null ? item.name : "null"));
        long currentTick = System.DateTime.Now.Ticks;

        //had a situation with multiple IAP callbacks called, triggered a second item to be stored, bad.
        if(TEMPORARY_IAP_TICK_FIX == -1 || currentTick - TEMPORARY_IAP_TICK_FIX > IAP_DELAY_TICKS)
        {
            Debug.Log("Tick delay good.");
            if(item != null)
            {
                StoreHelper.IAPCallback(item.id);
            }
            else
            {
                Debug.Log("Item is null");
            }
        }
        else
        {
            Debug.Log("Bad timer for the IAP tick delay");
        }

        TEMPORARY_IAP_TICK_FIX = currentTick;

        iapLock = false;
    }

    public void RequestFacebookOptionsStatus()
    {
        SendFacebookOptionStatus();
    }

    public void SetSpiderLockState(string message)
    {
        // The message is "species|state"; at least two parts are needed.
        string[] data = message.Split(new char[]{'|'});
        SpiderInfoDatabase.SetSpiderLockState(data[0], data[1]);
    }
    
	/// <summary>
	/// Reads spiderName, spiderPrice and premium from the movie object, charges gems for premium
	/// and coins otherwise, and on success queues the spider and opens the unlock scene, or defers
	/// that to the goal popup when popups are queued.
	/// </summary>
	public void TryPurchaseSpider (GFxValue obj)
	{
        if(!RSPCore.curtainsClosing)
        {
            string spider = string.Empty;
            int price = -1;
            
            GFxValue mem = null;
            mem = obj.GetMember("spiderName");
            spider = mem.GetString();
            mem = obj.GetMember("spiderPrice");
            // The price arrives as a string; int.Parse throws if it isn't a whole number.
            price = int.Parse(mem.GetString());
            bool isPremium = obj.GetMember("premium").GetBool();
            bool purchased = false;

            // The -1 start value means a price of 0 is still accepted.
            if(!string.IsNullOrEmpty(spider) && price > -1)
            {
                Debug.Log("Purchase request for spider: " + spider + " priced at: " + price);
                if(isPremium)
                {
                    if(SpendGems(price))
                    {
                        _InternalPurchaseSpider(spider);

                        obj.Invoke("SetAsPurchased");
                        purchased = true;
                        SpidersAchievements.UnlockAchievement("BuyPremium");
                    }
                }
                else
                {
                    if(SpendCoins(price))
                    {
                        // For the second tutorial spider the tutorial box is closed before
                        // purchase and a saved flag records the purchase afterwards.
                        if(spider.Equals(SpiderInfoDatabase.secondSpiderSpecies, System.StringComparison.OrdinalIgnoreCase)) // if second spider
                        {
                            CloseTutorialBox();
                        }
                        _InternalPurchaseSpider(spider);

                        if(spider.Equals(SpiderInfoDatabase.secondSpiderSpecies, System.StringComparison.OrdinalIgnoreCase))
                        {
                            Player.instance.data.SetData("HasPurchasedSecondTutSpider", true);
                        }
                        obj.Invoke("SetAsPurchased");
                        purchased = true;
                    }
                }

                if(purchased)
                {
                    if(RSPCore.useAnalytics)
                    {
                        FFFlurry.LogEventWithParameters("Spider Purchased", new Dictionary<string, string>{{"Species", spider}});
                    }

                    SetSpider(spider);

                    // With popups queued, LoadSpiderUnlock is stored and PopupClosed loads the
                    // scene when the goal or level-up popup closes.
                    if(PopupManager.PopupsQueued())
                    {
                        goalDismissAction = ActionOnGoalDismiss.LoadSpiderUnlock;
                    }
                    else
                    {
                        LoadLevelByName("SpiderUnlock", false);
                    }
                }
            }
        }
	}

    /// <summary>
    /// BUY_SPIDER progress counts every non-premium spider but premium ones only after the
    /// tutorial; the spider is marked Purchased and the owned count incremented in every case.
    /// </summary>
    public void _InternalPurchaseSpider(string spider)
    {
        if(!SpiderInfoDatabase.IsSpiderPremium(spider) || TutorialSystem.isComplete)
        {
            GoalSystem.instance.ModifyObjectiveValue("BUY_SPIDER", 1);

            // Completing the second-spider goal before buySecondCrate0 jumps the tutorial to the
            // second spider.
            if(GoalSystem.instance.GoalIsComplete("Spend coins to unlock the next crate and become the proud owner of a second spider.") && TutorialSystem.tutorialState < (int)TutorialSystem.TS.buySecondCrate0)
            {
                TutorialSystem.instance.JumpToSpider2();
            }
        }

        SpiderInfoDatabase.SetSpiderLockState(spider, SpiderInfoDatabase.SpiderLockState.Purchased.ToString());
        Player.Stats.IncrementSpidersOwned(1);
    }

	/// <summary>
	/// Adds warning tabs for happiness and health at or below the attribute warning threshold, only
	/// for spiders whose lock state is Unlocked.
	/// </summary>
	public void RequestTabStatus ( GFxValue obj )
	{
        string spider = string.Empty;
        
		GFxValue mem = null;
        mem = obj.GetMember("spiderName");
        spider = mem.GetString();
        
        if(!string.IsNullOrEmpty(spider))
        {
            SpiderInfoDatabase.SpiderUnlockData unlockData = SpiderInfoDatabase.GetUnlockedData(spider);
            if(unlockData != null && unlockData.lockState == SpiderInfoDatabase.SpiderLockState.Unlocked)
            {
                float val = unlockData.GetCurrentHappiness();
                if(val <= SpiderInfoDatabase.ATTRIBUTE_WARNING_THRESHOLD)
                {
                    obj.Invoke("AddAttributeTab", "happiness");
                }
                val = unlockData.GetCurrentHealth();
                if(val <= SpiderInfoDatabase.ATTRIBUTE_WARNING_THRESHOLD)
                {
                    obj.Invoke("AddAttributeTab", "health");
                }
            }
        }
	}

    /// <summary>
    /// Adds 1000 XP and refreshes the spider store only when that crossed a level while on the main
    /// menu.
    /// </summary>
    public void DebugBoostXP()
    {
        int startLevel = Player.instance.currentXPLevel;
        Player.instance.GiveXP(1000);
        if(Player.instance.currentXPLevel > startLevel && RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            ResetSpiderStore();
        }
    }

    public void DebugBoostGems()
    {
        Tapsad.instance.AwardHardCurrency(50, true);
        Tapsad.instance.AwardSoftCurrency(500, false);
        SendCurrency();
    }

    public void DebugBoostLevel()
    {
        // Gives exactly the XP still needed for the next level.
        Player.instance.GiveXP(Player.instance.XPToNextLevel());
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            ResetSpiderStore();
        }
    }

    /// <summary>
    /// Reloads spider files before resending, so the store shows current lock states.
    /// </summary>
    public void ResetSpiderStore()
    {
        SpiderInfoDatabase.LoadAllSpiderFiles();
        SendSpiderSheetData();
        CallMovieMethod("RefreshSpiderStore", string.Empty);
    }

    public void ConfirmDoublerPurchase()
    {
        CallMovieMethod("ConfirmDoublerPurchase", string.Empty);
        SendCurrency();
    }

    public void ConfirmProPackPurchase()
    {
        SendSpiderSheetData();
        CallMovieMethod("ConfirmProPackPurchase", string.Empty);
    }

    /// <summary>
    /// Spends gems to move a spider to Available ahead of its level; analytics records the gap, for
    /// example unlock level 8 at level 5 gives 3.
    /// </summary>
    public void PurchaseEarlyUnlock(GFxValue obj)
    {
        if(!RSPCore.curtainsClosing)
        {
            string spider = string.Empty;
            int price = -1;

            GFxValue mem = null;
            mem = obj.GetMember("spiderName");
            spider = mem.GetString();
            mem = obj.GetMember("earlyPrice");
            price = int.Parse(mem.GetString());

            if(!string.IsNullOrEmpty(spider) && price > -1)
            {
                Debug.Log("EarlyUnlock request for spider: " + spider + " priced at: " + price + " gems");
                if(SpendGems(price))
                {
                    // Available, not Purchased: the spider still has to be bought afterwards.
                    SpiderInfoDatabase.SetSpiderLockState(spider, SpiderInfoDatabase.SpiderLockState.Available.ToString());
                    if(RSPCore.useAnalytics)
                    {
                        SpiderInfoDatabase.SpiderUnlockData unlockData = SpiderInfoDatabase.GetUnlockedData(spider);
                        int levelGap = unlockData.unlockLevel - Player.instance.currentXPLevel;
                        FFFlurry.LogEventWithParameters("Spider Early Unlock", new Dictionary<string, string>{{"Species", spider}, {"LevelGap", levelGap.ToString()}});
                        Debug.Log("Early unlocking a spider with a level gap of " + levelGap);
                    }
                    obj.Invoke("EarlyUnlockSuccess");
                }
            }
        }
    }

    //Facebook option callbacks
    private void _DelayedFBLogin()
    {
    }

    public void RestorePurchases()
    {
        FFAndroidIAP.instance.RestorePurchases();
    }

    public void PurchaseAllSpiders()
    {
        SpiderInfoDatabase.PurchaseAllSpiders();
        LoadLevelByName("mainMenu", false);
    }

    public void UnlockAllSpiders()
    {
        SpiderInfoDatabase.UnlockAllSpiders();
        LoadLevelByName("mainMenu", false);
    }

    public void LockAllPostTutorialSpiders()
    {
        SpiderInfoDatabase.LockAllPostTutorialSpiders();
        SendSpiderSheetData();
    }

    public void SetOptionsPanel(GFxValue popup, bool everplayVariant)
    {
        OptionsPanel.SetScaleformObject(popup, everplayVariant);
    }

    public void OptionsPanelClosed()
    {
        OptionsPanel.ClearOptionsReference();
    }

    public void RequestMainSettings()
    {
        OptionsPanel.RequestMainSettings();
    }

    /// <summary>
    /// Shows a video advert; the reward is granted in _VideoForCoinsComplete.
    /// </summary>
    public void VideoForGoldButtonPressed()
    {
        Debug.LogWarning("User pressed the Video for coins button on the menu");
        VelreLorAdverts.DisplayVideoAdvert(_VideoForCoinsComplete);
    }

    /// <summary>
    /// Only Complete grants the reward and Failed shows a popup; any other result does nothing.
    /// </summary>
    private void _VideoForCoinsComplete(FFAdverts.AdDisplayResult result)
    {
        if(result == FFAdverts.AdDisplayResult.Complete)
        {
            FFFlurry.LogEvent("AdvertForGold");
            Tapsad.instance.AwardSoftCurrency(FFAdverts.instance.videoRewardValue, true);
            PopupManager.instance.TriggerGoldPop(FFAdverts.instance.videoRewardValue, "THANKS!");
        }
        else if(result == FFAdverts.AdDisplayResult.Failed)
        {
            FFFlurry.LogEvent("AdvertForGold-Failed");
            GeneralPopup("No Videos", "Sorry, there aren't any videos available right now. Try again later.");
        }
    }
    #endregion

    #region Spider Unlock Specific
    /// <summary>
    /// Prepares the unlock scene: info data, bars hidden before introInfo0, name plank, crate state
    /// and food data.
    /// </summary>
    public void RequestSpiderUnlockInit ()
    {
        RequestActiveUnlockedInfo();
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            if(TutorialSystem.tutorialState < (int)TutorialSystem.TS.introInfo0)
            {
                HideMenuAndCurrency();
            }
            else
            {
                ShowMenuAndCurrency();
            }
        }
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            CallMovieMethod("SetSpiderName", SpiderInfoDatabase.activeUnlockData.GetDisplayName());
        }
        SendIsSpiderInCrate();
        SendFood();
        movie.Invoke("SetCurrencyButtonEnabled", "YES");
    }

    public void HideNamePlank ()
    {
        CallMovieMethod("HidePlank", string.Empty);
    }

    /// <summary>
    /// Appends a menu button at the end of the bar.
    /// </summary>
    public void ShowAnUnlockButton (string buttToShow)
    {
        movie.Invoke("AddMenuButton", buttToShow);
    }

    /// <summary>
    /// Inserts a menu button at the given index.
    /// </summary>
    public void ShowAnUnlockButton(string buttToShow, int pos)
    {
        movie.Invoke("AddMenuButtonAtIndex", buttToShow, pos);
    }

    public void StopMenuButtonGlow()
    {
        if(movie != null)
        {
            movie.Invoke("StopMenuButtonGlow");
        }
    }

    public void SetMenuButtonGlow(string buttToGlow)
    {
        movie.Invoke("SetMenuButtonGlow", buttToGlow);
    }

    /// <summary>
    /// Rebuilds the unlock scene buttons in a fixed order, each appearing once the tutorial reaches
    /// its step: Back, Quest, Info, Food, Stats, AR and Camera.
    /// </summary>
    public void ShowUnlockButtons()
    {
        CallMovieMethod("ShowUnlockButtons", null);
        movie.Invoke("ClearAllMenuButtons", new string[]{string.Empty});

        movie.Invoke("AddMenuButton", new object[]{"Back"});

        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.goToQuests)
        {
            movie.Invoke("AddMenuButton", new object[]{"Quest"});
        }
        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.gotoInfo0)
        {
            movie.Invoke("AddMenuButton", new object[]{"Info"});
        }
        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.gotoOpenFood)
        {
            movie.Invoke("AddMenuButton", new object[]{"Food"});
        }
        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.openIntroStats0)
        {
            movie.Invoke("AddMenuButton", new object[]{"Stats"});
        }
        bool isSecondSpider = SpiderInfoDatabase.IsSecondSpider();
        // AR needs the bridgeToAR step and either a finished tutorial or the second spider; for
        // the second spider it also waits until no molting timer runs.
        if((TutorialSystem.isComplete || isSecondSpider) && TutorialSystem.tutorialState >= (int)TutorialSystem.TS.bridgeToAR)
        {
            if(!isSecondSpider || SpiderInfoDatabase.activeUnlockData.moltingTimer == null)
            {
                movie.Invoke("AddMenuButton", new object[]{"AR"});
            }
        }
        if(TutorialSystem.isComplete)
        {
            movie.Invoke("AddMenuButton", new object[]{"Camera"});
        }
        SetMenuButtonIconNumber("Quest", GoalSystem.instance.NumberOfActiveGoals());
        // Only the Stats badge number is refreshed here; the alert list isn't sent.
        _SendStatsAlerts(true);
    }

    public void ShowNamePlank ()
    {
        CallMovieMethod("ShowPlank", null);
    }

    public void RequestPlankState()
    {
        SendIsSpiderInCrate();
    }

    /// <summary>
    /// The plank shows the spider as still in its crate on first play or first delivery, sent as
    /// "NO"; otherwise "YES".
    /// </summary>
    public void SendIsSpiderInCrate()
    {
        bool active = Player.instance.isFirstTimePlaying;
        if(!active && SpiderInfoDatabase.activeUnlockData != null)
        {
            active = SpiderInfoDatabase.activeUnlockData.firstTimeDelivery;
        }
        CallMovieMethod("SetPlank", active ? "NO" : "YES");
    }

    /// <summary>
    /// Ignores taps during the cooldown; discValue names the info piece, and the cooldown restarts
    /// after every accepted tap even when the coin spend fails.
    /// </summary>
    public void PurchaseSpiderInformation(GFxValue obj)
    {
        if(_infoPurchaseDelay <= 0)
        {
            string discProp = obj.GetMember("discValue").GetString();
            if(SpiderInfoDatabase.activeUnlockData != null && SpendCoins(SpiderInfoDatabase.activeUnlockData.infoCost))
            {
                obj.Invoke("PurchaseSuccess");
                SpiderInfoDatabase.UnlockInformation(discProp);
                SetCorrectHandState("info0");
            }
            _infoPurchaseDelay = 0.35f;
        }
    }
    
    /// <summary>
    /// Sends "cost|reward|habitat|latin|temperament|size|origin|species|name", each info piece as
    /// "YES:0" or "NO:0", for example "25|NO|YES:0|NO:0|NO:0|NO:0|NO:0|species|name"; nothing is
    /// sent without an active spider.
    /// </summary>
    public void RequestActiveUnlockedInfo()
    {
        SpiderInfoDatabase.SpiderUnlockData activeSpider = SpiderInfoDatabase.activeUnlockData;
        if(activeSpider == null)
        {
            return;
        }

        string properties = activeSpider.infoCost + "|" + 
            (activeSpider.hasCollectedReward ? "YES" : "NO") + "|";
        properties += (activeSpider.unlockedInfo.Contains("habitat") ? "YES" : "NO") + ":" + 0 + "|";
        properties += (activeSpider.unlockedInfo.Contains("latin") ? "YES" : "NO") + ":" + 0 + "|";
        properties += (activeSpider.unlockedInfo.Contains("temperament") ? "YES" : "NO") + ":" + 0 + "|";
        properties += (activeSpider.unlockedInfo.Contains("size") ? "YES" : "NO") + ":" + 0 + "|";
        properties += (activeSpider.unlockedInfo.Contains("origin") ? "YES" : "NO") + ":" + 0 + "|";
        properties += activeSpider.spider + "|" + activeSpider.GetDisplayName();
        CallMovieMethod("ReceiveThisSpiderUnlockData", properties);

        // The six colours go in a second message in the order info, habitat, origin, latin, size,
        // temperament.
        string colourString;
        colourString = SpiderInfoDatabase.activeSpiderInfo.infoColour + "|" +
            SpiderInfoDatabase.activeSpiderInfo.habitatColour + "|" +
            SpiderInfoDatabase.activeSpiderInfo.originColour + "|" +
            SpiderInfoDatabase.activeSpiderInfo.latinColour + "|" +
            SpiderInfoDatabase.activeSpiderInfo.sizeColour + "|" +
            SpiderInfoDatabase.activeSpiderInfo.temperamentColour;
        CallMovieMethod("SetColours", colourString);
    }

    /// <summary>
    /// Marks the reward collected before granting the XP.
    /// </summary>
    public void RewardForFullInfoUnlock ()
    {
        if(SpiderInfoDatabase.activeSpiderInfo != null)
        {
            SpiderInfoDatabase.MarkActiveRewardCollected();
            Player.instance.GiveXP(SpiderInfoDatabase.activeSpiderInfo.infoUnlockReward);
        }
    }

	/// <summary>
	/// Reads foodType and cost, floors the cost and, when coins are spent, closes the drawer and
	/// starts dragging the food into the scene.
	/// </summary>
	public void TryPurchaseFood (GFxValue obj)
	{
        GFxValue mem = null;
        mem = obj.GetMember("foodType");
        string foodString = mem.GetString();
        mem = obj.GetMember("cost");
        int amount = Mathf.FloorToInt((float)mem.GetUInt());

        Debug.Log("Attempting purchase of food: " + foodString + " for cost: " + amount);
        // A cost of 0 is treated as missing and only logged.
        if(amount > 0)
        {
            if(SpendCoins(amount))
            {
                CallMovieMethod("ClosePanelForMenuBar", string.Empty);
                CrateDeliveryController.instance.StartFoodDrag(foodString);
                if(!TutorialSystem.isComplete)
                {
                    ShowHand(0);
                }
                SetScaleformInputLock(false);
                DidConsumeInput();
                SetCorrectHandState("food-1");
            }
        }
        else
        {
            Debug.Log("Unable to locate cost for food: " + foodString);
        }
	}

    /// <summary>
    /// Spends gems to unlock a food early, refusing foods marked force-locked; analytics logs the
    /// level gap, or only the type when the food has no unlock level for this species (-1).
    /// </summary>
    public void EarlyUnlockFood(GFxValue obj)
    {
        GFxValue mem = null;
        mem = obj.GetMember("foodType");
        string foodString = mem.GetString();
        mem = obj.GetMember("earlyCost");
        int gemCost = Mathf.FloorToInt((float)mem.GetUInt());

        Debug.Log("Attempting early unlock of food: " + foodString + " for cost: " + gemCost);
        if(gemCost > 0 && !FoodDatabase.IsFoodForceLocked(foodString))
        {
            if(SpendGems(gemCost))
            {
                if(RSPCore.useAnalytics)
                {
                    FoodDatabase.Food foodData = FoodDatabase.GetFood(foodString);
                    int levelGap = foodData.GetUnlockLevelForSpider(SpiderInfoDatabase.activeSpiderSpecies);
                    if(levelGap == -1)
                    {
                        FFFlurry.LogEventWithParameters("Food Early Unlock", new Dictionary<string, string>{{"Type", foodString}});
                    }
                    else
                    {
                        levelGap -= Player.instance.currentXPLevel;
                        FFFlurry.LogEventWithParameters("Food Early Unlock", new Dictionary<string, string>{{"Type", foodString}, {"LevelGap", levelGap.ToString()}});   
                    }
                    Debug.Log("Unlocking food " + levelGap + " level early.");
                }
                obj.Invoke("SetAsUnlocked");
                // The early unlock is recorded on the active spider, the food data resent, and the
                // first goal for clearing that food activated.
                SpiderInfoDatabase.activeUnlockData.NoteEarlyFoodUnlock(foodString);
                SendFood();
                GoalSystem.instance.ActivateFirstGoalWithObjectiveName("CLEAR_" + foodString, 0);
            }
        }
        else
        {
            Debug.Log("Unable to locate earlyCost for food: " + foodString);
        }
    }

    //this is here because it is called from outside the scene, through the swc
    public void SendFood()
    {
        // Food data is built for the active spider species as JSON.
        string foodJSON = FoodDatabase.GetFoodForSpider(SpiderInfoDatabase.activeSpiderSpecies);

        Debug.Log("Sending flash food data: " + foodJSON);
        CallMovieMethod("SetFoodData", foodJSON);
    }

    /// <summary>
    /// Stops the delivery spider from reacting to taps, if one exists in the scene.
    /// </summary>
    public void DisableTapInteraction()
    {
        DeliverySpider del = GameObject.FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;
        if(del != null)
        {
            del.allowInteraction = false;
        }
    }

    public void EnableTapInteraction()
    {
        DeliverySpider del = GameObject.FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;
        if(del != null)
        {
            del.allowInteraction = true;
        }
    }

    public void SendHappiness()
    {
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            // Percentages are floored: 0.756 becomes "75".
            CallMovieMethod("SetHappiness", 
                Mathf.FloorToInt(SpiderInfoDatabase.activeUnlockData.GetCurrentHappiness() * 100).ToString());
        }
    }

    public void SendHealth()
    {
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            CallMovieMethod("SetHealth", 
                Mathf.FloorToInt(SpiderInfoDatabase.activeUnlockData.GetCurrentHealth() * 100).ToString());
        }
    }

    public void SetEatingTimer(string timeString, float completion, int cost)
    {
        _activeTimerCost = cost;
        // Sends "label|time|remaining%|cost"; completion 0.25 becomes FloatToPercent(0.75), so 75.
        CallMovieMethod("SetTimer", "Feeding: |" + timeString + "|" + FloatToPercent(1f - completion) + "|" + cost);
    }

    public void SetMoltingTimer (string timeString, float completion, int cost)
    {
        _activeTimerCost = cost;
        CallMovieMethod("SetTimer", "Molting: |" + timeString + "|" + FloatToPercent(1f - completion) + "|" + cost);
    }

    public void EndTimer ()
    {
        CallMovieMethod("FinishTimer", string.Empty);
    }

    /// <summary>
    /// An eating timer takes precedence over a molting timer; the charge is the cost cached from
    /// the last timer message.
    /// </summary>
    public void BuyActiveTimer(GFxValue obj)
    {
        Debug.Log("Timer purchase requested.");
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            if(SpiderInfoDatabase.activeUnlockData.eatingTimer != null)
            {
                if(SpendGems(_activeTimerCost))
                {
                    SendCurrency();
                    SpiderInfoDatabase.activeUnlockData.ForceCompleteEatingTimer();
                    if(RSPCore.useAnalytics)
                    {
                        FFFlurry.LogEvent("Accelerated Eating");
                    }
                    obj.Invoke("PurchaseSuccess");
                }
            }
            else if(SpiderInfoDatabase.activeUnlockData.moltingTimer != null)
            {
                if(SpendGems(_activeTimerCost))
                {
                    SendCurrency();
                    SpiderInfoDatabase.activeUnlockData.moltingTimer.ForceCountdownComplete();
                    if(RSPCore.useAnalytics)
                    {
                        FFFlurry.LogEventWithParameters("Accelerated Eating", new Dictionary<string, string>{{"Spider", SpiderInfoDatabase.activeSpiderSpecies}});
                    }
                    CloseTutorialBox();
                    obj.Invoke("PurchaseSuccess");
                }
            }
        }
    }

    public void RequestHabitatData(GFxValue obj)
    {
        // The frame label is lowercased and trimmed before sending.
        string frameVal = SpiderInfoDatabase.activeSpiderInfo.habitatImage.ToLower().Trim();
        Debug.Log("Sending frame val: " + frameVal + "(length:" + frameVal.Length + ")");
        obj.Invoke("SetHabitatData", 
            SpiderInfoDatabase.activeSpiderInfo.habitatMain, 
            SpiderInfoDatabase.activeSpiderInfo.habitatDetail,
            frameVal,
            SpiderInfoDatabase.activeSpiderSpecies);

        _InfoTabSwapHideTutorialBox();
    }

    public void RequestOriginData(GFxValue obj)
    {
        // The origin detail must be two integers separated by a comma, for example "3,7";
        // int.Parse throws otherwise.
        string[] dataSplit = SpiderInfoDatabase.activeSpiderInfo.originDetail.Split(new char[]{','});
        obj.Invoke("SetOriginData", 
            SpiderInfoDatabase.activeSpiderInfo.originMain, 
            SpiderInfoDatabase.activeSpiderInfo.originText,
            int.Parse(dataSplit[0]),
            int.Parse(dataSplit[1]),
            SpiderInfoDatabase.activeSpiderSpecies);

        _InfoTabSwapHideTutorialBox();
    }

    public void RequestLatinData(GFxValue obj)
    {
        obj.Invoke("SetLatinData", 
            SpiderInfoDatabase.activeSpiderInfo.latinMain, 
            SpiderInfoDatabase.activeSpiderInfo.latinDetail,
            SpiderInfoDatabase.activeSpiderSpecies);

        _InfoTabSwapHideTutorialBox();
    }

    public void RequestSizeData(GFxValue obj)
    {
        // Hand scale for the size graphic: 0.8 for "medium", 0.6 for "large", 1 for any other
        // value.
        float size = 1;
        string sizeMain = SpiderInfoDatabase.activeSpiderInfo.sizeMain.Trim();
        if(sizeMain.Equals("medium", System.StringComparison.OrdinalIgnoreCase))
        {
            size = 0.8f;
        }
        else if(sizeMain.Equals("large", System.StringComparison.OrdinalIgnoreCase))
        {
            size = 0.6f;
        }
        Debug.Log("CALCULATED HAND SIZE: " + size);
        obj.Invoke("SetSizeData", 
            SpiderInfoDatabase.activeSpiderInfo.sizeMain, 
            SpiderInfoDatabase.activeSpiderInfo.sizeDetail,
            SpiderInfoDatabase.activeSpiderSpecies,
            size.ToString(), SpiderInfoDatabase.activeSpiderSpecies);

        _InfoTabSwapHideTutorialBox();
    }

    public void RequestTemperamentData(GFxValue obj)
    {
        // Checked by substring in order: "Very aggressive" gives veryAggressive, "Fast aggressive"
        // gives fastAggressive, "Aggressive" gives aggressive, and anything else stays docile.
        string attackType = SpiderInfoDatabase.activeSpiderInfo.temperamentMain.ToLower();
        string attackValue = "docile";
        if(attackType.Contains("very"))
        {
            attackValue = "veryAggressive";
        }
        else if(attackType.Contains("fast"))
        {
            attackValue = "fastAggressive";
        }
        else if(attackType.Contains("aggressive"))
        {
            attackValue = "aggressive";
        }

        obj.Invoke("SetTermperamentData", 
            SpiderInfoDatabase.activeSpiderInfo.temperamentMain, 
            SpiderInfoDatabase.activeSpiderInfo.temperamentDetail,
            attackValue,
            SpiderInfoDatabase.activeSpiderInfo.temperamentSpeed.ToString(),
            SpiderInfoDatabase.activeSpiderInfo.temperamentAggro.ToString(),
            SpiderInfoDatabase.activeSpiderInfo.temperamentVenom.ToString(),
            SpiderInfoDatabase.activeSpiderSpecies);

        _InfoTabSwapHideTutorialBox();
    }

    public void RequestSpeciesData(GFxValue obj)
    {
        Debug.Log("Sending species Data.");
        // Sends "species|split words" from Util.CamelCaseSplitToString.
        obj.Invoke("SetSpeciesData", SpiderInfoDatabase.activeSpiderSpecies + "|" + Util.CamelCaseSplitToString(SpiderInfoDatabase.activeSpiderSpecies));
        _InfoTabSwapHideTutorialBox();
    }

    private void _InfoTabSwapHideTutorialBox()
    {
        if(!TutorialSystem.isComplete && TutorialSystem.tutorialState == (int)TutorialSystem.TS.openInfo0 ||
            TutorialSystem.tutorialState == (int)TutorialSystem.TS.tutorialInfoTab0)
        {
            CloseTutorialBox();
        }
    }

    /// <summary>
    /// Refuses a molt while eating or while food lies in the scene; otherwise starts the crate molt
    /// and closes the panel.
    /// </summary>
    public void TriggerMolt ()
    {
        if(CrateDeliveryController.instance != null && SpiderInfoDatabase.activeUnlockData != null)
        {
            if(SpiderInfoDatabase.activeUnlockData.eatingTimer != null || UnityEngine.Object.FindObjectOfType<DropableFood>() != null)
            {
                string spiderName = SpiderInfoDatabase.activeUnlockData.hasBeenNamed ? SpiderInfoDatabase.activeUnlockData.GetDisplayName() : "Your spider";
                GeneralPopup("Finish Eating", spiderName + " cannot molt until its finished eating.");
            }
            else
            {
                CrateDeliveryController.instance.BeginCrateMolting();

                CallMovieMethod("ClosePanelForMenuBar", string.Empty);
            }
        }
    }

    public void HideFoodDrawer ()
    {
        CallMovieMethod("ClosePanelForMenuBar", string.Empty);
    }

    /// <summary>
    /// Spends the cost truncated to int and makes the spider ready to molt, then refreshes growth
    /// data and alerts.
    /// </summary>
    public void PurchaseGrowthStage (double stage, double cost)
    {
        Debug.Log("Purchase growth stage triggered: Stage = " + stage + "    cost = " + cost);
        int intCost = (int)cost;
        int intStage = (int)stage;

        if(SpendGems(intCost))
        {
            Debug.Log("Pre-Force Growth: " + SpiderInfoDatabase.activeUnlockData.growth);
            SpiderInfoDatabase.activeUnlockData.ForceReadyToMolt();
            Debug.Log("Post-Force Growth: " + SpiderInfoDatabase.activeUnlockData.growth);
            _SendStatsGrowthData();
            _SendStatsAlerts(false);
        }
    }
    #endregion

    #region StatsWindow
    /// <summary>
    /// Pushes every stats page; the alert list goes first.
    /// </summary>
    public void SendStatsData()
    {
        _SendStatsAlerts(false);
        _SendStatsOverviewData();
        _SendStatsGrowthData();
        _SendStatsHappinessData();
        _SendStatsHealthData();
        _SendStatsTempHumidData();
    }

    private void _SendStatsOverviewData()
    {
        // Sends "name|species words|mood and health|20".
        CallMovieMethod("SetOverviewData", SpiderInfoDatabase.activeUnlockData.GetDisplayName() + 
            "|" + Util.CamelCaseSplitToString(SpiderInfoDatabase.activeSpiderSpecies) +
            "|" + SpiderInfoDatabase.activeUnlockData.GetMoodStatus() + " and " + SpiderInfoDatabase.activeUnlockData.GetHealthStatus() +
            "|" + 20);
    }

    private void _SendStatsGrowthData()
    {
        // The last two fields are "10|25" after the tutorial and "0|0" before it.
        CallMovieMethod("SetGrowthData", 
            SpiderInfoDatabase.activeUnlockData.GetTotalGrowthPercent() + "|" +
            SpiderInfoDatabase.activeUnlockData.GetCurrentGrowthPercent() + "|" +
            SpiderInfoDatabase.activeUnlockData.GetGrowthStageInt() + "|" +
            SpiderInfoDatabase.activeUnlockData.growthState.ToString() + "|" + 
            (SpiderInfoDatabase.activeUnlockData.NeedsToMolt() ? "YES" : "NO") + "|" +
            (TutorialSystem.isComplete ? "10|25" : "0|0"));
    }

    private void _SendStatsHappinessData()
    {
        int happinessPercent = FloatToPercent(SpiderInfoDatabase.activeUnlockData.GetCurrentHappiness());
        // Gem cost rounds up 3% of the missing happiness: 60% gives 40 * 0.03 = 1.2, so 2 gems;
        // 100% costs 0.
        int hapCost = Mathf.CeilToInt((100 - happinessPercent) * 0.03f);
        int screenLevel = FloatToPercent(SpiderInfoDatabase.activeUnlockData.GetScreenDirtValue(true));
        // Cleaning is offered only above 10% dirt and not before the introHappinessFilling
        // tutorial step.
        bool showCleaning = screenLevel > 10;
        if(!TutorialSystem.isComplete && TutorialSystem.tutorialState < (int)TutorialSystem.TS.introHappinessFilling)
        {
            showCleaning = false;
        }
        CallMovieMethod("SetHappinessData", 
            FloatToPercent(SpiderInfoDatabase.activeUnlockData.GetCurrentHappiness()) + "|" +
            (showCleaning ? "YES" : "NO") + "|" +
            SpiderInfoDatabase.activeUnlockData.GetMoodStatus() + "|" +
            (ScreenCleaner.isPlayingCleanAnim ? 0 : screenLevel) + "|" + hapCost);  //clean set as 0 if clean playing, to make sure its not the value when two conversions overlap
    }

    private void _SendStatsHealthData()
    {
        int healthVal = FloatToPercent(SpiderInfoDatabase.activeUnlockData.GetCurrentHealth());
        // Same rounding-up rule as happiness: 75% health costs ceil(0.75) = 1 gem.
        int healthCost = Mathf.CeilToInt((100 - healthVal) * 0.03f);

        CallMovieMethod("SetHealthData", healthVal + "|" +
            SpiderInfoDatabase.activeUnlockData.GetHealthStatus() + "|" + healthCost);
    }

    private void _SendStatsTempHumidData()
    {
        UnityEngine.Debug.Log("Sending temp humid data: temp% = " + SpiderInfoDatabase.activeUnlockData.temperature + "   in celcius = " + SpiderInfoDatabase.activeUnlockData.GetTemperatureCelcius());
        // Sends "humidity%|humidity status|temperature%|temperature status|celsius".
        CallMovieMethod("SetTempHumidData", FloatToPercent(SpiderInfoDatabase.activeUnlockData.GetCurrentHumidity()) + "|" +
            SpiderInfoDatabase.activeUnlockData.GetHumidityStatus() + "|" +
            FloatToPercent(SpiderInfoDatabase.activeUnlockData.temperature) + "|" +
            SpiderInfoDatabase.activeUnlockData.GetTemperatureStatus() + "|" +
            SpiderInfoDatabase.activeUnlockData.GetTemperatureCelcius());
    }

    /// <summary>
    /// Builds a '|' list of the attributes needing attention, for example "health|growth"; with
    /// justForBadgeNumber only the Stats badge is set, -1 when any alert exists and 0 otherwise.
    /// </summary>
    private void _SendStatsAlerts(bool justForBadgeNumber = false)
    {
        string alertProps = string.Empty;

        //Just in case during the tut
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            if(SpiderInfoDatabase.activeUnlockData.GetCurrentHappiness() <= SpiderInfoDatabase.ATTRIBUTE_WARNING_THRESHOLD)
            {
                alertProps += (alertProps.Length > 0 ? "|" : string.Empty) + "happiness";
            }

            if(SpiderInfoDatabase.activeUnlockData.GetCurrentHealth() <= SpiderInfoDatabase.ATTRIBUTE_WARNING_THRESHOLD)
            {
                alertProps += (alertProps.Length > 0 ? "|" : string.Empty) + "health";
            }

            if(SpiderInfoDatabase.activeUnlockData.NeedsToMolt())
            {
                alertProps += (alertProps.Length > 0 ? "|" : string.Empty) + "growth";
            }

            // Dirt counts at or above the threshold, but not while the cleaning animation plays.
            if(SpiderInfoDatabase.activeUnlockData.GetScreenDirtValue(true) >= SpiderInfoDatabase.ATTRIBUTE_WARNING_THRESHOLD && 
                !ScreenCleaner.isPlayingCleanAnim)
            {
                alertProps += (alertProps.Length > 0 ? "|" : string.Empty) + "screen";
            }

            // Environment alerts appear only after the tutorial.
            if(!SpiderInfoDatabase.activeUnlockData.IsCorrectEnvironmentConditions() && TutorialSystem.isComplete)
            {
                alertProps += (alertProps.Length > 0 ? "|" : string.Empty) + "tempHumid";
            }
        }

        if(!justForBadgeNumber)
        {
            CallMovieMethod("SetStatsAlerts", alertProps);
        }
        SetMenuButtonIconNumber("Stats", alertProps.Length > 0 ? -1 : 0);
    }

    public void RequestStatsOverviewData()
    {
        _SendStatsOverviewData();
        _SendStatsAlerts(false);
    }
    
    /// <summary>
    /// Page names are parsed with Enum.Parse; the first-time hint applies after the tutorial until
    /// TempHumidIntroduction is saved.
    /// </summary>
    public void StatsPageOpened(string pageName, GFxValue sfObject = null)
    {
        StatsPages page = (StatsPages)System.Enum.Parse(typeof(StatsPages), pageName);
        bool firstTimeHint = TutorialSystem.isComplete && !Player.instance.data.GetBool("TempHumidIntroduction");
        switch(page)
        {
            case StatsPages.Main:
            {
                if(firstTimeHint)
                {
                    ShowHand(0);
                }
            }break;
            case StatsPages.Growth:
            {
                if(firstTimeHint)
                {
                    ShowHand(0);
                }
            }break;
            case StatsPages.Happiness:
            {
                if(firstTimeHint)
                {
                    ShowHand(0);
                }

                if(sfObject != null)
                {
                    sfObject.Invoke("SetAdvertData", new object[]{"Watch advert to gain 10% happiness", 3});
                }
            }break;
            case StatsPages.Health:
            {
                if(firstTimeHint)
                {
                    ShowHand(0);
                }

                if(sfObject != null)
                {
                    sfObject.Invoke("SetAdvertData", new object[]{"Watch advert to gain 10% health", 3});
                }
            }break;
            case StatsPages.TempHumid:
            {
                // The temperature page gets a bouncing hand on its own object instead of the
                // global hand.
                if(firstTimeHint && sfObject != null)
                {
                    sfObject.Invoke("TriggerBouncingHand");
                }
            }break;
            case StatsPages.Cleaning:
            {
                if(firstTimeHint)
                {
                    ShowHand(0);
                }
            }break;
        }
    }

    public void WatchAdvertForHappiness(GFxValue sfObject)
    {
        Debug.LogWarning("WatchAdvertForHappiness() called in ScaleformMovie");
        // Shows a video advert; HappinessVideoComplete handles the result.
        VelreLorAdverts.DisplayVideoAdvert(HappinessVideoComplete);
    }

    public void WatchAdvertForHealth(GFxValue sfObject)
    {
        Debug.LogWarning("WatchAdvertForHealth() called in ScaleformMovie");
        VelreLorAdverts.DisplayVideoAdvert(HealthVideoComplete);
    }

    /// <summary>
    /// A completed video adds 0.1 to health; Failed shows a popup; video adverts are re-cached
    /// whatever the result.
    /// </summary>
    public void HealthVideoComplete(FFAdverts.AdDisplayResult result)
    {
        if(result == FFAdverts.AdDisplayResult.Complete)
        {
            FFFlurry.LogEvent("AdvertForHealth");
            SpiderInfoDatabase.activeUnlockData.newHealth.SetValue(SpiderInfoDatabase.activeUnlockData.newHealth.GetValue(0f) + 0.1f);
            _SendStatsHealthData();
            _SendStatsAlerts(false);
        }
        else if(result == FFAdverts.AdDisplayResult.Failed)
        {
            FFFlurry.LogEvent("AdvertForHealth-Failed");
            GeneralPopup("No Videos", "Sorry, there aren't any videos available right now. Try again later.");
        }
        VelreLorAdverts.CacheAdverts("StatsBoostVideo");
    }

    /// <summary>
    /// Same flow as the health video, adding 0.1 to happiness.
    /// </summary>
    public void HappinessVideoComplete(FFAdverts.AdDisplayResult result)
    {
        if(result == FFAdverts.AdDisplayResult.Complete)
        {
            FFFlurry.LogEvent("AdvertForHappiness");
            SpiderInfoDatabase.activeUnlockData.newHappiness.SetValue(SpiderInfoDatabase.activeUnlockData.newHappiness.GetValue(0f) + 0.1f);
            _SendStatsHappinessData();
            _SendStatsAlerts(false);
        }
        else if(result == FFAdverts.AdDisplayResult.Failed)
        {
            FFFlurry.LogEvent("AdvertForHappiness-Failed");
            GeneralPopup("No Videos", "Sorry, there aren't any videos available right now. Try again later.");
        }
        VelreLorAdverts.CacheAdverts("StatsBoostVideo");
    }

    /// <summary>
    /// The bar state is recorded before the page opens so closing it can restore the bar.
    /// </summary>
    public void ShowStats()
    {
        OnTabWindowOpened();
        SendStatsData();
        CallMovieMethod("ShowStatsPage", string.Empty);
        SetCorrectHandState("stats0");
    }

    public void ShowInfo()
    {
        OnTabWindowOpened();
        RequestActiveUnlockedInfo();
        CallMovieMethod("ShowNewInfoPage", 
             SpiderInfoDatabase.activeSpiderSpecies + "|" +
			 Util.CamelCaseSplitToString(SpiderInfoDatabase.activeSpiderSpecies));
        SetCorrectHandState("info0");
    }

	/// <summary>
	/// Input stays locked until the food drag starts in TryPurchaseFood.
	/// </summary>
	public void ShowFood()
	{
        SetScaleformInputLock(true);
        CallMovieMethod("ShowFoodDrawer", string.Empty);
        SetCorrectHandState("food0");
	}

    public void StartScreenClean(float cost)
    {
        if(DirtyGlass.instance != null)
        {
            DirtyGlass.instance.StartScreenCleaning();
        }
    }

    /// <summary>
    /// Resets the dirt timer, counts CLEAN_SCREEN and closes the panel, only when a spider is
    /// active.
    /// </summary>
    public void EndCleaningActivity()
    {
        if(DirtyGlass.instance != null)
        {
            DirtyGlass.instance.StopScreenCleaning();
        }
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            SpiderInfoDatabase.activeUnlockData.screenDirtTimer.Reset();
            GoalSystem.instance.ModifyObjectiveValue("CLEAN_SCREEN", 1);
            CallMovieMethod("ClosePanelForMenuBar", string.Empty);
        }
    }

    public void PurchaseCleaningActivity(GFxValue obj)
    {
        GFxValue mem = obj.GetMember("cleanCost");
        int val = Mathf.FloorToInt((float)mem.GetUInt());
        if(val > 0)
        {
            // Set before spending, so a failed spend leads to a conversion prompt whose success
            // completes the cleaning; a direct success clears it at once.
            cleanScreenOnConversion = true;
            if(SpendCoins(val))
            {
                cleanScreenOnConversion = false;
                EndCleaningActivity();
                obj.Invoke("PurchaseSuccess");
            }
        }
    }

    /// <summary>
    /// Gems are spent before checking for an active spider.
    /// </summary>
    public void BuyFullHealth(float cost)
    {
        if(SpendGems((int)cost))
        {
            if(SpiderInfoDatabase.activeUnlockData != null)
            {
                SpiderInfoDatabase.activeUnlockData.newHealth.SetValue(1);
                _SendStatsHealthData();
                _SendStatsAlerts(false);
            }
        }
    }

    public void BuyHappiness(float cost)
    {
        if(SpendGems((int)cost))
        {
            SpiderInfoDatabase.activeUnlockData.newHappiness.SetValue(1);
            _SendStatsHappinessData();
            _SendStatsAlerts(false);
        }
    }

    /// <summary>
    /// Only after the tutorial: activates the sprayer, locks input and, on first use, starts the
    /// humidity prompt step.
    /// </summary>
    public void BeginTempHumidInteraction()
    {
        if(TutorialSystem.isComplete)
        {
            Debug.Log("Starting temp and humid interaction.");

            if(HumiditySprayer.instance != null)
            {
                HumiditySprayer.instance.Activate();
            }
            SetScaleformInputLock(true);

            if(!Player.instance.data.GetBool("TempHumidIntroduction"))
            {
                PopupManager.instance.TriggerTutorialPop("Use a mist spray to increase the humidity level in " 
                    + SpiderInfoDatabase.activeUnlockData.GetDisplayName() + "'s environment. " +
                        "Humidity does reduce over time so remember to return every day to check on the humidity.");
                ShowHandByFrameLabel("RMSTORE");
                _tempHumidPromptStage = TempHumidState.Humidity;
            }
        }
        else
        {
            GeneralPopup("Unqualified", "You must be a qualified spider handler to use this feature.");
        }
    }

    /// <summary>
    /// Ends the temperature and humidity tool, unlocks input and clears hands, popups and the
    /// tutorial box.
    /// </summary>
    public void EndTempHumidInteraction()
    {
        if(HumiditySprayer.instance != null)
        {
            HumiditySprayer.instance.Deactivate();
        }
        SetScaleformInputLock(false);
        _SendStatsAlerts(false);
        ShowHand(0);
        ForceClosePopup();
        CloseTutorialBox();
    }

    public void TriggerHumiditySpray()
    {
        if(HumiditySprayer.instance != null)
        {
            HumiditySprayer.instance.Spray();
        }
        // Each spray adds 0.025 humidity.
        SpiderInfoDatabase.activeUnlockData.IncreaseHumidity(0.025f);

        if(!Player.instance.data.GetBool("TempHumidIntroduction"))
        {
            // The first spray in the intro moves to the temperature step and queues its prompt
            // after 0.5.
            if(_tempHumidPromptStage == TempHumidState.Humidity)
            {
                _tempHumidPromptStage = TempHumidState.Temperature;
                CloseTutorialBox();
                RSPCore.instance.RegisterDelayedAction(_TriggerTemperaturePrompt, 0.5f);
            }
            ShowHandByFrameLabel("menubar");
        }

        _SendStatsTempHumidData();
        CloseTutorialBox();
    }

    /// <summary>
    /// The value is parsed with float.Parse; the first temperature change saves
    /// TempHumidIntroduction, which ends the intro prompts and the first-time hints.
    /// </summary>
    public void SetNewTemperature(string value)
    {
        if(SpiderInfoDatabase.activeUnlockData != null)
        {
            SpiderInfoDatabase.activeUnlockData.SetTemperature(float.Parse(value));
        }

        if(!Player.instance.data.GetBool("TempHumidIntroduction"))
        {
            Player.instance.data.SetData("TempHumidIntroduction", true);
            ShowHand(0);

            if(_tempHumidPromptStage == TempHumidState.Temperature)
            {
                _tempHumidPromptStage = TempHumidState.Final;
                CloseTutorialBox();
                RSPCore.instance.RegisterDelayedAction(_TriggerFinalTempHumidPrompt, 0.5f);
            }
        }

        UnityEngine.Debug.Log("Temperature value set: " + value + " is good value? " + SpiderInfoDatabase.activeUnlockData.IsGoodTemperature());
    }

    private void _TriggerTemperaturePrompt()
    {
        PopupManager.instance.TriggerTutorialPop("You can also set the temperature for the environment, this will affect your spiders happiness but also affects how quickly the humidity will drop.");
    }

    private void _TriggerFinalTempHumidPrompt()
    {
        PopupManager.instance.TriggerTutorialPop("You can find out a spiders ideal conditions by unlocking the information pages for that spider.");
    }

    /// <summary>
    /// Before resetVideoWatched, leaving AR with a non-ToySpider shows the skip popup instead;
    /// otherwise the high score is saved and the unlock scene loaded.
    /// </summary>
    public void LeaveAR()
    {
        if(TutorialSystem.tutorialState < (int)TutorialSystem.TS.resetVideoWatched 
            && !SpiderInfoDatabase.activeSpiderSpecies.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase))
        {
            ARSkipRequest();
        }
        else
        {
            if(TRUController.instance != null)
            {
                TRUController.instance.SaveHighScore();
            }
            // Both branches load SpiderUnlock; only the non-TRU branch also closes the AR
            // tutorial.
            if(ARTestController.DEV_TRU_MODE)
            {
                LoadLevelByName("SpiderUnlock", false);
                BackFlowHelper.returnScene = string.Empty;
                BackFlowHelper.didPressCurrencyButton = false;
            }
            else
            {
                LoadLevelByName("SpiderUnlock", false);
                BackFlowHelper.returnScene = string.Empty;
                BackFlowHelper.didPressCurrencyButton = false;
                CallMovieMethod("CloseTutorial", string.Empty);
            }
        }
    }

    /// <summary>
    /// First visits, and forced replays, close the curtains without loading so OnTransitionInEnd
    /// can load ARTutorial.
    /// </summary>
    public void GotoAR(bool forceVideo = false)
    {
        if(Player.instance.data.GetBool("HasWatchedARVideo") && !forceVideo)
        {
            LoadLevelByName("ARScene", false);
        }
        else
        {
            needToGotoARTutorial = true;
            instance.CloseCurtainsWithoutLoad();//don't trigger the loading workflow yet
        }
    }

    /// <summary>
    /// Records the video as watched and loads ARScene at once, bypassing the curtain transition.
    /// </summary>
    public void LeaveARTutorial()
    {
        Debug.Log("Leaving ARTutorial. loading ARScene and swapping to ARUI");
        Player.instance.data.SetData("HasWatchedARVideo", true);
        //Swap to AR scene now that the loading is done
        Application.LoadLevel("ARScene");

        if(RSPCore.useAnalytics)
        {
            if(TutorialSystem.isComplete)
            {
                FFFlurry.LogEvent("AR-VideoComplete");
            }
            else
            {
                FFFlurry.LogEvent("AR-TUT-VideoComplete");
            }
        }

        // Within the gotoAR1 to triggerARTutorial range the tutorial is set to gotoAR1.
        if(TutorialSystem.tutorialState >= (int)TutorialSystem.TS.gotoAR1 && 
            TutorialSystem.tutorialState <= (int)TutorialSystem.TS.triggerARTutorial)
        {
            Debug.Log("Kickstarting ar tutorial states.");
            TutorialSystem.instance.IncrementToState((int)TutorialSystem.TS.gotoAR1);
        }
    }

    /// <summary>
    /// Only acts in the AR scene: builds Back and, once the video was watched, Info, enters
    /// scanning mode and shows the skip button before resetVideoWatched.
    /// </summary>
    public void RequestARInit()
    {
        if(RSPCore.currentScene == RSPCore.CurrentScene.AR)
        {
            movie.Invoke("SetMenuBarVisible", "YES");
            movie.Invoke("ClearAllMenuButtons", string.Empty);
            movie.Invoke("SetCurrencyVisible", "YES");
            movie.Invoke("AddMenuButton", "Back");
            if(Player.instance.data.GetBool("HasWatchedARVideo"))
            {
                movie.Invoke("AddMenuButton", "Info");
            }

            if(ARTestController.instance != null)
            {
                ARTestController.instance.EnterScanningMode();
            }
            CallMovieMethod("SetSkipButtonVisible", 
                TutorialSystem.tutorialState < (int)TutorialSystem.TS.resetVideoWatched ? "YES" : "NO");

            // The first AR entry advances the tutorial one step.
            if(TutorialSystem.tutorialState == (int)TutorialSystem.TS.firstAREnterance)
            {
                TutorialSystem.instance.IncrementTutorialState();
            }

            // The Light button is added only when turning the torch off succeeds.
            if(CameraDevice.Instance != null && CameraDevice.Instance.SetFlashTorchMode(false))
            {
                movie.Invoke("AddMenuButton", "Light");
            }

            if(SpiderInfoDatabase.activeSpiderSpecies.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase))
            {
                ARTestController.DEV_TRU_MODE = true;
            }
        }
    }

    public void ARSkipRequest()
    {
        CallMovieMethod("ShowTutorialSkipPopup", "NO");
    }

    /// <summary>
    /// Confirming the skip returns to the unlock scene.
    /// </summary>
    public void ConfirmARTutorialSkip()
    {
        LoadLevelByName("SpiderUnlock", false);
    }

    /// <summary>
    /// Hides bars and closes the menu bar for a screenshot.
    /// </summary>
    public void EnterARScreenshotMode()
    {
        CallMovieMethod("EnterScreenshotMode", string.Empty);
        movie.Invoke("SetCurrencyVisible", "NO");
        movie.Invoke("SetMenuBarVisible", "NO");
        Debug.LogWarning("Closing from EnterARScreenshotMode.");
        ForceCloseMenuBar();
    }

    public void EndARScreenshotMode()
    {
        movie.Invoke("SetCurrencyVisible", "YES");
        movie.Invoke("SetMenuBarVisible", "YES");
        CallMovieMethod("HideScreenshotButton", string.Empty);
    }

    public void HideARScreenshotButton()
    {
        CallMovieMethod("HideScreenshotButton", string.Empty);    
    }

    /// <summary>
    /// Consumes the touch before forwarding the press to the AR controller.
    /// </summary>
    public void ARUIMainButtonPressed()
    {
        Debug.Log("ScaleformMovie recieved main button pressed event.");
        DidConsumeInput();
        if(ARTestController.instance != null)
        {
            ARTestController.instance.MainButtonClicked();
        }
    }

    /// <summary>
    /// Shows either the tutorial skip popup in its low-quality form or the plain warning.
    /// </summary>
    public void LowQualityARTargetWarning(bool useSkipWarning)
    {
        Debug.Log("Displaying low quality warning, use skip panel? " + (useSkipWarning ? "YES" : "NO"));
        if(useSkipWarning)
        {
            CallMovieMethod("ShowTutorialSkipPopup", "YES");
        }
        else
        {
            CallMovieMethod("ShowLowQualityWarning", string.Empty);
        }
    }

	/// <summary>
	/// Entering a mode clears the menu buttons; the Repopulate methods add them back.
	/// </summary>
	public void EnterScanningMode ()
    {
        Debug.Log("Calling for scanning mode to flash.");
        CallMovieMethod("EnterARScanningMode", string.Empty);
        movie.Invoke("ClearAllMenuButtons");
    }

    public void EnterTrackingMode ()
    {
        Debug.Log("Calling for tracking mode to flash.");
        CallMovieMethod("EnterARTrackingMode", string.Empty);
        movie.Invoke("ClearAllMenuButtons");
    }

    public void RepopulateTrackingModeButtons ()
    {
        movie.Invoke("ClearAllMenuButtons");
        movie.Invoke("AddMenuButton", "Back");
        movie.Invoke("AddMenuButton", "AR");
        movie.Invoke("AddMenuButton", "Camera");
    }

    /// <summary>
    /// Scanning mode gets Back, and Info after the tutorial.
    /// </summary>
    public void RepopulateScanningModeButtons ()
    {
        movie.Invoke("ClearAllMenuButtons");
        movie.Invoke("AddMenuButton", "Back");
        if(TutorialSystem.isComplete)
        {
            movie.Invoke("AddMenuButton", "Info");
        }
    }

    public void ShowAfterScreenshot ()
    {
        movie.Invoke("ShowAfterScreenshot");
    }
    public void HideForScreenshot ()
    {
        movie.Invoke("HideForScreenshot");
    }
    #endregion

    #region TRUScan
    /// <summary>
    /// Forwards Back only while the scanner accepts responses.
    /// </summary>
    public void TRUScanReturnToStore ()
    {
        Debug.Log("TRUScan Back button pressed.");
        if(TRUScannerUI.responseEnabled)
        {
            TRUScannerUI.instance.BackButtonPressed();
        }
        else
        {
            Debug.Log("TRUScan unable to act on button, responses disabled.");
        }
    }
    #endregion

    #region TRU Confirming Progression
    public void TRUStartGame()
    {
        Debug.Log("C# informed of Playbutton press from TRU Opening");
        if(TRUController.instance != null)
        {
            TRUController.instance.StartGameFromScaleform();
        }
    }

    public void TRUStartWave()
    {
        Debug.Log("C# informed of Playbutton press from TRU Wave card");
        if(TRUController.instance != null)
        {
            TRUController.instance.TriggerWave();
        }
    }

    public void TRUQuitRequest()
    {
        Debug.Log("User quit TRU Game, returning to spider scene.");
        LoadLevelByName("SpiderUnlock", false);
    }

    public void TRURetryRequest()
    {
        Debug.Log("Restart the TRU Game");
        if(TRUController.instance != null)
        {
            TRUController.instance.RestartGame();
        }
    }
    #endregion

    private void _PostARAdvertComplete(FFAdverts.AdDisplayResult result)
    {
    }

    /// <summary>
    /// Asks Facebook for the listed permissions when online; otherwise shows a popup.
    /// </summary>
    public void LoginToFacebook()
    {
        if(RSPCore.HasNetConnection)
        {
            Debug.Log("Triggering login call.");
            FFFacebook.Login("photo_upload,publish_stream");
        }
        else
        {
            Debug.Log("Unable to trigger login, no net connection.");
            GeneralPopup("Need to be online", "You need to be online to connect and share the app on facebook.");
        }
    }

    /// <summary>
    /// Logs out, tells the sub-menu and saves the disconnected flag.
    /// </summary>
    public void LogoutOfFacebook()
    {
        FFFacebook.Logout();
        CallMovieMethod("SetFacebookStatus", "NO");
        Player.instance.data.SetData("CurrentlyConnectedToFacebook", false);
        Debug.Log("Storing FB logged in flag as false.");
    }

    /// <summary>
    /// The status argument isn't used; the options panel sends its own Facebook state.
    /// </summary>
    public void SendFacebookStatus(bool status)
    {
        OptionsPanel.SendFacebook();
    }

    public void SendFacebookOptionStatus()
    {
        OptionsPanel.SendFacebook();
    }

    public void ShareLevelUpFacebook()
    {
        Debug.Log("C# informed of facebook share request: Level up");
        // The post reads the level from the user store, which takes the Flash level as the launch maps it.
        SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_Level, Player.Stats.level);
        VelreLorFacebook.PostAboutLevelUp();
    }

    public void SetInviteVisible(bool visible)
    {
        movie.Invoke("SetInviteVisible", visible);
    }

    public void InviteFacebook()
    {
        // Sends a Facebook app request with a fixed message and title, reporting to
        // VelreLorFacebook.InviteCallback.
        FB.AppRequest(
            "Check out this cool spider pet game, Real VelreLor!",
            null,
            string.Empty,
            null,
            null,
            string.Empty,
            "Invite Friends",
            VelreLorFacebook.InviteCallback
        );
    }

    /// <summary>
    /// Login stores the card and a one-shot success callback so scores are requested after login;
    /// otherwise opens the invite dialog.
    /// </summary>
    public void ButtonPressFromSocialScores(bool isLogin, GFxValue obj)
    {
        if(isLogin)
        {
            VelreLorFacebook.OnLoginSuccessCallback = CallbackFromLoginViaScorePage;
            _friendCardForSending = obj;
            LoginToFacebook();
        }
        else
        {
            InviteFacebook();
        }
    }

    public void CallbackFromLoginViaScorePage()
    {
        // Cleared first so the callback fires only once.
        VelreLorFacebook.OnLoginSuccessCallback = null;
        RequestFriendScores(_friendCardForSending);
    }

    public void RateApp()
    {
        // Only the Google target gets the in-app rate popup.
        if(BuildConfig.instance.androidTarget == BuildConfig.AndroidTarget.Google)
        {
            TriggerCustomRateRequest();
        }
    }

    #region Mail Chimp Newsletter Signup
    /// <summary>
    /// The grabbed email is only logged. The name prompt limits input to MAX_USER_DEFINED_NAME
    /// (18) characters, and the email prompt to MAX_EMAIL_LENGTH.
    /// </summary>
    public void NewsletterSignUp()
    {
        Debug.LogError("NewsletterSignup called, attempting to recover user email...");
        string email = FFEmailGrabber.GetUserEmail();
        Debug.Log("Email grabber returned: " + email);

        // Asks for the email, then the name; Cancel at either step ends the signup.
        string[] buttons = new string[]{"Enter","Cancel"};
        NativeDialogs.Instance.ShowPromptMessageBox("Enter email address", string.Empty, MAX_EMAIL_LENGTH, 
            buttons, false, delegate(string outemail, string btn1) {
            if(btn1 == "Enter")
            {
                NativeDialogs.Instance.ShowPromptMessageBox("Enter your name", string.Empty, MAX_USER_DEFINED_NAME,
                    buttons, false, delegate (string outname, string btn2) {
                    if (btn2 == "Enter")
                    {
                        string lastname = string.Empty;
                        // Example: "Ann Marie Lee" gives first name "Ann" and last name " Marie
                        // Lee", with the leading space kept since Substring starts at the first
                        // space.
                        string[] names = outname.Split(' ');
                        if (names.Length > 1)
                        {
                            lastname = outname.Substring(outname.IndexOf(' '));
                        }
                        string firstname = outname.Split(' ')[0];
                        _MailChimpSubscribe(outemail, firstname, lastname);
                    }
                });
            }
        });
    }
    
    /// <summary>
    /// On a valid address subscribes through FFMailChimp, grants the "Newsletter" reward through
    /// StoreHelper.PurchaseMade and saves the flag; otherwise shows an error box.
    /// </summary>
    private void _MailChimpSubscribe(string email, string firstName, string lastName)
    {
        if(_IsValidEmail(email))
        {
            FFMailChimp.Init("YOUR_MAILCHIMP_API_KEY");
            FFMailChimp.SubscribeToList("YOUR_MAILCHIMP_LIST_ID", email, firstName, lastName);
            if(RSPCore.useAnalytics)
            {
                FFFlurry.LogEvent("MailChimp Subscription Via iOS App"); 
            }
            StoreHelper.PurchaseMade("Newsletter");
            Player.instance.data.SetData("HasSignedNewsletter", true);
            SendCurrency();
            CallMovieMethod("ConfirmNewsletterSignup", string.Empty);
        }
        else
        {
            NativeDialogs.Instance.ShowMessageBox("Email Failure", 
                "Unable to validate email address. Please ensure you are entering a valid email address.", new string[]{"OK"}
                , false, delegate(string btn) {});
        }
    }

    private bool _IsValidEmail(string address)
    {
        // The whole address must match the pattern; Regex.IsMatch throws ArgumentNullException on
        // null.
        return Regex.IsMatch(address, @"^(?("")(""[^""]+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
    }
    #endregion

    public void ForceClosePopup()
    {
        if(movie != null)
        {
            movie.Invoke("ForceClosePopup");
        }
    }

    #region AdKit Integration
    public void ShowLocalAdvert (bool fullscreen)
    {
    }

    public void HideLocalAds ()
    {
        movie.Invoke("HideLocalAdverts");
    }
    #endregion

    #region Player Goals
    //flash call
    public void SendGoalData(string gData)
    {
        if(movie != null)
        {
            movie.Invoke("SetupGoalMenu");
            movie.Invoke("SetMenuButtonNumberIcon", "Quest", GoalSystem.instance.NumberOfActiveGoals());
        }
    }
    #endregion

    #region Scene Management\Interactivity Cessation
	/// <summary>
	/// Resets any deferred popup action, then starts an RSPCore transition only when none is
	/// underway and the curtains aren't closing; otherwise the request is dropped.
	/// </summary>
	public void LoadLevelByName ( string name, bool delayLoad = false )
	{
        if(name.Equals("ARScene"))
        {
            // TRU mode follows whether the active species is "ToySpider".
            ARTestController.DEV_TRU_MODE = SpiderInfoDatabase.activeSpiderSpecies.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase);
        }

        goalDismissAction = ActionOnGoalDismiss.None;
        if(!isTransitionUnderway && !RSPCore.curtainsClosing)
        {
            RSPCore.instance.TriggerSceneTransition(name);
        }
	}

	/// <summary>
	/// Quick transitions only check the transition flag, not curtain closing.
	/// </summary>
	public void LoadLevelByNameQuick ( string name )
	{
        if(!isTransitionUnderway)
        {
            RSPCore.instance.TriggerQuickSceneTransition(name);
        }
	}

    /// <summary>
    /// Each present controller is told the UI consumed the input.
    /// </summary>
    public void DidConsumeInput()
    {
        if(TouchableObjectController.instance != null)
        {
            TouchableObjectController.instance.ScaleformConsumedInput();
        }

        if(CrateDeliveryController.instance != null)
        {
            CrateDeliveryController.instance.ScaleformConsumedInput();
        }

        if(ARTestController.instance != null)
        {
            ARTestController.instance.ScaleformConsumedInput();
        }
    }
    #endregion

    #region Store Data
    /// <summary>
    /// On a gold shortfall the gems needed are computed with Tapsad.CalculateGemsToGold and offered
    /// as a conversion; callers still receive false.
    /// </summary>
    public bool SpendCoins(int coins)
    {
        bool success = Tapsad.instance.SpendSoftCurrency(coins);
        Debug.Log("Spending coins successful? " + success);
        if(success)
        {
            SendCurrency();
        }
        else
        {
            Debug.Log("Purchase failed.");
            Vector2 goldbackPair = Tapsad.CalculateGemsToGold(Tapsad.instance.softCurrency, coins);
            TriggerCurrencyConversion((int)goldbackPair.x, (int)goldbackPair.y);
        }

        return success;
    }

    /// <summary>
    /// A gem shortfall opens the gold store and marks the currency button as pressed.
    /// </summary>
    public bool SpendGems(int gems)
    {
        bool success = Tapsad.instance.SpendHardCurrency(gems);
        if(success)
        {
            SendCurrency();
        }
        else
        {
            NotEnoughFunds();
            BackFlowHelper.didPressCurrencyButton = true;
        }
        return success;
    }
    #endregion

    public void TriggerSound(string soundName)
    {
        UISoundPlayer.PlaySound(soundName, 1f);
    }

    public void TriggerBackgroundMusic(string musicName)
    {
        // Music requests are ignored before the welcome screen is seen.
        if(seenWelcomeScreen)
        {
            Debug.Log("ScaleformMovie: MUSIC REQUEST >> " + musicName);
            BackgroundMusicManager.ChangeTrack(musicName);
        }
    }

    public void SendXP()
    {
        if(movie != null)
        {
            movie.Invoke("UpdateExperienceLevel", Player.instance.GetXPString());
        }
    }

    /// <summary>
    /// Opens the store tab in place on the main menu, or loads the main menu; the currency flag
    /// follows the requested tab.
    /// </summary>
    public void ReturnToStore(bool forceGoldStore)
    {
        _isParchmentOpen = false;
        if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu)
        {
            CallMovieMethod("OpenParchmentStore", forceGoldStore ? "Gold" : "Spiders");
        }
        else
        {
            LoadLevelByName("mainMenu", false);
        }
        BackFlowHelper.didPressCurrencyButton = forceGoldStore;
    }

    public void OnTabWindowOpened()
    {
        Debug.Log("Tabbed window reported opening. Menu bar open? " + _isMenuBarOpen);
        // Remembers whether the bar was open so OnTabWindowClosed can restore it.
        _openMenuAfterPanel = _isMenuBarOpen;
    }

    public void OnTabWindowClosed()
    {
        Debug.Log("Tabbed window reported closing. re-open menu bar? " + _openMenuAfterPanel);
        if(_openMenuAfterPanel)
        {
            Debug.Log("Forcing open the menu bar.");
            ForceOpenMenuBar();
        }

        // New goal windows are allowed again once a tab window closes.
        GoalSystem.blockNewWindows = false;
    }

    public void ParchmentClosing ()
    {
        _isParchmentOpen = false;
        BackFlowHelper.canSwapStores = false;
    }

    public void TriggerCustomRateRequest()
    {
        // Shows the rate popup, only online.
        if(RSPCore.HasNetConnection && movie != null)
        {
            movie.Invoke("TriggerPopup", "rate");
        }
    }

    /// <summary>
    /// Saves HasRated either way; five stars opens the store page and grants the reward, anything
    /// else opens a feedback page.
    /// </summary>
    public void RatePromptResponse(bool willRateFiveStars)
    {
        Debug.Log("Rate prompt response recieved. Will user rate 5 stars? " + willRateFiveStars);
        if(RSPCore.HasNetConnection)
        {
            Player.instance.data.SetData("HasRated", true);
            if(willRateFiveStars)
            {
                _InternalAppRate();
            }
            else
            {
                Debug.Log("User declined to rate 5 stars, launching feedback webpage.");

                Application.OpenURL("http://www.spiders.example/rate-us-android");
            }

        }
        else
        {
            Debug.Log("Unable to trigger rate, no net connection.");
            GeneralPopup("Need to be online", "You need to be online to rate us 5 stars.");
        }
    }

    /// <summary>
    /// Grants the "Rate" reward through StoreHelper.PurchaseMade and refreshes currency and store
    /// data.
    /// </summary>
    private void _InternalAppRate()
    {
        Player.instance.data.SetData("HasRated", true);
        Application.OpenURL("market://details?id=com.example.velrelor");

        StoreHelper.PurchaseMade("Rate");
        SendCurrency();
        SendRealMoneyData();
        CallMovieMethod("ConfirmRating", string.Empty);
    }

    public void HideMenuAndCurrency()
    {
        if(movie != null)
        {
            movie.Invoke("SetCurrencyVisible", new object[]{"NO"});
            movie.Invoke("SetMenuBarVisible", new object[]{"NO"});
        }
    }

    public void ShowMenuAndCurrency()
    {
        if(movie != null)
        {
            // Showing also re-enables the currency button; hiding does not touch it.
            movie.Invoke("SetCurrencyVisible", new object[]{"YES"});
            movie.Invoke("SetMenuBarVisible", new object[]{"YES"});
            movie.Invoke("SetCurrencyButtonEnabled", new object[]{"YES"});
        }
    }

    public void CheckForCurrencySaleRequirement()
    {
        // The currency sale badge follows whether any sale is active.
        if(SalesController.GetActiveSaleCount() > 0)
        {
            movie.Invoke("SetCurrencySaleVisibility", true);
        }
        else
        {
            movie.Invoke("SetCurrencySaleVisibility", false);
        }
    }

    public void SetCurrencySaleTimer(GFxValue displayObj)
    {
        if(displayObj != null)
        {
            SalesController.SetupCurrencySaleTimer(displayObj);
        }
    }

    /// <summary>
    /// Asks for confirmation before ForceTutorialSkip.
    /// </summary>
    public void SkipTutorial()
    {
        Debug.Log("Tutorial Skip Requested");
        NativeDialogs.Instance.ShowMessageBox("Skip Tutorial", 
            "Are you sure you want to skip the tutorial? (If so, force close and re-launch when done)", 
            new string[]{"OK", "Cancel"}, false, delegate(string btn) {
                if(btn.Equals("OK"))
                {
                    Debug.Log("Tutorial Skip Confirmed.");
                    ForceTutorialSkip();
                }
            });
    }

    /// <summary>
    /// Audio is off during the skip; both tutorial spiders become unlocked adults named "Spider 1"
    /// and "Spider 2", the player goes to level 6 and post-tutorial goals start.
    /// </summary>
    public void ForceTutorialSkip()
    {
        Debug.Log("Start tutorial skip");
        isTutSkipInProgress = true;
        RSPCore.instance.SetAudioEnabled(false);
        TutorialSystem.instance.SkipTutorial();
        SpiderInfoDatabase.SetSpiderLockState(SpiderInfoDatabase.firstSpiderSpecies, SpiderInfoDatabase.SpiderLockState.Unlocked.ToString());
        SpiderInfoDatabase.SetSpiderLockState(SpiderInfoDatabase.secondSpiderSpecies, SpiderInfoDatabase.SpiderLockState.Unlocked.ToString());
        SpiderInfoDatabase.SpiderUnlockData spiderData = SpiderInfoDatabase.GetUnlockedData(SpiderInfoDatabase.firstSpiderSpecies);
        Debug.Log("Spider lock states set");
        if(spiderData != null)
        {
            spiderData.growth = SpiderInfoDatabase.GROWTH_MAX;
            spiderData.growthState = SpiderInfoDatabase.SpiderGrowthState.Adult;
            spiderData.firstTimeDelivery = false;
            spiderData.SetNickname("Spider 1", false);
        }
        spiderData = SpiderInfoDatabase.GetUnlockedData(SpiderInfoDatabase.secondSpiderSpecies);
        if(spiderData != null)
        {
            spiderData.growth = SpiderInfoDatabase.GROWTH_MAX;
            spiderData.growthState = SpiderInfoDatabase.SpiderGrowthState.Adult;
            spiderData.firstTimeDelivery = false;
            spiderData.SetNickname("Spider 2", false);
        }
        // Two naming steps, one for each spider named above.
        GoalSystem.instance.ModifyObjectiveValue("NAME_SPIDER", 2);
        Debug.Log("Spider data set for post-tutorial settings.");
        Player.instance.data.SetData("HasPlayedAR", true);
        Tapsad.instance.DebugForceValues(400, 2);
        // Level 6 is above 5, so the level-below-5 tutorial completion paths don't run afterwards.
        Player.instance.ForcePlayerToLevel(6);
        Player.instance.data.SetData("HasCompletedControlTutorial", true);
        Player.instance.data.SetData("TutorialComplete", true);
        Debug.Log("Local player data flags and values set.");
        GoalSystem.instance.ActivateGoalByID("BuySpiders-3");
        GoalSystem.instance.ActivateGoalByID("RemoveFood-Flies25");
        GoalSystem.instance.ActivateGoalByID("CleanScreen-3");
        GoalSystem.instance.ActivateGoalByID("ARTime-5");
        GoalSystem.instance.ActivateGoalByID("SharePhoto-3");
        // The shared code reads the skipped tutorial and the named spiders from the NGUI stores.
        GoalDataController.UpdateFromFlashPlayer();

        isTutSkipInProgress = false;
        Debug.Log("Tutorial Skip Complete.");
        LoadLevelByName("mainMenu", false);
        RSPCore.instance.SetAudioEnabled(true);
    }

    #region Expendables
    public void FullscreenAdComplete()
    {
        Debug.LogError("FullscreenAdComplete still in use it seems.");
    }
    #endregion

    #region Calculations for Flash safety
    /// <summary>
    /// Rounds to two decimals: 0.123 becomes 12.3, then 12, then 0.12.
    /// </summary>
    public float FlashSafeFloat(float value)
    {
        return Mathf.Round(value * 100) * 0.01f;
    }

    /// <summary>
    /// Clamps to 0 to 1 first, so 1.3 gives 100 and -0.2 gives 0; Mathf.RoundToInt rounds halves to
    /// even, so 0.125 gives 12.
    /// </summary>
    public int FloatToPercent(float value)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(value) * 100);
    }
    #endregion

    #region Failure Catchingg
    public void OnIAPGetData()
    {
        // Store data is only forwarded while the "mainMenu" level is loaded.
        if(Application.loadedLevelName.Equals("mainMenu", System.StringComparison.OrdinalIgnoreCase))
        {
            SendRealMoneyData();
        }
    }

    /// <summary>
    /// From the unlock scene the store is told to return there; from elsewhere the return scene is
    /// cleared; then the gold store opens.
    /// </summary>
    public void NotEnoughFunds()
    {
        if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock)
        {
            BackFlowHelper.returnScene = "SpiderUnlock";
            BackFlowHelper.didPressCurrencyButton = true;
        }
        else
        {
            BackFlowHelper.returnScene = string.Empty;
        }
        ReturnToStore(true);
    }
    #endregion

    #region Hardware back button consumption
    public void SetScaleformInputLock(bool locked)
    {
        Debug.Log("Setting scaleform input lock: " + locked);
        isInputLocked = locked;
    }
    #endregion

    #region Debug
    /// <summary>
    /// In the editor resets goals, tutorial and player at once; on devices only after confirmation.
    /// </summary>
    public void RequestFullReset()
    {
        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("Full Reset confirmed.");
            GoalSystem.instance.ResetGoalProgress();
            TutorialSystem.instance.ResetTutorial();
            Player.instance.ResetAll();
        }
        else
        {
            Debug.Log("Full Reset requested");
            NativeDialogs.Instance.ShowMessageBox("Reset", "Are you sure you want to reset all player data? (After confirming, please force close the app and restart.)", 
                new string[]{"OK", "Cancel"}, false, delegate(string btn) {
                    if(btn.Equals("OK"))
                    {
                        Debug.Log("Full Reset confirmed.");
                        GoalSystem.instance.ResetGoalProgress();
                        TutorialSystem.instance.ResetTutorial();
                        Player.instance.ResetAll();
                    }
                });
        }
    }

    public void SetGoalObjective(string objective, int value)
    {
        GoalSystem.instance.ModifyObjectiveValue(objective, value);
    }

    public void LockScrollingMenus()
    {
        CallMovieMethod("LockScrollingMenus", string.Empty);
    }

    public void UnlockScrollingMenus()
    {
        CallMovieMethod("UnockScrollingMenus", string.Empty);
    }
    #endregion

    #region Audio on\off
    public void SendMuteFlag()
    {
        // Sends the saved mute flag as YES or NO.
        CallMovieMethod("SetMuteFlag", Player.instance.data.GetBool("MuteAudio") ? "YES" : "NO");
    }

    /// <summary>
    /// Saves the mute flag, stops or resumes music and logs an analytics event.
    /// </summary>
    public void SetMuteFlag(bool value)
    {
        Debug.Log("Mute flag set: " + value);
        Player.instance.data.SetData("MuteAudio", value);
        if(value)
        {
            BackgroundMusicManager.Stop();
        }
        else
        {
            BackgroundMusicManager.Resume();
        }

        if(RSPCore.useAnalytics)
        {
            FFFlurry.LogEvent(value ? "Music ON" : "Music OFF");
        }
    }
    #endregion

    #region Callbacks from movie touches
    public void SetInputGlowPos(Vector3 pos)
    {
        if(movie != null)
        {
            // The y axis is flipped before sending: (0.25, 0.8) becomes (0.25, 0.2).
            movie.Invoke("SetInputGlowPos", (double)pos.x, 1d - pos.y);
        }
    }

    public void SetBlackoutVisibility(string isVisible)
    {
        if(movie != null)
        {
            movie.Invoke("SetBlackoutVisibility", isVisible);
        }
    }

    #endregion

    #region IAP Exploit Reboxing
    /// <summary>
    /// Puts a spider back to Purchased with first delivery pending, so it arrives in a crate again.
    /// </summary>
    public void ReboxPremiumSpider(string spider)
    {
        SpiderInfoDatabase.SpiderUnlockData unlockd = SpiderInfoDatabase.GetUnlockedData(spider);
        if(unlockd != null)
        {
            unlockd.lockState = SpiderInfoDatabase.SpiderLockState.Purchased;
            unlockd.firstTimeDelivery = true;
        }
    }
    #endregion

    #region Naming
    /// <summary>
    /// The editor path names the spider after its species without a dialog; devices prompt for a
    /// name, filling in the species words when the input is empty.
    /// </summary>
    public void RenameCurrentSpider()
    {
        string spider = SpiderInfoDatabase.activeSpiderSpecies;

        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            SpiderInfoDatabase.SpiderUnlockData unlockData = SpiderInfoDatabase.GetUnlockedData(spider);
            if(unlockData != null)
            {
                Debug.Log("SUD found.");
                // The editor path counts a naming step every time, not just on the first name.
                GoalSystem.instance.ModifyObjectiveValue("NAME_SPIDER", 1);
                ShowMenuAndCurrency();
                unlockData.SetNickname(Util.CapitalizeNames(Util.CamelCaseSplitToString(spider)), false);
                _SendStatsOverviewData();
                _SendStatsAlerts(false);

                SpiderInfoDatabase.SetFirstDeliveryFalse();
                instance.ShowMenuAndCurrency();
                SpiderInfoDatabase.activeUnlockData.SpiderActivated();

                if(spider.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase))
                {
                    CallMovieMethod("ShowTRUGamePrompt", string.Empty);
                }

                if(SpiderInfoDatabase.IsSecondSpider() && TutorialSystem.tutorialState <= (int)TutorialSystem.TS.gotoClean1)
                {
                    Debug.Log("TUTORIAL: Setting OPEN_CRATE objective.");
                    GoalSystem.instance.ModifyObjectiveValue("OPEN_CRATE", 1);
                    GoalSystem.instance.ActivateGoalsWithObjectiveName("COMPLETE_" + SpiderInfoDatabase.activeSpiderSpecies);
                    GoalSystem.instance.ActivateGoalsWithObjectiveName("MOLTJUVENILE_" + SpiderInfoDatabase.activeSpiderSpecies);
                    TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.brokenARCrate);
                }
            }
        }
        else
        {
            Debug.Log("Triggering dialog for nickname for spider: " + spider);
            _renameSpecies = spider;
            NativeDialogs.Instance.ShowPromptMessageBox("Name your " + Util.CapitalizeFirst(Util.CamelCaseSplitToString(SpiderInfoDatabase.activeSpiderInfo.species)), string.Empty, 
                MAX_USER_DEFINED_NAME, new string[]{"Ok"}, false, delegate (string outstring, string btn) {
                    if(string.IsNullOrEmpty(outstring))
                    {
                        outstring = Util.CamelCaseSplitToString(spider);
                    }

                    // Stripping comes before truncation: "Mr. Legs!" becomes "Mr Legs", then
                    // anything past 18 characters is cut.
                    outstring = _StripNonAlphanumeric(outstring);

                    if(outstring.Length > MAX_USER_DEFINED_NAME)
                    {
                        outstring = outstring.Substring(0, MAX_USER_DEFINED_NAME);
                    }

                    SpiderInfoDatabase.SpiderUnlockData lastAnimal = SpiderInfoDatabase.activeUnlockData;
                    if(lastAnimal != null)
                    {
                        // The naming objective and bars are only triggered when the spider had no
                        // nickname yet.
                        if(string.IsNullOrEmpty(lastAnimal.nickname) && GoalSystem.instance != null)
                        {
                            GoalSystem.instance.ModifyObjectiveValue("NAME_SPIDER", 1);
                            ShowMenuAndCurrency();
                        }
                        SpiderInfoDatabase.SetFirstDeliveryFalse();
                        lastAnimal.SetNickname(Util.CapitalizeNames(outstring), true);

                        _SendStatsOverviewData();
                        _SendStatsAlerts(false);
                        RSPCore.instance.GenerateOrUpdateSpiderNotification();

                        SpiderInfoDatabase.activeUnlockData.SpiderActivated();
                        instance.ShowMenuAndCurrency();
                        // For the second spider before gotoClean1, naming completes the crate
                        // objective and starts that spider's goals.
                        if(SpiderInfoDatabase.IsSecondSpider() && TutorialSystem.tutorialState <= (int)TutorialSystem.TS.gotoClean1)
                        {
                            Debug.Log("TUTORIAL: Setting OPEN_CRATE objective.");
                            GoalSystem.instance.ModifyObjectiveValue("OPEN_CRATE", 1);
                            GoalSystem.instance.ActivateGoalsWithObjectiveName("COMPLETE_" + SpiderInfoDatabase.activeSpiderSpecies);
                            GoalSystem.instance.ActivateGoalsWithObjectiveName("MOLTJUVENILE_" + SpiderInfoDatabase.activeSpiderSpecies);
                            TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.brokenARCrate);
                        }

                        if(spider.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase))
                        {
                            CallMovieMethod("ShowTRUGamePrompt", string.Empty);
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Renames for coins; the editor path skips the charge, and on devices the cost is charged only
    /// when the new name differs, ignoring case, from the current nickname.
    /// </summary>
    public void RenameCurrentSpiderPaid(string cost)
    {
        string spider = SpiderInfoDatabase.activeSpiderSpecies;
        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            SpiderInfoDatabase.SpiderUnlockData unlockData = SpiderInfoDatabase.GetUnlockedData(spider);
            if(unlockData != null)
            {
                if(GoalSystem.instance != null)
                {
                    Debug.Log("Rename in EDITOR");
                    GoalSystem.instance.ModifyObjectiveValue("NAME_SPIDER", 1);
                }
                unlockData.SetNickname(Util.CapitalizeNames(Util.CamelCaseSplitToString(spider)), false);
                RequestActiveUnlockedInfo();
                _SendStatsOverviewData();
                _SendStatsAlerts(false);
            }
        }
        else
        {
            Debug.Log("Triggering dialog for nickname for spider: " + spider);
            _renameSpecies = spider;

            NativeDialogs.Instance.ShowPromptMessageBox("Name your " + Util.CapitalizeFirst(Util.CamelCaseSplitToString(SpiderInfoDatabase.activeSpiderInfo.species)), string.Empty, 
                MAX_USER_DEFINED_NAME, new string[]{"Ok"}, false, delegate (string outstring, string btn) {

                    if(string.IsNullOrEmpty(outstring))
                    {
                        // An empty answer keeps the current display name, so no charge is made.
                        outstring = SpiderInfoDatabase.activeUnlockData.GetDisplayName();
                    }

                    outstring = _StripNonAlphanumeric(outstring);
                    
                    SpiderInfoDatabase.SpiderUnlockData lastAnim = SpiderInfoDatabase.GetUnlockedData(_renameSpecies);
                    if(lastAnim != null)
                    {
                        if(string.IsNullOrEmpty(lastAnim.nickname) && GoalSystem.instance != null)
                        {
                            GoalSystem.instance.ModifyObjectiveValue("NAME_SPIDER", 1);
                            ShowMenuAndCurrency();
                        }
                        string nonSpaceNameFormat = Util.CapitalizeNames(outstring);
                        // A failed coin spend returns before any change to the nickname.
                        if(!lastAnim.nickname.Equals(nonSpaceNameFormat, System.StringComparison.OrdinalIgnoreCase) && !SpendCoins(int.Parse(cost)))
                        {
                            return;
                        }
                        
                        lastAnim.SetNickname(_FirstToUpper(outstring), true);
                        RequestActiveUnlockedInfo();
                        _SendStatsOverviewData();
                        _SendStatsAlerts(false);
                        RSPCore.instance.GenerateOrUpdateSpiderNotification();
                    }
                });
        }

    }

    /// <summary>
    /// Keeps only ASCII letters, digits and spaces, so accented letters are removed: "Zoë" becomes
    /// "Zo".
    /// </summary>
    private string _StripNonAlphanumeric(string str)
    {
        System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9 ]");
        return rgx.Replace(str, string.Empty);
    }

    /// <summary>
    /// "rex" becomes "Rex"; one character is uppercased; null stays null.
    /// </summary>
    private string _FirstToUpper(string str)
    {
        if(str == null)
            return null;

        if(str.Length > 1)
            return char.ToUpper(str[0]) + str.Substring(1);

        return str.ToUpper();
    }

    //tutorial flags
    public void SetSpiderStoreOpen(string open)
    {
        // Only the exact string "YES" opens the store flag.
        if(open == "YES")
        {
            RSPCore.spiderStoreOpen = true;
        }
        else
        {
            RSPCore.spiderStoreOpen = false;
        }
    }

    public void SetRMStoreOpen ()
    {
        TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.openedRMStore);
        BackgroundMusicManager.ChangeTrack("UIRealMoneyShop");
    }

    public void SetSpiderPageOpen ()
    {
        TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.openedSpiderStore);
        BackgroundMusicManager.ChangeTrack("UISpiderShop");
    }
    #endregion

    #region Stats Page
    public void SendStats()
    {
        if(movie != null)
        {
            movie.Invoke("SetupStats", Player.Stats.FlashString());
        }
    }
    #endregion

    #region Plugin request
    public void GeneralPopup(string title, string message)
    {
        if(movie != null)
        {
            // Invokes a two-argument general popup on the root movie.
            movie.Invoke("TriggerGeneralPopup", title, message);
        }
    }
    #endregion

    #region Webserver public customer data exchange
    public void DEBUGLoadWebGoals()
    {
        Debug.Log("Requesting online goals.");
        GoalSystem.instance.LoadGoalsFromWeb("http://goals.example/GoalPoolData.xml");
    }
    #endregion

    public void SetMenuButtonIconNumber (string button, int number)
    {
        if(movie != null)
        {
            // A number of -1 is what _SendStatsAlerts sends to flag alerts without a count.
            movie.Invoke("SetMenuButtonNumberIcon", button, number);
        }
    }

    /// <summary>
    /// Either way the global hand is hidden; showing the demo also sets the tutorial hand trigger
    /// to hide.
    /// </summary>
    public void SetCleaningHandDemoVisible(bool visible)
    {
        if(visible)
        {
            movie.Invoke("ShowCleaningHandDemo");
            ShowHand(0);
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.hide);
        }
        else
        {
            movie.Invoke("HideCleaningHandDemo");
            ShowHand(0);
        }
    }

    public void GeneralPopupClosed()
    {
        Debug.Log("CLOSED GENERAL POPUP");
    }

    /// <summary>
    /// "doubler" is matched ignoring case; "gold" must match exactly, and any other type is
    /// confirmed as gems.
    /// </summary>
    public void ConfirmCurrency(string type, string amount, string reason)
    {
        if(movie != null)
        {
            if(type.Equals("doubler", System.StringComparison.OrdinalIgnoreCase))
            {
                movie.Invoke("ConfirmDoublerPurchase", amount, reason);
            }
            else
            {
                movie.Invoke(type == "gold" ? "ConfirmGoldPurchase" : "ConfirmGemPurchase", amount, reason);
            }
        }
    }

    /// <summary>
    /// Runs when the movie reports a popup closed; restores the photo thumbnail and runs any
    /// follow-up for that popup type.
    /// </summary>
    public void PopupClosed(string type)
    {
        PopupType popType = (PopupType)System.Enum.Parse(typeof(PopupType), type);

        Debug.Log("Popup closed. Type: " + popType.ToString() + "  action: " + goalDismissAction);

        PhotoPreview.ShowThumbnail();
        switch(popType)
        {
            case PopupType.GoldPopup:
            {
                TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.boughtWithGems);
                CallMovieMethod("CloseWelcomeScreen", string.Empty);
            }break;

            case PopupType.GemPopup:
            {
                CallMovieMethod("CloseWelcomeScreen", string.Empty);
                // Rewards deferred in StoreHelper are granted in one goal popup and zeroed, but
                // only when deferred gems are above zero.
                if(StoreHelper.delayedHardCurrency > 0)
                {
                    Player.instance.GiveXP(StoreHelper.delayedXPvalue);
                    Tapsad.instance.AwardHardCurrency(StoreHelper.delayedHardCurrency, true);
                    Tapsad.instance.AwardSoftCurrency(StoreHelper.delayedSoftCurrency, true);
                    PopupManager.instance.TriggerGoalPop("Multiple Goals Complete!", 
                        StoreHelper.delayedSoftCurrency,
                        StoreHelper.delayedHardCurrency, 
                        StoreHelper.delayedXPvalue);
                    StoreHelper.delayedXPvalue = 0;
                    StoreHelper.delayedHardCurrency = 0;
                    StoreHelper.delayedSoftCurrency = 0;
                }
            }break;

            case PopupType.GoalPopup:
            {
                switch(goalDismissAction)
                {
                    case ActionOnGoalDismiss.LoadARScene:
                    {
                        // The AR load needs the unlock scene, the second spider, an unfinished
                        // tutorial and the saved flag, which is cleared before GotoAR.
                        if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && 
                            SpiderInfoDatabase.IsSecondSpider() && 
                            !TutorialSystem.isComplete && 
                            Player.instance.data.GetBool("LoadAROnGoalDismiss"))
                        {
                            Debug.Log("GOAL DISMISSED. AR FLAG SET. LOADING AR SCENE.");
                            Player.instance.data.SetData("LoadAROnGoalDismiss", false);
                            GotoAR(false);
                        }
                    }break;
                    case ActionOnGoalDismiss.LoadSpiderUnlock:
                    {
                        //a level up popup that follows will trigger the load instead
                        if(!Player.instance.DidLastXPLevelUp())
                        {
                            goalDismissAction = ActionOnGoalDismiss.None;
                            LoadLevelByName("SpiderUnlock", false);
                        }
                    }break;
                    case ActionOnGoalDismiss.None:
                    {

                    }break;
                }
            }break;

            case PopupType.LevelUp:
            {
                // When the last XP gain levelled up, the deferred unlock scene load happens here
                // instead of on the goal popup.
                if(Player.instance.DidLastXPLevelUp())
                {
                    if(goalDismissAction == ActionOnGoalDismiss.LoadSpiderUnlock)
                    {
                        goalDismissAction = ActionOnGoalDismiss.None;
                        LoadLevelByName("SpiderUnlock", false);
                    }
                }
                SetScaleformInputLock(false);
            }break;
            
            case PopupType.InfoPage:
            {
                AMenuWasClosed();
                // HumiditySprayer.instance must exist here; the hand stays while the sprayer is
                // active.
                if(!HumiditySprayer.instance.isActive)
                {
                    ShowHand(0);
                }
                SetCorrectHandState("info-1");
                OnTabWindowClosed();
                // Input is released only when no screen cleaning is in progress.
                if(DirtyGlass.instance != null && !DirtyGlass.instance.isCleaning)
                {
                    SetScaleformInputLock(false);
                }
            }break;
            case PopupType.StatsPage:
            {
                AMenuWasClosed();
                if(!HumiditySprayer.instance.isActive)
                {
                    ShowHand(0);
                }
                SetCorrectHandState("stats-1");
                OnTabWindowClosed();
                if(DirtyGlass.instance != null && !DirtyGlass.instance.isCleaning)
                {
                    SetScaleformInputLock(false);
                }
            }break;
            case PopupType.QuestPanel:
            {
                OnTabWindowClosed();
                if(DirtyGlass.instance != null && !DirtyGlass.instance.isCleaning)
                {
                    SetScaleformInputLock(false);
                }
            }break;
            case PopupType.PurpleBar:
            {
                // At the tutorialCompleteIntro step closing this popup lets the completion molt go
                // ahead.
                if(!TutorialSystem.isComplete && TutorialSystem.tutorialState == (int)TutorialSystem.TS.tutorialCompleteIntro)
                {
                    Debug.Log("ALLOWING MOLT PROGRESS");
                    CrateDeliveryController.instance.AllowTutorialCompleteMolting();
                }
            }break;
            case PopupType.Rate:
            {
                MainMenu.instance.TriggerVideoButton(true);
            }break;
        }
    }

    public void ShowHandOnTabbedPopup(string type, string data)
    {

    }

    public void ShowHandOnMenuButton(string target)
    {
        if(movie != null)
        {
            movie.Invoke("ShowMenuButtonHand", target);
        }
    }

    public void TutorialProgression()
    {
        TutorialSystem.instance.IncrementTutorialState();
    }

    public void ShowTutorialMessage(int frameVal)
    {
        if(movie != null)
        {
            movie.Invoke("ShowAMessage", frameVal);
        }
    }

    /// <summary>
    /// Key 0 also hides the menu button hand.
    /// </summary>
    public void ShowHand(int key)
    {
        if(movie != null)
        {
            movie.Invoke("ShowHand", key);
            if(key == 0)
            {
                movie.Invoke("HideMenuButtonHand");
            }
        }
    }

    /// <summary>
    /// The key string is parsed with int.Parse and, unlike the int overload, leaves the menu button
    /// hand alone.
    /// </summary>
    public void ShowHand(string key)
    {
        if(movie != null)
        {
            movie.Invoke("ShowHand", int.Parse(key));
        }
    }

    public void ShowHandByFrameLabel(string label)
    {
        if(movie != null)
        {
            movie.Invoke("ShowHandByLabel", label);
        }
    }

    /// <summary>
    /// Advances the movie's tutorial dialog and clears the delivery refusal flag after the
    /// tutorial.
    /// </summary>
    public void CloseTutorialBox ()
    {
        if(movie != null)
        {
            movie.Invoke("FakeTutorialDialogProgress");
        }

        if(TutorialSystem.isComplete & DeliverySpider.instance != null && DeliverySpider.refusalMessageActive)
        {
            DeliverySpider.refusalMessageActive = false;
        }
    }

    public void ShowRosetteForTutComplete()
    {
        if(movie != null)
        {
            movie.Invoke("ShowRosettePanel");
        }
    }

	public void SetHand (int frame)
	{
        // Sent to the loaded sub-menu as a string.
        CallMovieMethod("SetHand", frame.ToString());
	}

    public void SetStoreHand(int frame)
    {
        CallMovieMethod("SetStoreHand", frame.ToString());
    }

    public void SendGoalDetails()
    {
        GoalSystem.instance.SendToFlash();
    }

    public void SetNumQuests(int num)
    {
        if(movie != null)
        {
            movie.Invoke("SetNumQuests", num.ToString());
        }
    }

    /// <summary>
    /// The integer is cast to TutorialSystem.OtherTriggers and applied only when TutorialSystem
    /// reports the correct spider and scene.
    /// </summary>
    public void SetSpecialTrigger(int trigger)
    {
        Debug.Log("set special trigger, num " + trigger + " correct spider and scene? " + TutorialSystem.correctSpiderAndScene);
        if(TutorialSystem.correctSpiderAndScene)
        {
            TutorialSystem.OtherTriggers newTrigger = (TutorialSystem.OtherTriggers)trigger;
            TutorialSystem.instance.SpecialTrigger(newTrigger);
        }
    }

    public void DebugSkipSwipe()
    {
        GoalSystem.instance.ModifyObjectiveValue("SWIPE_RIGHT", 1);
        GoalSystem.instance.ModifyObjectiveValue("SWIPE_LEFT", 1);
        GoalSystem.instance.ModifyObjectiveValue("TAP_SCREEN", 1);
    }

    public void DebugSkipClean()
    {
        GoalSystem.instance.ModifyObjectiveValue("CLEAN_SCREEN", 1);
    }

    /// <summary>
    /// Updates the info and stats flags from the label, maps the label to a tutorial hand trigger
    /// and records it; for example "stats-1" clears the stats flag, refreshes the badge and sets
    /// the original trigger.
    /// </summary>
    public void SetCorrectHandState(string tab)
    {
        if(tab.Contains("info"))
        {
            _infoActive = !tab.Contains("-1");
        }

        if(tab.Contains("stats"))
        {
            _statsActive = !tab.Contains("-1");
            if(!_statsActive)
            {
                _SendStatsAlerts(true);
            }
        }
            
        if(tab == "info0")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.infoTab0);
        }
        else if(tab == "stats-1" || tab == "original")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.original);
        }
        else if(tab == "hide")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.hide);
        }
        else if(tab == "info1")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.infoTab1);
        }
        else if(tab == "info2")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.infoTab2);
        }
        else if(tab == "info3")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.infoTab3);
        }
        else if(tab == "info4")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.infoTab4);
        }
        else if(tab == "info5")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.infoTab5);
        }
        else if(tab == "stats0")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.statsTab0);
        }
        else if(tab == "stats1")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.statsTab1);
        }
        else if(tab == "stats2")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.statsTab2);
        }
        else if(tab == "stats3")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.statsTab3);
        }
        else if(tab == "stats4")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.statsTab4);
        }
        else if(tab == "stats5")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.statsTab5);
        }
        else if(tab == "food0")
        {
            TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.openedFoodMenu);
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.food0);
        }
        else if(tab == "off")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.off);
        }
        else if(tab == "info-1")
        {
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.original);
            TutorialSystem.instance.SpecialTrigger(TutorialSystem.OtherTriggers.closedInfo);
        }
        else
        {
            // Any unlisted label falls back to the original hand trigger.
            TutorialSystem.instance.SetHandTrigger(TutorialSystem.HandTrigger.original);
        }

        lastTab = tab;
    }

    public void ShowAnywhereHand(string coords)
    {
        if(movie != null)
        {
            movie.Invoke("ShowAnywhereHand", coords);
        }
    }

    public void HideAnywhereHand()
    {
        if(movie != null)
        {
            movie.Invoke("HideAnywhereHand");
        }
    }

    public void ShowFirstTime()
    {
        if(movie != null)
        {
            movie.Invoke("ShowFirstTime");
        }
    }

    public void DEBUGCompleteActiveGoals()
    {
        GoalSystem.instance.ForceCompleteAllActiveGoals();
    }

    public void PlaySlamSound()
    {
        // The shared index is incremented first, so an index of 0 plays "LevelUpImpact1".
        UISoundPlayer.PlaySound("LevelUpImpact" + (++PopupManager.slamSoundIndx), 1f);
    }

    public void TriggerTRUScoreCard(int flies, int moths, int waves, int score, int highscore, bool wasNewHighscore)
    {
        // Sends "tru|flies|moths|waves|score|highscore|YES or NO".
        movie.Invoke("TriggerPopup", "tru|" + flies + "|" + moths + "|" + waves + "|" + score + "|" + highscore + "|" + (wasNewHighscore ? "YES" : "NO"));
    }

    public void TRUPromoButtonPressed()
    {
        movie.Invoke("TriggerBoxConfirm");
    }

    public void LoadTRUScan()
    {
        LoadLevelByName("TRUScan", false);
    }

    public void ReturnFromTRUScan()
    {
        // Queues the ToySpider before loading, so OnTransitionInEnd makes it active.
        SetSpider("ToySpider");
        LoadLevelByName("SpiderUnlock", false);
    }

    #region Advertising Manager
    public void TriggerAdvertScreen(string frame, string title, string message, string cost, bool isRealMoney, bool isSpider, string saleItemID)
    {
        Debug.Log("TriggerAdvertScreen called. Triggering advert via CallMovieMethod");
        // Sends seven '|' fields; the two booleans become YES or NO.
        CallMovieMethod("TriggerAdvertScreen", frame + "|" + title + "|" + 
            message + "|" + cost + "|" + (isRealMoney ? "YES" : "NO") + "|" + (isSpider ? "YES" : "NO") + "|" + saleItemID);
    }

    /// <summary>
    /// "SPIDER:" ids are bought with gems at a price parsed after removing "pr", so "pr40" costs
    /// 40; "ToySpider" opens the box confirm; other ids go through MakeStorePurchase after removing
    /// "ITEM:".
    /// </summary>
    public void AdvertPurchaseRequested()
    {
        Debug.Log("Purchase attempt for advert for : " + MessagesDatabase.activeAdvert.itemID);

        if(MessagesDatabase.activeAdvert.itemID.Contains("SPIDER:"))
        {
            string spid = MessagesDatabase.activeAdvert.itemID.Replace("SPIDER:", string.Empty);
            if(spid.Equals("ToySpider", System.StringComparison.OrdinalIgnoreCase))
            {
                TRUPromoButtonPressed();
            }
            else
            {
                SpiderInfoDatabase.SpiderInfo spInfo = SpiderInfoDatabase.GetSpiderInfo(spid);
                int spCost = int.Parse(spInfo.price.Replace("pr", string.Empty));
                if(SpendGems(spCost))
                {
                    _InternalPurchaseSpider(spid);
                    SendSpiderSheetData();
                    if(RSPCore.useAnalytics)
                    {
                        FFFlurry.LogEventWithParameters("Spider Purchased", new Dictionary<string, string>{{"Species", spid}});
                        FFFlurry.LogEventWithParameters("Advert Spider Purchased", new Dictionary<string, string>{{"Species", spid}});
                    }
                    CallMovieMethod("CloseWelcomeScreen", string.Empty);
                }
            }
        }
        else
        {
            MakeStorePurchase(MessagesDatabase.activeAdvert.itemID.Replace("ITEM:", string.Empty), true);
        }
    }

    public void VisitTRUWebsite()
    {
        Debug.Log("Triggering TRU Website call");
        CallMovieMethod("CloseWelcomeScreen", string.Empty);
        ForceClosePopup();
        // Closes the welcome screen and popups before opening the website.
        Application.OpenURL("http://www.spiders.example/toyredirect");
    }

    public void TRUSpiderNotOwned()
    {
        CallMovieMethod("CloseWelcomeScreen", string.Empty);
    }
    #endregion 

    public void TriggerSaveMessage(string message)
    {
    }

    public void RequestQuestData(GFxValue obj)
    {
        Debug.LogWarning("RequestQuestData has been called.");
        
        // Hands the active goal string to the requesting movie object.
        obj.Invoke("ProcessGoalData", GoalSystem.instance.GetActiveGoalString());
    }

    #region StreakWindow
    /// <summary>
    /// Fills clips "d1" to "d7"; day i counts as reached when i is below the saved streak, so a
    /// streak of 3 marks d1 to d3.
    /// </summary>
    public void RequestStreakData(GFxValue obj)
    {
        int curStreak = Player.instance.data.GetInt("successive_days");

        for(int i = 0; i < 7; i++)
        {
            GFxValue dayClip = obj.GetMember("d" + (i+1));
            GoalSystem.Reward dayReward = RewardList.GetStreakReward(i);
            if(dayClip != null)
            {
                // Soft currency is labelled "gold", every other reward type "gems", giving labels
                // like "50 gold".
                string type = dayReward.type == GoalSystem.Reward.RewardType.SoftCurrency ? "gold" : "gems";
                dayClip.Invoke("Setup", type, dayReward.amount +
                    " " + type, (i < curStreak));
            }
        }
        movie.Invoke("CleanupStreakWindow");
    }
    #endregion

    #region PlayerStatsCard
    public void RequestPlayerStatsData(GFxValue obj)
    {
        obj.Invoke("ProcessStatsData", Player.Stats.FlashString());
    }
    #endregion

    #region Friend Score Card
    public void ForgetFriendCard()
    {
        _friendCardForSending = null;
    }

    /// <summary>
    /// Not logged in gives "NOT_CONNECTED"; otherwise cached scores are sent at once and again when
    /// the fresh fetch finishes, so the card can receive data twice.
    /// </summary>
    public void RequestFriendScores(GFxValue obj)
    {
        _friendCardForSending = obj;
        if(!FFFacebook.IsLoggedIn())
        {
            obj.Invoke("SetFriendData", "NOT_CONNECTED");
            return;
        }
        if(VelreLorFacebook.lastKnownScores != null && VelreLorFacebook.lastKnownScores.Count > 0)
        {
            SendFriendScores();
        }
        VelreLorFacebook.GetFriendScores(SendFriendScores);
    }

    /// <summary>
    /// Builds "name,score|name,score", skipping zero scores and the player's own id; an empty
    /// result sends "NO_FRIENDS".
    /// </summary>
    public void SendFriendScores()
    {
        if(_friendCardForSending != null)
        {
            string friendData = string.Empty;
            if(VelreLorFacebook.lastKnownScores != null && VelreLorFacebook.lastKnownScores.Count > 0)
            {
                foreach(VelreLorFacebook.UserScore sc in VelreLorFacebook.lastKnownScores)
                {
                    if(sc.score == 0 || sc.id.Equals(FB.UserId)) continue;
                    
                    if(friendData.Length > 0)
                    {
                        friendData += "|";
                    }

                    friendData += sc.name + "," + sc.score;
                }
            }

            Debug.LogWarning("Sending friend data to flash: " + friendData);
            _friendCardForSending.Invoke("SetFriendData", friendData.Length > 0 ? friendData : "NO_FRIENDS");
        }
    }
    #endregion
    #region Testing
    /// <summary>
    /// The computed point is only logged.
    /// </summary>
    public void ConvertFlashCoordsToWorldPoint(double x, double y)
    {
        FlashToViewport((float)x, (float)y);
    }

    /// <summary>
    /// Assumes a 1024-wide stage centred on screen: on 1136x640, (100, 160) shifts by 56 to 156,
    /// giving 156 / 1136 = 0.137, and y 160 / 640 = 0.25 flips to 0.75.
    /// </summary>
    public Vector3 FlashToViewport(float x, float y)
    {
        string debugString = "Flash coords received: " + x + "," + y + "\n";
        float screenDiffY = Screen.width - 1024;
        debugString += "screen diff = " + Screen.width + " - 1024 = " + screenDiffY + "\n";
        screenDiffY *= 0.5f;
        
        debugString += "half screen diff = " + screenDiffY + "\n";
        
        float fx = x + screenDiffY;
        fx /= Screen.width;

        debugString += "new x / screen width = " + fx + "\n";
        
        float fy = y;
        fy /= Screen.height;
        
        debugString += "y / screen height = " + fy + "\n";
        
        fy = 1-fy;
        
        debugString += "y flip makes new y = " + fy + "\n";

        debugString += "x and y before viewport to world point: " + fx + "," + fy + "\n";
        
        // The viewport point is projected at the main camera's near clip plane.
        Vector3 viewPoint = Camera.main.ViewportToWorldPoint(new Vector3(fx,
                fy, 
                Camera.main.nearClipPlane));
        debugString += "converted to world point = " + viewPoint + "\n";
        Debug.Log(debugString);

        Debug.Log(fx + ", " + fy);
        return viewPoint;
    }

    //Photo Notification

    public void TriggerProcessNotification(string message, float closeDelayMS = -1)
    {
        // The delay is passed as a double; the default -1 is forwarded unchanged.
        movie.Invoke("TriggerProcessNotification", message, (double)closeDelayMS);
    }

    //Post to FB Popup
    public void TriggerPhotoUploadPopup(string earnText)
    {
        movie.Invoke("TriggerPhotoPopup", earnText);
    }

    /// <summary>
    /// Forwards the answer to the photo preview only when one exists.
    /// </summary>
    public void PhotoUploadPopupResponse(bool response)
    {
        Debug.LogWarning("PhotoUploadResponse: " + response);
        if(PhotoPreview.instance != null)
        {
            if(response)
                PhotoPreview.instance.PostConfirmed();
            else
                PhotoPreview.instance.PostCancelled();
        }
    }

    public void PhotoUploadPopupEnterComplete()
    {
        Debug.LogWarning("PhotoUploadPopupEnterComplete() called");
        if(PhotoPreview.instance != null)
        {
            PhotoPreview.instance.SetVisible(true);
        }
    }

    public void HidePhotoPreview()
    {
        if(PhotoPreview.instance != null)
        {
            // Destroys the preview's whole game object, not just the component.
            UnityEngine.Object.Destroy(PhotoPreview.instance.gameObject);
        }
    }


    public void ReportPhotoResults(string message)
    {
        movie.Invoke("ReportPhotoResults", message);
    }

    public void SetEverplayPopup(GFxValue everplayPopup)
    {
        VideoRecording.instance.SetPopupObject(everplayPopup);
    }

    public void EverplayPopupResponse(bool confirm)
    {
        VideoRecording.instance.PopupResponse(confirm);
    }

    public void TriggerEverplayPopup()
    {
        movie.Invoke("DisplayEverplayPrompt", true);
    }

    public void ShowEverplayThumbnail()
    {
        VideoRecording.instance.ShowThumbnail();
    }

    public void HideEverplayThumbnail()
    {
        VideoRecording.instance.HideThumbnail();
    }

    public void RequestEverplaySettings()
    {
        OptionsPanel.RequestEverplaySettings();
    }

    /// <summary>
    /// Saves the flag and shows the performance warning, whichever value is set.
    /// </summary>
    public void SetEveryplayEnabled(bool enabled)
    {
        Player.instance.data.SetData("RecordReplays", enabled);
        GeneralPopup("Warning", "Recording replays can cause slow performance and memory issues on slower devices.");
    }

    public void SetEveryplayCommentary(string mode)
    {
        VideoRecording.SetCommentaryMode(mode);
    }

    public void WatchEveryplayReplays()
    {
        Everyplay.ShowWithPath("/feed/game");
    }
    #endregion

    #region Sale Data Requests
    /// <summary>
    /// With an active sale, additionalData holds the percent: "25" gives a 0.25 discount for
    /// GetDiscountPrice and the label "25%"; non-spider items get the sale price text instead.
    /// </summary>
    public void CheckForSaleItemForAdvert(GFxValue advertPanel, GFxValue saleMC, string itemID, bool isSpider)
    {
        Debug.Log("Advert panel has requested sale information: " + itemID);
        SalesController.SaleEvent data = SalesController.GetSaleData(itemID);
        if(data != null && data.IsSaleActive())
        {
            if(isSpider)
            {
                advertPanel.Invoke("StartSpiderSale", new object[]{SpiderInfoDatabase.GetDiscountPrice(itemID, float.Parse(data.additionalData) * 0.01f)});
                saleMC.Invoke("SetVisible", true);
                saleMC.GetMember("percent_txt").SetText(data.additionalData + "%");
                SalesController.CreateNewDisplayUpdater(saleMC, data);
            }
            else
            {
                advertPanel.GetMember("buy_txt").SetText(data.saleItem.priceString);
                saleMC.Invoke("SetVisible", true);
                SalesController.CreateNewDisplayUpdater(saleMC, data);
            }
        }
        else
        {
            Debug.Log("No sale data found, or sale is not active.");
        }
    }

    /// <summary>
    /// Checks bars baseName0 to baseName(maxCount-1): each bar after a ProPack bar moves down 150,
    /// and stamps or sale prices follow the panel type.
    /// </summary>
    public void RequestStoreSaleData(GFxValue storeBarContainer, string baseName, int maxCount)
    {
        {
            bool proPackLocked = false;
            for(int i = 0; i < maxCount; i++)
            {
                GFxValue storeBar = storeBarContainer.GetMember(baseName + i.ToString());
                if(storeBar != null)
                {
                    GFxValue itemMem = storeBar.GetMember("itemID");
                    GFxValue panelType = storeBar.GetMember("panelType");
                    if(itemMem != null)
                    {
                        if(itemMem.GetString().Equals("ProPack", System.StringComparison.OrdinalIgnoreCase))
                        {
                            proPackLocked = true;
                        }
                        else if(proPackLocked)
                        {
                            Scaleform.SFDisplayInfo dispInfo = storeBar.GetDisplayInfo();
                            dispInfo.Y += 150;
                            storeBar.SetDisplayInfo(dispInfo);
                        }

                        // Facebook, Rate and TRUScan bars are stamped from saved or login state;
                        // other bars switch to sale prices and get a stamp when the item isn't
                        // eligible for sale.
                        if(panelType.GetString().Equals("Facebook", System.StringComparison.OrdinalIgnoreCase))
                        {
                            if(FFFacebook.IsLoggedIn())
                            {
                                storeBar.Invoke("ShowStamp");
                            }
                        }
                        else if(panelType.GetString().Equals("Rate", System.StringComparison.OrdinalIgnoreCase))
                        {
                            if(Player.instance.data.GetBool("HasRated"))
                            {
                                storeBar.Invoke("ShowStamp");
                            }
                        }
                        else if(panelType.GetString().Equals("TRUScan", System.StringComparison.OrdinalIgnoreCase))
                        {
                            if(Player.instance.data.GetBool("AutomaticSpiderUnlock"))
                            {
                                Debug.LogWarning("TRUScan found, showing stamp");
                                storeBar.Invoke("ShowStamp");
                            }
                        }
                        else
                        {
                            StoreHelper.StoreItem item = StoreHelper.GetItem(itemMem.GetString());
                            SalesController.SaleEvent data = SalesController.GetSaleData((string)itemMem);
                            if(data != null && data.IsSaleActive())
                            {
                                storeBar.Invoke("SwapToSale", new object[]{data.saleItem.priceString});
                                SalesController.CreateNewDisplayUpdater(storeBar.GetMember("inner_mc").GetMember("sale_mc"), data);
                            }

                            if(item != null && !item.EligibleForSale())
                            {
                                storeBar.Invoke("ShowStamp");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only premium panels are checked; an active sale shows the discounted price and percent and
    /// starts a countdown on timer_mc.
    /// </summary>
    public void RequestSpiderSaleData(GFxValue panelContainer, string baseName, int maxCount)
    {
        {
            for(int i = 0; i < maxCount; i++)
            {
                GFxValue store = panelContainer.GetMember(baseName + i.ToString());
                if(store != null && (bool)store.GetMember("premium"))
                {
                    GFxValue mem = store.GetMember("spiderName");
                    if(mem != null)
                    {
                        Debug.LogWarning("Premium spider found, check for sale: " + (string)mem);
                        SalesController.SaleEvent data = SalesController.GetSaleData((string)mem);
                        if(data != null && data.IsSaleActive())
                        {
                            Debug.LogWarning("Spider sale match found for spider: " + (string)mem);
                            store.Invoke("StartSale", new object[]{
                                SpiderInfoDatabase.GetDiscountPrice((string)mem, float.Parse(data.additionalData) * 0.01f), data.additionalData + "%"}
                            );
                            SalesController.CreateNewDisplayUpdater(store.GetMember("timer_mc"), data);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the countdown updater registered under this timer id.
    /// </summary>
    public void UnregisterSaleTimerDisplay(string timerID)
    {
        Debug.LogWarning("UnregisterSaleTimerDisplay() called.");
        SalesController.DestroySaleTimerDisplayUpdate(timerID);
    }
    #endregion
}
