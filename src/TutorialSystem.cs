/*
 * Runs the tutorial as a numbered step machine that LateUpdate drives once per frame. Setup loads
 * the saved step, rewinds it by one except for 29 to 33, and re-enters it through
 * IncrementTutorialState. That method moves forward, clears every per-step flag and trigger, hides
 * the pointer and saves the new step. Other code feeds the machine through SpecialTrigger,
 * SetHandTrigger and SetTutorialQueued. Each case checks the scene and the spider, then drives
 * ScaleformMovie, PopupManager and GoalSystem. TutorialComplete ends the run by saving 29, raising
 * the player to level 5 and activating the regular goals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that runs the tutorial as a numbered state machine. The current state is persisted
/// under "TutorialState". Each frame, LateUpdate runs the case for that state. Advancing always
/// goes through IncrementTutorialState, which clears all per-state flags.
/// </summary>
public class TutorialSystem : BaseObject
{
	/// <summary>
	/// Player data key. It is set true both when the AR goal is given in state 28 and when the
	/// tutorial is reset.
	/// </summary>
	public const string TRIGGER_AR_ON_DISMISS = "LoadAROnGoalDismiss"; //player data key.
	
	/// <summary>
	/// Named step numbers. Several states (for example 1, 6 to 9 and 16 to 19) have no named
	/// constant.
	/// </summary>
	public const int TUTORIAL_STATE_FOR_LOAD_ROSTER = 2;	
	/// <summary>
	/// The constants are the case labels LateUpdate switches on, and the TS enum is built from
	/// them. Changing one value moves every TS name that uses it, and every outside comparison
	/// against it, to a different step.
	/// </summary>
	public const int TUTORIAL_STATE_FOR_QUEST = 4;
	public const int TUTORIAL_STATE_FOR_INFO = 5;
	public const int TUTORIAL_STATE_FOR_STATS = 20;
	public const int TUTORIAL_STATE_FOR_POST_MOLT = 28;
	public const int TUTORIAL_STATE_FOR_AR = 29;
	public const int TUTORIAL_STATE_FOR_END_AR = 35;
	public const int TUTORIAL_STATE_FOR_FOOD = 15;
	public const int TUTORIAL_STATE_FOR_ENABLE_CLEANUP = 23;
	public const int TUTORIAL_STATE_FOR_SCREEN_CLEAN = 22;
	public const int TUTORIAL_STATE_FOR_STORE = 10;
	public const int TUTORIAL_STATE_FOR_INTERACT1 = 3;
	public const int TUTORIAL_STATE_FOR_INTERACT2 = 14;
	public const int TUTORIAL_STATE_FOR_SPIDER2 = 13;

	/// <summary>
	/// Step names the movie code compares tutorialState with, mapped onto the numbered steps
	/// below. Names for the same step share its number.
	/// </summary>
	public enum TS
	{
		brokenSpiderRequest0 = 1,	// first crate opened in the unlock scene
		/// <summary>
		/// goToQuests and introInfo0 share the value 4, so comparing tutorialState with either name
		/// gives the same result. Turning a shared value back into a name with ToString may return
		/// any of the names that carry it.
		/// </summary>
		goToQuests = TUTORIAL_STATE_FOR_QUEST,
		introInfo0 = TUTORIAL_STATE_FOR_QUEST,	// menu bar shown in the unlock scene
		gotoInfo0 = TUTORIAL_STATE_FOR_INFO,
		openInfo0 = TUTORIAL_STATE_FOR_INFO,
		tutorialInfoTab0 = 6,
		introClean = 8,				// back to the roster
		greetMerchant = TUTORIAL_STATE_FOR_STORE,
		greetMerchant2 = 11,
		buySecondCrate0 = TUTORIAL_STATE_FOR_SPIDER2,
		gotoOpenFood = TUTORIAL_STATE_FOR_FOOD,
		openIntroStats0 = TUTORIAL_STATE_FOR_STATS,
		gotoClean1 = TUTORIAL_STATE_FOR_STATS,
		introHappinessFilling = TUTORIAL_STATE_FOR_SCREEN_CLEAN,
		returnToUnlock0 = TUTORIAL_STATE_FOR_ENABLE_CLEANUP,
		tutorialCompleteIntro = 26,	// molt in progress
		bridgeToAR = TUTORIAL_STATE_FOR_POST_MOLT,
		gotoAR1 = TUTORIAL_STATE_FOR_POST_MOLT,
		firstAREnterance = TUTORIAL_STATE_FOR_POST_MOLT,
		triggerARTutorial = TUTORIAL_STATE_FOR_AR,
		resetVideoWatched = TUTORIAL_STATE_FOR_AR,
		completeFirstDrop = TUTORIAL_STATE_FOR_AR	// also the state a finished tutorial is saved as
	}
	
	
	/// <summary>
	/// Set on the first frame a step's case runs with its scene check passing. It gates the popup
	/// and every hand refresh. Only IncrementTutorialState clears it. Case 29 also reads it to tell
	/// that the AR block has begun before it sends the state back.
	/// </summary>
	bool doneOnce;
	/// <summary>
	/// The state number. A value of -1 means reset or not started, and 100 is used by SkipTutorial
	/// and state 36.
	/// </summary>
	public static int tutorialState
	{ get; private set; }
	
	
	/// <summary>
	/// The numeric values are explicit. Anything that maps hand triggers by number elsewhere
	/// depends on them.
	/// </summary>
	public enum HandTrigger
	{
		/// <summary>
		/// original is the zero value, so handTrigger holds original until SetHandTrigger is first
		/// called.
		/// </summary>
		original = 0,
		infoTab0 = 1,
		infoTab1 = 2,
		infoTab2 = 3,
		infoTab3 = 4,
		infoTab4 = 5,
		infoTab5 = 6,
		statsTab0 = 7,
		statsTab1 = 8,
		statsTab2 = 9,
		statsTab3 = 10,
		statsTab4 = 11,
		statsTab5 = 12,
		food0 = 13,
		foodm1 = 14,
		tapSpider = 15,
		swipeL = 16,
		swipeR = 17,
		/// <summary>
		/// Most steps require handTrigger != off in their scene check, so off pauses the current
		/// step and sends it to its else branch. The -1, 27, 33 and 36 cases do not test it.
		/// </summary>
		off = 18,
		/// <summary>
		/// On their next refresh, most steps treat hide by stopping the menu glow and calling
		/// ShowHand(0).
		/// </summary>
		hide = 19,
		menubar = 20,
		SwipeUp = 21,
        ARButt = 22,
	};
	public enum OtherTriggers
	{
		
		/// <summary>
		/// none has no flag in AllTriggers. SpecialTrigger(none) only stores it and may request a
		/// hand refresh.
		/// </summary>
		none,
		closeDialog,
		closedQuest,
		boughtInfo1,
		boxidle,
		openQuest,
		loadedRoster,
		openedRMStore,
		boughtWithGems,
		triedToBuy,
		openedSpiderStore,
		openedFoodMenu,
		closedInfo,
		createdARCrate,
		brokenARCrate,
		movedARSpider,
		photoARSpider,
		checkAttrib,
		openMenuBar
			
	}
	
	/// <summary>
	/// Setup sets this true after its own increment, and IncrementTutorialState clears it, so it
	/// stays true only while the resumed step is current. States 22 and 25 consume it on their
	/// first refresh to point at the Stats button.
	/// </summary>
	bool initialHandFix;
	/// <summary>
	/// Becomes true only when a step's queued setup runs, and is cleared on every state change.
	/// Until then, SetHandTrigger and SpecialTrigger store their value without requesting a redraw.
	/// </summary>
	bool readyToSetHands;
	
	/// <summary>
	/// Static so that other code can request a hand refresh. Only read once readyToSetHands is set.
	/// </summary>
	public static bool needToSetHands = false;
	
	/// <summary>
	/// One flag per OtherTriggers value except none. All flags are cleared on every state change.
	/// </summary>
	public struct AllTriggers
	{
		public bool closeDialog;
		public bool closedQuest;
		public bool boughtInfo1;
		public bool boxidle;
		public bool openQuest;
		public bool loadedRoster;
		public bool openedRMStore;
		public bool boughtWithGems;
		public bool triedToBuy;
		public bool openedSpiderStore;
		public bool openedFoodMenu;
		public bool closedInfo;
		public bool createdARCrate;
		public bool brokenARCrate;
		public bool movedARSpider;
		public bool photoARSpider;
		public bool checkAttrib;
		public bool openMenuBar;
		
	}
	/// <summary>
	/// AllTriggers is a struct held by value. SpecialTrigger, LateUpdate and the reset methods
	/// change the flags through this field. A copy taken into a local would not see later changes.
	/// </summary>
	AllTriggers allTriggers = new AllTriggers();
    /// <summary>
    /// Its lines become _messages. ParseMessages clears the reference after use, so a later Setup
    /// keeps the array that was already parsed.
    /// </summary>
    public TextAsset tutorialMessages;

	/// <summary>
	/// Set by SetTutorialQueued, or by steps 7, 9, 17, 18, 19, 25 and 29, which queue themselves.
	/// Cleared only inside a case whose scene check passes, or by case 36. IncrementTutorialState
	/// leaves it unchanged.
	/// </summary>
	bool tutorialQueued = false;
	
	private static TutorialSystem _instance = null;
	/// <summary>
	/// Falls back to a scene search if CustomStart has not yet assigned the instance.
	/// </summary>
	public static TutorialSystem instance
	{
		get
		{
			// Unity's object truth test treats a destroyed instance as missing, so a destroyed
			// singleton triggers a new scene search.
			if (!_instance)
			{
				// FindObjectOfType returns null when no active TutorialSystem exists, so callers
				// of instance can still receive null.
				_instance = (TutorialSystem)FindObjectOfType(typeof(TutorialSystem));
			}
			return _instance;
		}
	}
	/// <summary>
	/// Indexed by fixed numbers in LateUpdate. The highest index used is 32, so the text asset
	/// needs at least 33 lines.
	/// </summary>
	string[] _messages = null;
	HandTrigger handTrigger;
	/// <summary>
	/// Holds the last value passed to SpecialTrigger. Every state change resets it to none.
	/// </summary>
	OtherTriggers specialTrigger;
	
	/// <summary>
	/// The first instance becomes the persistent singleton. Later copies destroy themselves so only
	/// one state machine runs.
	/// </summary>
	protected override void CustomStart()
	{
		// _instance can already equal this when the instance getter found this object before
		// CustomStart ran. In that case Setup still runs.
		if(_instance == null || _instance == this)
		{
			
			
			//If I am the first instance, make me the Singleton
			_instance = this;
			// The object survives scene loads, so doneOnce, tutorialQueued and the hand flags
			// persist across scenes. OnLevelWasLoaded clears only the trigger flags.
			DontDestroyOnLoad(gameObject);			
			Setup();
			
		
			
			
		}
		else
		{
			Destroy(gameObject);
		}
		
		
	}
	/// <summary>
	/// Static and never assigned in this class. State -1 waits for it to be true together with
	/// openedSpiderStore.
	/// </summary>
	public static bool seenWelcome = false;
	/// <summary>
	/// Setup loads it from the TutorialComplete player key, and TutorialComplete sets it true. This
	/// class never sets it back to false, except when Setup reloads a false value.
	/// </summary>
	public static bool isComplete = false;
	
	/// <summary>
	/// A one-shot flag with a different use in each state. State 7 uses it to show message 7 once.
	/// State 25 uses it to send one refresh under original to the molt button. Every state change
	/// clears it.
	/// </summary>
	bool ignoreOne = false;
	
	/// <summary>
	/// Loads the saved state, parses the popup texts and re-enters the current step; the shared stores
	/// then take the player. Player.instance must exist here.
	/// </summary>
	public void Setup()
	{
		
		
		// Read first so the rewind below works on the stored step.
		tutorialState = Player.instance.data.GetInt("TutorialState");
		// Writes the loaded value straight back, so a missing key is stored with whatever GetInt
		// returned.
		Player.instance.data.SetData("TutorialState", tutorialState);
		ParseMessages();
		
		// States 29 to 33 are kept as stored. Every other stored state is decremented here,
		// because IncrementTutorialState below adds one back. That increment also clears the
		// per-state flags and doneOnce, so the step's popup plays again. Example: a stored 12
		// restarts at 12, and a stored 30 resumes at 31.
		if(tutorialState>=TUTORIAL_STATE_FOR_AR && tutorialState<34)
		{
		}
		else
		{
			// Example: a stored 100 from SkipTutorial becomes 99 and returns to 100 after the
			// increment, and no case handles 100. A stored -1 becomes -2 and returns to -1, the
			// reset state.
			tutorialState--;
		}
		
		
		// Level 5 or higher, or reaching the AR steps, counts as a finished tutorial even if state
		// 36 was never reached.
		if( Player.instance.currentXPLevel>=5 ||tutorialState>=TUTORIAL_STATE_FOR_AR)
		{
			Player.instance.data.SetData("TutorialComplete", true);
		}
		
		isComplete = Player.instance.data.GetBool("TutorialComplete");
		
		
		
		// Re-enters the rewound step. It adds one back, hides the pointer and saves the step, and
		// ParseMessages has already run so the step's popup text is available.
		IncrementTutorialState();
		// Must follow the increment, because IncrementTutorialState clears initialHandFix.
		initialHandFix = true;
		// The tutorial is complete but the player is still under level 5. The movie finishes its
		// own tutorial handling here. TutorialComplete is what raises the level, so this path does
		// not.
		if(isComplete  && Player.instance.currentXPLevel<5 && ScaleformMovie.instance != null)
		{
			
			ScaleformMovie.instance.CompleteTutorialOnStart();
		}
		
		// The Flash scenes' shared code reads the loaded player and its tutorial state from the NGUI stores.
		GoalDataController.UpdateFromFlashPlayer();
	}
	/// <summary>
	/// One popup text per line, indexed by _messages[n]. Pipes are replaced with '~', presumably
	/// because '|' separates movie method arguments. The text asset is unloaded and cleared, so
	/// parsing runs only once.
	/// </summary>
	void ParseMessages()
	{
		if (tutorialMessages != null)
        {
            // The text is split on '\n' only, so any '\r' stays at the end of each message passed
            // to the popup.
            _messages = tutorialMessages.text.Split('\n');
            for (int i = 0; i < _messages.Length; i++)
            {
                _messages[i] = _messages[i].Replace('|', '~');
            }
            Resources.UnloadAsset(tutorialMessages);
            tutorialMessages = null;
		}
	}
	
	/// <summary>
	/// Stores the hand trigger. The hands are redrawn next frame only if the current step has
	/// already finished queuing.
	/// </summary>
	public void SetHandTrigger(HandTrigger trigger)
	{
		handTrigger = trigger;
		if(readyToSetHands)
		{
			needToSetHands = true;
		}
		
	}
	/// <summary>
	/// Sets 12 so the increment lands on state 13 (TUTORIAL_STATE_FOR_SPIDER2) with fresh flags.
	/// </summary>
	public void JumpToSpider2()
	{
		tutorialState = 12;
		GoalSystem.instance.ActivateGoal("Unpack the second spider.");
		IncrementTutorialState();
	}
	public int GetTutorialState()
	{
		return tutorialState;
	}
	/// <summary>
	/// Latches the matching flag until the next state change or scene load. Repeated calls have no
	/// further effect.
	/// </summary>
	public void SpecialTrigger(OtherTriggers trigger)
	{
		// Each OtherTriggers value except none sets its own flag. A flag stays true until
		// IncrementTutorialState or a scene load clears it, and loadedRoster survives the scene
		// load.
		specialTrigger = trigger;
		if(specialTrigger == OtherTriggers.boughtInfo1)
		{
			allTriggers.boughtInfo1 = true;
		}
		if(specialTrigger == OtherTriggers.boxidle)
		{
			allTriggers.boxidle = true;
		}
		if(specialTrigger == OtherTriggers.closeDialog)
		{
			allTriggers.closeDialog = true;
		}
		if(specialTrigger == OtherTriggers.closedQuest)
		{
			allTriggers.closedQuest = true;
		}
		if(specialTrigger== OtherTriggers.openQuest)
		{
			allTriggers.openQuest = true;
		}
		if(specialTrigger == OtherTriggers.loadedRoster)
		{
			allTriggers.loadedRoster = true;
		}
		if(specialTrigger == OtherTriggers.openedRMStore)
		{
			allTriggers.openedRMStore = true;
		}
		if(specialTrigger == OtherTriggers.boughtWithGems)
		{
			allTriggers.boughtWithGems = true;
		}
		if(specialTrigger == OtherTriggers.triedToBuy)
		{
			allTriggers.triedToBuy = true;
		}
		if(specialTrigger == OtherTriggers.openedSpiderStore)
		{
			allTriggers.openedSpiderStore = true;
		}	
		if(specialTrigger == OtherTriggers.openedFoodMenu)
		{
			allTriggers.openedFoodMenu = true;
		}
		if(specialTrigger == OtherTriggers.closedInfo)
		{
			allTriggers.closedInfo = true;
		}
		if(specialTrigger == OtherTriggers.createdARCrate)
		{
			allTriggers.createdARCrate = true;
		}
		if(specialTrigger == OtherTriggers.brokenARCrate)
		{
			allTriggers.brokenARCrate = true;
		}
		if(specialTrigger == OtherTriggers.movedARSpider)
		{
			allTriggers.movedARSpider = true;
		}
		if(specialTrigger == OtherTriggers.photoARSpider)
		{
			allTriggers.photoARSpider = true;
		}
		if(specialTrigger == OtherTriggers.checkAttrib)
		{
			allTriggers.checkAttrib = true;
		}
		if(specialTrigger==OtherTriggers.openMenuBar)
		{
			allTriggers.openMenuBar = true;
		}
		// A trigger also requests a redraw once the step's setup has run. This lets refresh
		// branches that read flags, such as state 4's openQuest test, update the pointer.
		if(readyToSetHands)
		{
			needToSetHands = true;
		}
	}
	/// <summary>
	/// Clears only closeDialog. Every other latched flag keeps its value.
	/// </summary>
	public void ResetDialogTrigger()
	{
		
		allTriggers.closeDialog = false;
	}
	
	/// <summary>
	/// Most cases write this every frame: true when the step's scene and spider check passes, false
	/// otherwise. State 7 and the second-spider branch of state 13 write false even in their own
	/// scene.
	/// </summary>
	public static bool correctSpiderAndScene = false;
	/// <summary>
	/// LateUpdate runs the current step. Most steps follow the same pattern. doneOnce shows the
	/// step's popup once. tutorialQueued is set from outside through SetTutorialQueued, typically
	/// after the popup is dismissed, and starts the step: goals, unlock buttons and hands.
	/// needToSetHands redraws the pointer for the current handTrigger. In any other scene or
	/// spider, the pointer and glow are hidden.
	/// </summary>
	public void LateUpdate()
	{
		// LateUpdate runs after every Update, so a trigger raised during this frame's Update is
		// handled in the same frame.
		switch(tutorialState)
		{
		case -1:
			
			
			// The reset state waits for both the spider store and the welcome screen before
			// starting state 0.
			if(allTriggers.openedSpiderStore && seenWelcome)
			{
				IncrementTutorialState();	
			}
			break;
		case 0:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					PopupManager.instance.TriggerTutorialPop(_messages[0]);
					
				}
				// Cleared in the same frame, so the goal is activated only once per queue.
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					GoalSystem.instance.ActivateGoal("Reveal your first creepy arachnid by tapping the crate to smash it open.");
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					// hide sets hand 0, stops the glow and shows hand 0. Any other trigger sets
					// hand 4 without calling ShowHand.
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.SetHand(0);
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
					}
					else
					{
						ScaleformMovie.instance.SetHand(4);
					}
					needToSetHands = false;
				}
				
				
			}
			else if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock)
			{
				// Entering the unlock scene advances to 1 whether or not the state 0 popup or goal
				// has happened.
				IncrementTutorialState();	
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
			
		case 1:
			
			// Keeps the tutorial box closed until the crate reports it is idle.
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && allTriggers.boxidle == false)
			{
				ScaleformMovie.instance.CloseTutorialBox();
			}
			// The step needs the crate to be idle and the first spider to be shown. The popup also
			// waits for the movie's seenWelcomeScreen flag, so on other frames doneOnce stays
			// false and no refresh runs.
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && allTriggers.boxidle==true && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false && ScaleformMovie.instance.seenWelcomeScreen)
				{
					doneOnce = true;
					
					PopupManager.instance.TriggerTutorialPop(_messages[1]);
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
				}
				if(needToSetHands&& doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(6);
						
					}
					needToSetHands= false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 2:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					
					// Closes the box before opening the popup, so the previous step's tutorial box
					// does not remain under this one.
					ScaleformMovie.instance.CloseTutorialBox();
					
					PopupManager.instance.TriggerTutorialPop(_messages[2]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					  
					GoalSystem.instance.ActivateGoal("Name your fearsome spider.");
					
				}
				// Unlike most steps, this block runs every frame once the popup has shown. The
				// dialog check does not wait for a hand refresh.
				if(doneOnce && tutorialQueued==false)
				{
					if(needToSetHands)
					{
						if(handTrigger == HandTrigger.hide)
						{
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
						}
						else
						{
							ScaleformMovie.instance.ShowHand(0);
							
						}
						needToSetHands=false;
					}
					// Each closed dialog in this step opens the rename prompt once and then
					// consumes the flag.
					if(allTriggers.closeDialog==true)
					{
						ScaleformMovie.instance.RenameCurrentSpider();
						allTriggers.closeDialog = false;
					}
					
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			break;
		case 3:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					
					PopupManager.instance.TriggerTutorialPop(_messages[3]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					GoalSystem.instance.ActivateGoal("Use the touch screen to play with your spider by tapping and dragging.");
					if(DeliverySpider.instance!=null)
					{
						DeliverySpider.instance.DoTheHappyDance();
					}
					
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					// original points with hand 6. tapSpider picks its hint from the interact
					// goal's objectives below.
					if(handTrigger == HandTrigger.original)
					{
						ScaleformMovie.instance.ShowHand(6);
					}
					else if(handTrigger == HandTrigger.tapSpider)
					{
						// TAP_SCREEN and SWIPE_RIGHT are objectives of the interact goal. The hand
						// hint follows whichever one is still at zero.
						if(GoalSystem.instance.GetGoalProgress("Use the touch screen to play with your spider by tapping and dragging.","TAP_SCREEN") !=0 )
						{
							if(GoalSystem.instance.GetGoalProgress("Use the touch screen to play with your spider by tapping and dragging.","SWIPE_RIGHT") ==0 )
							{
								// This passes 14 as a hand id, TUTORIAL_STATE_FOR_INTERACT2, not
								// as a state.
								ScaleformMovie.instance.ShowHand(TUTORIAL_STATE_FOR_INTERACT2);
							}
							else
							{
								ScaleformMovie.instance.ShowHand(6);
							}
						}
						else
						{
							ScaleformMovie.instance.ShowHand(6);
						}
					}
					else if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands= false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			
			break;
			
		case 4:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[4]);
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					GoalSystem.instance.ActivateGoal("Unlock and view all the tabs on the information card.");
					// Tops soft currency up to exactly 50. Example: 30 coins gets 20 more, and 50
					// or more gets nothing.
					if(Tapsad.instance.softCurrency <50)
					{
						Tapsad.instance.AwardSoftCurrency(50-Tapsad.instance.softCurrency, false,false);
					}
                    // Order inside the setup: show the Quest unlock button, schedule the menu bar
                    // to open, reset the glow, make the Quest button glow, then call
                    // ShowFirstTime.
                    ScaleformMovie.instance.ShowAnUnlockButton("Quest");

					StartCoroutine(DelayedForceOpen());
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.SetMenuButtonGlow("Quest");
					ScaleformMovie.instance.ShowFirstTime();
					
				}
				if(doneOnce && tutorialQueued==false)
				{
					// The check runs before the hand code in this frame. After advancing, the hand
					// code below still runs once under the new state's reset flags.
					if(allTriggers.closedQuest== true)
					{
						IncrementTutorialState();
					}
					
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
					}
					else if(allTriggers.openQuest == false)
					{
						
						if(needToSetHands)
						{
							ScaleformMovie.instance.SetMenuButtonGlow("Quest");
							ScaleformMovie.instance.ShowHand(1);
							ScaleformMovie.instance.ShowHandOnMenuButton("Quest");
							needToSetHands = false;
						}
					}
					else if(allTriggers.openQuest == true)
					{					
						// This branch does not clear needToSetHands. While the quest panel is
						// open, the box, glow and pointer are cleared on every frame until
						// closedQuest advances the step.
						ScaleformMovie.instance.CloseTutorialBox();
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(needToSetHands)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						needToSetHands= false;
					}
					
					
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			
			
			break;
		case 5:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[5]);
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
                    ScaleformMovie.instance.ShowAnUnlockButton("Info");

					StartCoroutine(DelayedForceOpen());
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.SetMenuButtonGlow("Info");
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger ==HandTrigger.original)
					{
						// original draws the glow and the pointer on the Info button. infoTab0
						// moves to state 6, and any other trigger keeps the glow but hides the
						// pointer.
						ScaleformMovie.instance.SetMenuButtonGlow("Info");
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Info");
						
					}
					else if(handTrigger == HandTrigger.infoTab0)
					{
						// Reaching the first info tab moves on to state 6.
						IncrementTutorialState();
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);						}
					else
					{
						ScaleformMovie.instance.SetMenuButtonGlow("Info");
						ScaleformMovie.instance.ShowHand(0);

						
					}
					
					
					needToSetHands = false;
					
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 6:
			
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[6]);
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					ScaleformMovie.instance.StopMenuButtonGlow();
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger ==HandTrigger.original)
					{
						ScaleformMovie.instance.SetMenuButtonGlow("Info");
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Info");
						
					}
					else if(handTrigger == HandTrigger.infoTab0)
					{
						// Points at the habitat tab until it is unlocked, then advances.
						if(SpiderInfoDatabase.activeUnlockData.unlockedInfo.Contains("habitat") == false)
						{
							// Movie method arguments are joined with '|', here a glow target and a
							// tab name. This is the reason ParseMessages replaces pipes in the
							// message text.
							ScaleformMovie.instance.ShowHand(16);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "infoDisc|habitat");
							ScaleformMovie.instance.ShowHandOnTabbedPopup("disc", "habitat");
						}
						else
						{
							IncrementTutorialState();
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
						}
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);

						
					}
					
					
					
					needToSetHands = false;
					
				}
				
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			break;
		case 7:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				// This step writes false even in its own scene. Other code reading
				// correctSpiderAndScene sees false throughout state 7.
				correctSpiderAndScene = false;
				if (doneOnce == false)
				{
					doneOnce = true;
					
					// This step has no popup of its own. It queues itself to set up hands straight
					// away.
					tutorialQueued = true;
					
					// ignoreOne makes sure the message 7 popup fires only once, after all tabs are
					// unlocked.
					ignoreOne = true;
					
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					
				}
				
				// Checked every frame before the refresh. The card must be closed and the all-tabs
				// goal complete; either condition alone does not advance.
				if(allTriggers.closedInfo == true && GoalSystem.instance.GoalIsComplete("Unlock and view all the tabs on the information card."))
				{
					IncrementTutorialState();
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger ==HandTrigger.original)
					{
						ScaleformMovie.instance.SetMenuButtonGlow("Info");
						if(GoalSystem.instance.GoalIsComplete("Unlock and view all the tabs on the information card."))
						{
							ScaleformMovie.instance.ShowHand(0);
						}
						else
						{
							ScaleformMovie.instance.ShowHand(1);
							ScaleformMovie.instance.ShowHandOnMenuButton("Info");
						}
						
					}
					else if(handTrigger==HandTrigger.infoTab0)
					{
						Debug.Log("in correct trigger");
						// Walks the tabs in a fixed order: habitat, origin, latin, size,
						// temperament. It points at the first one still locked.
						if(SpiderInfoDatabase.activeUnlockData.unlockedInfo.Contains("habitat") == false)
						{
							Debug.Log("no habiti");
							ScaleformMovie.instance.ShowHand(16);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "infoDisc|habitat");
							ScaleformMovie.instance.ShowHandOnTabbedPopup("disc", "habitat");
						}
						else if(SpiderInfoDatabase.activeUnlockData.unlockedInfo.Contains("origin") == false)
						{
							Debug.Log("no origin");
							ScaleformMovie.instance.ShowHand(17);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "infoDisc|origin");
							ScaleformMovie.instance.ShowHandOnTabbedPopup("disc", "origin");
							
						}
						else if(SpiderInfoDatabase.activeUnlockData.unlockedInfo.Contains("latin") == false)
						{
							Debug.Log("no lat");
							ScaleformMovie.instance.ShowHand(18);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "infoDisc|latin");
							ScaleformMovie.instance.ShowHandOnTabbedPopup("disc", "latin");
							ScaleformMovie.instance.CloseTutorialBox();
							
						}
						else if(SpiderInfoDatabase.activeUnlockData.unlockedInfo.Contains("size")==false)
						{
							Debug.Log("no siz");
							ScaleformMovie.instance.ShowHand(19);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "infoDisc|size");
							ScaleformMovie.instance.ShowHandOnTabbedPopup("disc", "size");
							ScaleformMovie.instance.CloseTutorialBox();
						}
						else if(SpiderInfoDatabase.activeUnlockData.unlockedInfo.Contains("temperament")==false)
						{
							Debug.Log("no tempera");
							ScaleformMovie.instance.ShowHand(20);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "infoDisc|temperament");
							ScaleformMovie.instance.ShowHandOnTabbedPopup("disc", "temperament");
							ScaleformMovie.instance.CloseTutorialBox();
							
						}
						else
						{
							
							if(ignoreOne == true)
							{
								ScaleformMovie.instance.CloseTutorialBox();
								PopupManager.instance.TriggerTutorialPop(_messages[7]);
								ignoreOne = false;
								// StopGlow with an empty argument clears the tab glow set by the
								// SetGlow calls above.
								ScaleformMovie.instance.CallMovieMethod("StopGlow","");
							}
							
							ScaleformMovie.instance.StopMenuButtonGlow();
							// All tabs are unlocked, so the hand is hidden from now on while the
							// step waits for closedInfo and the goal.
							handTrigger = HandTrigger.hide;
						}
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);

						
					}
					
					
					needToSetHands = false;
					
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			break;
		case 8:
			
			// Checked before the scene test, so loading the roster advances the step from any
			// scene.
			if(allTriggers.loadedRoster == true)
			{
				IncrementTutorialState();
			}
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsFirstSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					
					PopupManager.instance.TriggerTutorialPop(_messages[8]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// Both goals start together when the step is queued. State 13 activates the
					// second one again.
					GoalSystem.instance.ActivateGoal("Spend coins to unlock the next crate and become the proud owner of a second spider.");
					GoalSystem.instance.ActivateGoal("Unpack the second spider.");
                    StartCoroutine(DelayedForceOpen());
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.original)
					{
						// original points at the Back button, the way back to the roster.
						ScaleformMovie.instance.ShowHand(3);
						ScaleformMovie.instance.SetMenuButtonGlow("Back");
						ScaleformMovie.instance.ShowHandOnMenuButton("Back");
					}
					else
					{
						
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					
					
					
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			
			break;
		case 9:
			if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
                    // No popup in this step. It queues itself on its first frame on the main menu,
                    // so setup and the first refresh happen in that same frame.
                    tutorialQueued = true;
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// SetHand(2) is sent both at setup and on every refresh.
					ScaleformMovie.instance.SetHand(2);
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					
					
					ScaleformMovie.instance.SetHand(2);
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
				// Tried to buy the crate, so the next step points at the premium store.
				if(allTriggers.triedToBuy)
				{
					IncrementTutorialState();
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
			}
			break;
		case 10:

			if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					// From here the popup index runs one behind the state up to 24: state 10 shows
					// message 9, 11 shows 10, and 24 shows 23. Later steps fall further behind,
					// for example 28 shows 26.
					PopupManager.instance.TriggerTutorialPop(_messages[9]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(23);
						
						ScaleformMovie.instance.SetHand(1);
					}
					needToSetHands = false;
				}
				// Opening the premium store on the main menu advances to 11. The flag is checked
				// every frame, not only on a refresh.
				if(allTriggers.openedRMStore == true)
				{
					IncrementTutorialState();
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 11:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[10]);
					// The menu bar is forced closed so the store hand is visible.
					ScaleformMovie.instance.ForceCloseMenuBar();
					Debug.LogWarning("Closing from Tutorial System.");
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(0);
						// Any trigger other than hide hides the regular pointer and sets store
						// hand 2.
						ScaleformMovie.instance.SetStoreHand(2);
					}
					needToSetHands = false;
				}
				// A purchase with gems advances to 12. State 12 then points back at the Back
				// button.
				if(allTriggers.boughtWithGems == true)
				{
					IncrementTutorialState();
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
			}
			break;
		case 12:
			if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[11]);
				}
				if(tutorialQueued == true)
				{
					// Setup here also opens the menu bar and sets store hand 1, before the usual
					// flags are cleared.
					StartCoroutine(DelayedForceOpen());
					ScaleformMovie.instance.SetStoreHand(1);
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.SetMenuButtonGlow("Back");
						ScaleformMovie.instance.ShowHand(3);
						ScaleformMovie.instance.ShowHandOnMenuButton("Back");
					}
					needToSetHands = false;
				}
				// Opening the spider store advances to 13.
				if(allTriggers.openedSpiderStore == true)
				{
					IncrementTutorialState();
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 13:

			if(RSPCore.currentScene == RSPCore.CurrentScene.MainMenu && handTrigger!=HandTrigger.off)
			{
               
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[12]);
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					GoalSystem.instance.ActivateGoal("Unpack the second spider.");
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(0);
			            ScaleformMovie.instance.SetHand(2);
					}
					needToSetHands = false;
				}
				
			}
			else if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				correctSpiderAndScene = false;
				// This branch runs every frame without the doneOnce or refresh gates. While the
				// second spider is shown in the unlock scene, the pointer is re-sent and the
				// tutorial box closed on each frame.
				if(allTriggers.boxidle==true && handTrigger == HandTrigger.original)
				{
					ScaleformMovie.instance.ShowHand(6);
				}
				else
				{
					ScaleformMovie.instance.ShowHand(0);
				}
				ScaleformMovie.instance.CloseTutorialBox();
				
				if(handTrigger == HandTrigger.hide)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 14:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[13]);
                    // The swipe-up hint is forced both when the popup shows and when the step
                    // starts.
                    this.handTrigger = TutorialSystem.HandTrigger.SwipeUp;
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					this.readyToSetHands = true;
                    this.handTrigger = TutorialSystem.HandTrigger.SwipeUp;
                    needToSetHands = true;
					GoalSystem.instance.ActivateGoal("Spend some time playing with $N2.");
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == TutorialSystem.HandTrigger.SwipeUp)
					{
						// The SwipeUp trigger shows hand 29, which is a pointer id and not a
						// state.
						ScaleformMovie.instance.ShowHand(29);
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 15:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[14]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// Shows the Food unlock button and opens the menu bar a frame later.
					ScaleformMovie.instance.ShowAnUnlockButton("Food");
                    StartCoroutine(DelayedForceOpen());
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger==HandTrigger.original)
					{
						ScaleformMovie.instance.SetMenuButtonGlow("Food");
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Food");
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				// Opening the food menu advances to 16. The check runs every frame.
				if(allTriggers.openedFoodMenu == true)
				{
					IncrementTutorialState();
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 16:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[15]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// This goal is activated by ID, unlike most tutorial goals, which are
					// activated by their text.
					GoalSystem.instance.ActivateGoalByID("TUT-FeedSpider");
					
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					// If the feed goal was dropped or already completed, it is restored with fresh
					// progress so the player still feeds the spider here.
					if(!GoalSystem.instance.GoalIsActiveByGoalID("TUT-FeedSpider"))
					{
						GoalSystem.instance.RemoveGoalFromCompletedList("TUT-FeedSpider");
						GoalSystem.instance.ActivateGoalByID("TUT-FeedSpider");
						GoalSystem.instance.ResetGoalProgress("TUT-FeedSpider");
					}
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.food0)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(7);
						
					}
					else if(handTrigger==HandTrigger.original)
					{
						
							ScaleformMovie.instance.SetMenuButtonGlow("Food");
							ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 17:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				// States 17 to 19 have no popup. They queue themselves and advance on the first
				// frame in the right scene.
				if (doneOnce == false)
				{
					doneOnce = true;
					tutorialQueued = true;
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// The increment clears the flags set just above, so the refresh below does not
					// run. Each of 17, 18 and 19 lasts exactly one frame in the right scene, and
					// state 20 starts on the fourth frame.
					IncrementTutorialState();
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					
					ScaleformMovie.instance.ShowHand(0);
					
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
			}
			break;
		case 18:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					
					tutorialQueued = true;
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					IncrementTutorialState();
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 19:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					
					tutorialQueued = true;
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					
					IncrementTutorialState();
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 20:

			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[19]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// The lair cleaning goal starts here, two steps before the cleaning stats tab
					// is shown in state 22.
					GoalSystem.instance.ActivateGoal("Make your spider happier by cleaning its Lair.");
					
					ScaleformMovie.instance.ShowAnUnlockButton("Stats");
					StartCoroutine(DelayedForceOpen());
					
				}
				// Looking at an attribute advances to 21 on any frame, before the refresh is
				// checked.
				if(allTriggers.checkAttrib)
				{
					IncrementTutorialState();
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.statsTab0)
                    {
                        ScaleformMovie.instance.StopMenuButtonGlow();
                        ScaleformMovie.instance.ShowHand(0);
                        ScaleformMovie.instance.CloseTutorialBox();
                        
                    }
					else if(handTrigger ==HandTrigger.original)
					{
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
						ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 21:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[20]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
                    // Starts at the first stats tab, so the glow points at the health tab.
                    handTrigger = HandTrigger.statsTab0;
                    ScaleformMovie.instance.ShowHand(25);
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.statsTab3)
					{
						// Reaching the third stats tab ends this step.
						IncrementTutorialState();
					}
					else if(handTrigger ==HandTrigger.original)
					{
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
						ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						
					}
                    else if (handTrigger == HandTrigger.statsTab0|| handTrigger == HandTrigger.statsTab1|| handTrigger == HandTrigger.statsTab2|| handTrigger == HandTrigger.statsTab4|| handTrigger == HandTrigger.statsTab5)
                    {
                        // Every stats tab other than statsTab3 points back at the health tab with
                        // hand 25.
                        ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsTab|health");
                        ScaleformMovie.instance.ShowHand(25);
                    }
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 22:
			
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[21]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// Backdates the screen dirt timer by three quarters of TOTAL_DIRT_HOURS so the
					// glass is already dirty enough to clean. A TimeSpan tick is 100 ns, so one
					// hour is 60*60*1000*10000 = 36,000,000,000 ticks.
					SpiderInfoDatabase.activeUnlockData.screenDirtTimer.ResetForPast(new System.TimeSpan((long)((double)(SpiderInfoDatabase.TOTAL_DIRT_HOURS)*0.75*60.0*60*1000*10000)));
					// Called after the timer is backdated, so any stats it sends are read after
					// the change.
					ScaleformMovie.instance.SendStatsData();
					GoalSystem.instance.ActivateGoal("Clean away food remains.");
					
					
					
					ScaleformMovie.instance.ShowHand(26);
					ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsTab|cleaning");
					
					// The hand starts in the tab state, so the cleaning tab glows after the first
					// refresh.
					handTrigger = HandTrigger.statsTab3;
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					// While cleaning is in progress, every pointer is hidden.
					if(DirtyGlass.instance.isCleaning==true)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
					}
					else if(initialHandFix == true)
					{
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
						ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						initialHandFix = false;
						ignoreOne = false;
						handTrigger = HandTrigger.original;
					}
					else if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.statsTab0 || handTrigger == HandTrigger.statsTab1 || handTrigger == HandTrigger.statsTab2 ||  handTrigger == HandTrigger.statsTab4 || handTrigger == HandTrigger.statsTab3 )
					{
						ScaleformMovie.instance.ShowHand(26);
						ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsTab|cleaning");
						
					}
					else if(handTrigger == HandTrigger.statsTab5)
					{
						// statsTab5 points at the stats button with hand 9. The tabs listed above
						// keep the cleaning tab glowing.
						ScaleformMovie.instance.ShowHand(9);
						ScaleformMovie.instance.CloseTutorialBox();
						ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsButton");
					}
					else if(handTrigger ==HandTrigger.original)
					{
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
						ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 23:
			
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[22]);
					Debug.Log(Player.instance.currentXPLevel + " and xp " + Player.instance.currentXP + " and should be " + Player.instance.XPTotalForLevel(Player.instance.currentXPLevel + 1));
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// Points at the first DeadFoodPickup found, if any, using its current screen
					// position.
					PointToFood();
					// Runs after the food pointer is placed, in the same setup frame.
					ScaleformMovie.instance.CallMovieMethod("ClosePanelForMenuBar", "");
					
					
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(0);
						
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 24:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[23]);
				}
				if(tutorialQueued == true)
				{
					// The null check guards only ForceReadyToMolt. The queue is still consumed
					// when no unlock data exists.
					if(SpiderInfoDatabase.activeUnlockData!=null)
					{
						
						// Forces the spider to be ready to molt so the molt button is available.
						SpiderInfoDatabase.activeUnlockData.ForceReadyToMolt();
					}
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					StartCoroutine(DelayedForceOpen());
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger==HandTrigger.statsTab1)
					{
						// Here statsTab1 draws the molt pointer before the step advances. The
						// increment then clears the flags, and state 25 starts with a fresh
						// refresh.
						ScaleformMovie.instance.ShowHand(11);
						ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsButton");
						// Advances as soon as the growth tab is reached. State 25 continues
						// pointing at the molt button.
						IncrementTutorialState();
					}
					else if(handTrigger == HandTrigger.statsTab0|| handTrigger == HandTrigger.statsTab3|| handTrigger == HandTrigger.statsTab2|| handTrigger == HandTrigger.statsTab4|| handTrigger == HandTrigger.statsTab5)
					{
						ScaleformMovie.instance.ShowHand(10);
						ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsTab|growth");
						
					}
					else if(handTrigger ==HandTrigger.original)
					{
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
						ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 25:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					tutorialQueued = true;
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// The first refresh in state original points at the molt button instead of the
					// Stats menu.
					ignoreOne = true;
					handTrigger = HandTrigger.statsTab1;
					GoalSystem.instance.ActivateGoal("Start molting.");
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					// After a resume, the first refresh ignores the statsTab1 set at setup. It
					// points at the Stats button, clears ignoreOne and sets original.
					if(initialHandFix == true)
					{
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
						ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						initialHandFix = false;
						ignoreOne = false;
						handTrigger = HandTrigger.original;
					}
					else if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.statsTab1)
					{
						ScaleformMovie.instance.ShowHand(11);
						ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsButton");
					}
					else if(handTrigger == HandTrigger.statsTab0|| handTrigger == HandTrigger.statsTab3|| handTrigger == HandTrigger.statsTab2|| handTrigger == HandTrigger.statsTab4|| handTrigger == HandTrigger.statsTab5)
					{
						ScaleformMovie.instance.ShowHand(10);
						ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsTab|growth");
						
					}
					else if(handTrigger ==HandTrigger.original)
					{
						// Setup leaves ignoreOne true, and the statsTab1 refresh does not clear
						// it. The first later switch to original therefore points at the molt
						// button again, and only the next one shows the Stats menu.
						if(ignoreOne==false)
						{
							ScaleformMovie.instance.ShowHand(1);
							ScaleformMovie.instance.ShowHandOnMenuButton("Stats");
							ScaleformMovie.instance.SetMenuButtonGlow("Stats");
						}
						else
						{
							ScaleformMovie.instance.ShowHand(11);
							ScaleformMovie.instance.CallMovieMethod("SetGlow", "statsButton");
							ignoreOne = false;
						}
						
						
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 26:
			
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger!=HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					// The molt step shows message 24 and starts the Complete molting goal once
					// queued.
					PopupManager.instance.TriggerTutorialPop(_messages[24]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					GoalSystem.instance.ActivateGoal("Complete molting.");
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		// State 27 does nothing. It is left by external code, for example through
		// IncrementToState.
		case 27:
			
			break;
		case 28:
			if(RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && handTrigger != HandTrigger.off && SpiderInfoDatabase.IsSecondSpider())
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[26]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// Setup forces original, so the first refresh always points at the AR button,
					// whatever trigger came before.
					handTrigger = HandTrigger.original;
					ScaleformMovie.instance.ShowAnUnlockButton("AR");
                    StartCoroutine(DelayedForceOpen());

					GoalSystem.instance.ActivateGoal("Press the AR (augmented reality) button and take your spider out into the real world.");
					
					Debug.Log("SETTING FLAG FOR AR LOAD ON DISMISS GOAL");
					// Set at the same time as the AR goal. ResetTutorial also sets it.
					Player.instance.data.SetData(TRIGGER_AR_ON_DISMISS, true);
					
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.original)
					{
						ScaleformMovie.instance.SetMenuButtonGlow("AR");
						ScaleformMovie.instance.ShowHand(1);
						ScaleformMovie.instance.ShowHandOnMenuButton("AR");
					}
					else
					{
						
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			break;
		case 29:
			
			// The AR steps check only the scene and handTrigger, with no first-spider or
			// second-spider test.
			if(RSPCore.currentScene == RSPCore.CurrentScene.AR && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					// Saves 29 explicitly. Setup keeps stored states 29 to 33 unchanged instead of
					// stepping back.
					Player.instance.data.SetData("TutorialState",tutorialState);
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					tutorialQueued = true;
					
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					// All four AR goals start together on the first queued frame in AR. States 30
					// to 35 then advance on AR triggers.
					GoalSystem.instance.ActivateGoal("Teleport your bouncing crate in AR.");
					GoalSystem.instance.ActivateGoal("Reveal your spider in the real world.");
					GoalSystem.instance.ActivateGoal("Tap screen to interact with your spider in the real world.");
					GoalSystem.instance.ActivateGoal("Take a photo of $N2.");
				}
				// Only hide is drawn here. Other triggers just consume the refresh request.
				if(needToSetHands)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			// Leaving AR after this step has started drops back to 28 and re-increments, so the AR
			// block replays from 29 on the next visit.
			if(RSPCore.currentScene != RSPCore.CurrentScene.AR)
			{
				if(doneOnce==true)
				{
					
					// Setting 28 and then incrementing, rather than assigning 29, also clears the
					// triggers, the hand flags and doneOnce.
					tutorialState = 28;
					IncrementTutorialState();
				}
			}
			break;
		case 30:
			
			// In the AR test mode the AR steps are frozen, including the return to 28.
			if(ARTestController.DEV_TRU_MODE)
			{	
				break;
			}
			if(RSPCore.currentScene == RSPCore.CurrentScene.AR && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					
					PopupManager.instance.TriggerTutorialPop(_messages[27]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					
					// The first hint points at the AR button until the menu bar is opened.
					handTrigger = HandTrigger.ARButt;
				}
				// Opening the menu bar switches the hint to original. The original branch below
				// draws nothing, so the AR button pointer is hidden no further.
				if(allTriggers.openMenuBar == true)
				{
					Debug.Log("opened menu bar!!");
					handTrigger = HandTrigger.original;
					needToSetHands = true;
					allTriggers.openMenuBar = false;
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else if(handTrigger == HandTrigger.original)
					{
					}
					else if(handTrigger == HandTrigger.menubar)
					{
						
					}
					else if(handTrigger == HandTrigger.ARButt)
					{
						ScaleformMovie.instance.ShowHand(21);
						ScaleformMovie.instance.StopMenuButtonGlow();
					}
					else
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					needToSetHands = false;
				}
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			
			// Every AR step from here to 34 returns to state 29 whenever the scene is not AR, so
			// the AR sequence restarts as a whole.
			if(RSPCore.currentScene != RSPCore.CurrentScene.AR)
			{
				// Example: leaving AR during 31 sets 28 and increments to 29 with doneOnce false.
				// Case 29 then waits outside AR, because its own return needs doneOnce, and
				// restarts the AR block on the next AR frame.
				tutorialState = 28;
				IncrementTutorialState();
			}
			else if(allTriggers.createdARCrate == true)
			{
				IncrementTutorialState();
			}
			break;
		case 31:
			if(ARTestController.DEV_TRU_MODE)
			{
				break;
			}
			if(RSPCore.currentScene == RSPCore.CurrentScene.AR && handTrigger!=HandTrigger.off)
			{
				
				correctSpiderAndScene = true;
				if (doneOnce == false)
				{
					doneOnce = true;
					ScaleformMovie.instance.CloseTutorialBox();
					PopupManager.instance.TriggerTutorialPop(_messages[28]);
				}
				if(tutorialQueued == true)
				{
					tutorialQueued = false;
					readyToSetHands = true;
					needToSetHands = true;
					handTrigger = HandTrigger.original;
				}
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					if(handTrigger == HandTrigger.hide)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						
					}
					else
					{
						
						ScaleformMovie.instance.ShowHand(0);
					}
					needToSetHands = false;
				}
				
				
			}
			else
			{
				correctSpiderAndScene = false;
				if(needToSetHands && doneOnce && tutorialQueued==false)
				{
					ScaleformMovie.instance.StopMenuButtonGlow();
					ScaleformMovie.instance.ShowHand(0);
					needToSetHands = false;
				}
			}
			if(RSPCore.currentScene != RSPCore.CurrentScene.AR)
			{
				tutorialState = 28;
				IncrementTutorialState();
			}
			else if(allTriggers.brokenARCrate)
			{
				IncrementTutorialState();
			}
			break;
		case 32:
			
			
			if(ARTestController.DEV_TRU_MODE)
			{	
				break;
			}
			else
			{
				if(RSPCore.currentScene == RSPCore.CurrentScene.AR && handTrigger!=HandTrigger.off)
				{
					
					correctSpiderAndScene = true;
					if (doneOnce == false)
					{
						doneOnce = true;
						ScaleformMovie.instance.CloseTutorialBox();
						
						// TUTORIAL_STATE_FOR_AR is 29, so this shows message 29. The index is the
						// same number as the constant, not the state.
						PopupManager.instance.TriggerTutorialPop(_messages[TUTORIAL_STATE_FOR_AR]);
					}
					if(tutorialQueued == true)
					{
						tutorialQueued = false;
						readyToSetHands = true;
						needToSetHands = true;
						
						handTrigger = HandTrigger.original;
					}
					if(needToSetHands)
					{
						if(handTrigger == HandTrigger.hide)
						{
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
							
						}
						needToSetHands = false;
					}
					
					
				}
				else
				{
					correctSpiderAndScene = false;
					if(needToSetHands && doneOnce && tutorialQueued==false)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						needToSetHands = false;
					}
				}
			}
			
			if(RSPCore.currentScene != RSPCore.CurrentScene.AR)
			{
				tutorialState = 28;
				IncrementTutorialState();
			}
			else if(allTriggers.movedARSpider)
			{
				IncrementTutorialState();
			}
			
			break;
		case 33:
			if(ARTestController.DEV_TRU_MODE)
			{	
				break;
			}
			// State 33 has no UI of its own. It advances straight to 34 on its first frame in AR.
			IncrementTutorialState();
			
			// Runs after the increment, so outside AR the state goes 33, then 34, then back to 29,
			// all in one frame.
			if(RSPCore.currentScene != RSPCore.CurrentScene.AR)
			{
				tutorialState = 28;
				IncrementTutorialState();
			}
			break;
		case 34:
			
			if(ARTestController.DEV_TRU_MODE)
			{	
				break;
			
			}
			else
			{
				if(RSPCore.currentScene == RSPCore.CurrentScene.AR && handTrigger!=HandTrigger.off)
				{
					
					correctSpiderAndScene = true;
					if (doneOnce == false)
					{
						doneOnce = true;
						ScaleformMovie.instance.CloseTutorialBox();
						PopupManager.instance.TriggerTutorialPop(_messages[31]);
						// Counts one AR tap toward the interaction goal when this step first
						// shows.
						GoalSystem.instance.ModifyObjectiveValue("AR_TAP",1,true, true);
					}
					if(tutorialQueued == true)
					{
						tutorialQueued = false;
						readyToSetHands = true;
						needToSetHands = true;
						handTrigger = HandTrigger.original;
						
						StartCoroutine(DelayedForceOpen());
					}
					if(needToSetHands && doneOnce && tutorialQueued==false)
					{
						if(handTrigger == HandTrigger.hide)
						{
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
							
						}
						else if(handTrigger == HandTrigger.original)
						{
							// original points at the Camera button, which leads to the photo that
							// advances to 35.
							ScaleformMovie.instance.SetMenuButtonGlow("Camera");
							ScaleformMovie.instance.ShowHand(1);
							ScaleformMovie.instance.ShowHandOnMenuButton("Camera");
						}
						else
						{
							
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
							
						}
						needToSetHands = false;
						
					}
					
					
				}
				else
				{
					correctSpiderAndScene = false;
					if(needToSetHands && doneOnce && tutorialQueued==false)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						needToSetHands = false;
					}
				}
			
			}
			
			if(RSPCore.currentScene != RSPCore.CurrentScene.AR)
			{
				tutorialState = 28;
				IncrementTutorialState();
			}
			else if(allTriggers.photoARSpider)
			{
				IncrementTutorialState();
			}
			break;
		case 35:
			
			
			
			if(ARTestController.DEV_TRU_MODE)
			{	
				break;
			}
			else
			{
				// Unlike 30 to 34, this state has no return to 29 when the scene is not AR.
				// Outside AR it only hides the pointer on a refresh.
				if(RSPCore.currentScene == RSPCore.CurrentScene.AR && handTrigger!=HandTrigger.off)
				{
					
					correctSpiderAndScene = true;
					if (doneOnce == false)
					{
						doneOnce = true;
						ScaleformMovie.instance.CloseTutorialBox();
						
						PopupManager.instance.TriggerTutorialPop(_messages[32]);
					}
					if(tutorialQueued == true)
					{
						tutorialQueued = false;
						readyToSetHands = true;
						needToSetHands = true;
						// The final goal starts when the step is queued, and the pointer moves to
						// the Back button.
						GoalSystem.instance.ActivateGoal("Complete tutorial");
						handTrigger = HandTrigger.original;
						StartCoroutine(DelayedForceOpen());
					}
					if(needToSetHands && doneOnce && tutorialQueued==false)
					{
						if(handTrigger == HandTrigger.hide)
						{
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
							
						}
						else if(handTrigger == HandTrigger.original)
						{
							ScaleformMovie.instance.ShowHandOnMenuButton("Back");
							ScaleformMovie.instance.SetMenuButtonGlow("Back");
							ScaleformMovie.instance.ShowHand(3);
						}
						else
						{
							
							ScaleformMovie.instance.StopMenuButtonGlow();
							ScaleformMovie.instance.ShowHand(0);
							
						}
						needToSetHands = false;
					}
					
					
				}
				else
				{
					correctSpiderAndScene = false;
					if(needToSetHands && doneOnce && tutorialQueued==false)
					{
						ScaleformMovie.instance.StopMenuButtonGlow();
						ScaleformMovie.instance.ShowHand(0);
						needToSetHands = false;
					}
				}
			}
			break;
			
			
		// This case is reached only when something advances past 35. It sets 100 and then calls
		// TutorialComplete, which overwrites the state with 29.
		case 36:
			//END TUTORIAL.
			tutorialQueued = false;
			tutorialState = 100;
			Debug.LogWarning("Completing tutorial from state 36 in LateUpdate");
			TutorialComplete();
			break;
		}
		
	}
	
	/// <summary>
	/// Opens the menu bar after a 0.1 s Invoke. The coroutine itself only waits one frame.
	/// </summary>
	IEnumerator DelayedForceOpen()
	{
		// Invoke finds the method by its name, so renaming _DelayedForcedOpen2 would leave the
		// call with nothing to run. Each call schedules its own Invoke.
		Invoke("_DelayedForcedOpen2", 0.1f);
		yield return null;
	}
	
	void _DelayedForcedOpen2()
	{
		// The false argument is passed through to the movie unchanged.
		ScaleformMovie.instance.ForceOpenMenuBar(false);
	}
	
	/// <summary>
	/// Jumps to state 100. Each listed goal is activated and then force-completed, so it counts as
	/// done even if it was never started.
	/// </summary>
	public void SkipTutorial()
	{
		// SkipTutorial does not call TutorialComplete, so it grants no XP and activates none of
		// the regular goals. On the next Setup, the saved 100 still sets isComplete, because it is
		// at least 29.
		tutorialState = 100;
		
		Player.instance.data.SetData("TutorialState",tutorialState);
		Player.instance.data.SetData("TutorialComplete",true);
		string[] goalIDs ={"Reveal your first creepy arachnid by tapping the crate to smash it open.", 
			"Name your fearsome spider.",
			"Use the touch screen to play with your spider by tapping and dragging.",
			"Unlock and view all the tabs on the information card.",
			"Spend coins to unlock the next crate and become the proud owner of a second spider.",
			"Unpack the second spider.",
			"Spend some time playing with $N2.",
			"Look at your spider's attributes.",
			"Feed live insects to your ravenous spider",
			"Make your spider happier by cleaning its Lair.",
			"Start molting.",
			"Complete molting.",
			"Press the AR (augmented reality) button and take your spider out into the real world.",
			"Teleport your bouncing crate in AR.",
			"Reveal your spider in the real world.",
			"Tap screen to interact with your spider in the real world.",
			"Take a photo of $N2.",
			"Complete tutorial"};
		// Without a GoalSystem the goals are skipped, but the state and the completion key are
		// already saved.
		if(GoalSystem.instance!=null)
		{
			Debug.Log("Completing goals");
			foreach(string g in goalIDs)
			{
				GoalSystem.instance.ActivateGoal(g);
				GoalSystem.instance.ForceGoalComplete(g,false,false);
			}
		}
		
		Debug.Log("Tutorial goals skipped.");
		tutorialState = 100;
		
	}
	
	/// <summary>
	/// Lands on targetState with all flags cleared, through the same path as a normal advance.
	/// </summary>
	public void IncrementToState(int targetState)
	{
		// Example: targetState 29 sets 28, and the increment lands on 29 with flags cleared and 29
		// saved. targetState 0 passes through -1 to reach 0.
		tutorialState = targetState-1;
		IncrementTutorialState();
		
	}
	/// <summary>
	/// A state change clears every per-step flag, hides the hand and glow, saves the new state, and
	/// rearms the popup.
	/// </summary>
	public void IncrementTutorialState()
	{
		// tutorialQueued and handTrigger are not reset here. A SetTutorialQueued call left over
		// from the previous step starts the next step's setup in the same frame its popup shows.
		tutorialState ++;
		readyToSetHands = false;
		needToSetHands = false;
		ignoreOne = false;
		initialHandFix = false;
		specialTrigger = OtherTriggers.none;
		// The null check allows this to run from Setup before the movie exists. The trigger flags
		// and the save below still happen.
		if(ScaleformMovie.instance!=null)
		{
			ScaleformMovie.instance.StopMenuButtonGlow();
			ScaleformMovie.instance.ShowHand(0);
		}
		
		allTriggers.boughtInfo1 = false;
		allTriggers.boxidle = false;
		allTriggers.closeDialog = false;
		allTriggers.closedQuest = false;
		allTriggers.openQuest = false;
		allTriggers.loadedRoster= false;
		allTriggers.openedRMStore = false;
		allTriggers.boughtWithGems = false;
		allTriggers.triedToBuy = false;
		allTriggers.openedSpiderStore = false;
		allTriggers.openedFoodMenu = false;
		allTriggers.closedInfo = false;
		allTriggers.createdARCrate = false;
		allTriggers.brokenARCrate = false;
		allTriggers.photoARSpider = false;
		allTriggers.movedARSpider = false;
		allTriggers.checkAttrib = false;
		allTriggers.openMenuBar = false;
		
		// The state is saved on every increment, so a restart resumes from the last step reached,
		// subject to Setup's rewind.
		Player.instance.data.SetData("TutorialState",tutorialState);
		
		// Cleared last, so the new step's popup plays on its first frame in the right scene.
		doneOnce = false;
		
	}

	/// <summary>
	/// Clears the triggers on a scene load, except loadedRoster. That trigger can still advance
	/// state 8 after a scene change.
	/// </summary>
	void OnLevelWasLoaded(int iLevel)
	{
		// Only the trigger flags are cleared. doneOnce, tutorialQueued, handTrigger and the hand
		// flags keep their values across loads.
		allTriggers.boughtInfo1 = false;
		allTriggers.boxidle = false;
		allTriggers.closeDialog = false;
		allTriggers.closedQuest = false;
		allTriggers.openQuest = false;
		allTriggers.openedRMStore = false;
		allTriggers.boughtWithGems = false;
		allTriggers.triedToBuy = false;
		allTriggers.openedSpiderStore = false;
		allTriggers.openedFoodMenu = false;
		allTriggers.closedInfo = false;
		allTriggers.createdARCrate = false;
		allTriggers.brokenARCrate = false;
		allTriggers.photoARSpider = false;
		allTriggers.movedARSpider = false;
		allTriggers.checkAttrib =false ;
		allTriggers.openMenuBar = false;
	}
	
	/// <summary>
	/// Sets -1. State -1 waits for the spider store and the welcome screen before starting at 0.
	/// </summary>
	public void ResetTutorial()
	{
		// Only the state and the AR flag change. The in-memory trigger flags, doneOnce, isComplete
		// and the TutorialComplete key stay as they were, and case -1 takes over on the next
		// LateUpdate.
		tutorialState = -1;

		Player.instance.data.SetData(TRIGGER_AR_ON_DISMISS,true);
		Player.instance.data.SetData("TutorialState",tutorialState);
		
		
	}
	
	public void SetTutorialQueued()
	{
		// The flag stays set until a case whose scene check passes consumes it. Calling it while
		// the player is in another scene starts the step when that scene is reached.
		tutorialQueued = true;
	}
	
	public void PointToFood()
	{
		// FindObjectOfType returns the first active DeadFoodPickup it finds. With none in the
		// scene, no pointer is sent.
		DeadFoodPickup checkFood = FindObjectOfType(typeof(DeadFoodPickup)) as DeadFoodPickup;
		if(checkFood != null)
		{
			Vector3 position = Camera.main.WorldToViewportPoint(checkFood.transform.position);
			// Viewport y grows upward. The hand position is flipped so that 0 is at the top.
			position.y = 1f-position.y;
			// Both coordinates are in the 0 to 1 range and joined with '|'. Example: an item at
			// viewport (0.25, 0.8) is sent as "0.25|0.2".
			RSPCore.instance.scaleform.movie.ShowAnywhereHand((position.x) + "|" +(position.y) );
		}
		
	}
	
	/// <summary>
	/// Finishes the tutorial. It closes the UI, raises the player to level 5 and activates the
	/// regular goals. Health, happiness, dirt and daily rewards are reset on the two tutorial
	/// spiders when their data exists.
	/// </summary>
	public void TutorialComplete()
	{
		Debug.LogWarning("Tutorial Complete");
		// The box is closed before the state is overwritten. Case 36 has already set 100, which is
		// replaced here.
		ScaleformMovie.instance.CloseTutorialBox();
		// The completed tutorial is saved as 29. Setup treats any stored state of 29 or higher as
		// complete.
		tutorialState = 29;
		// On the next Setup a saved 29 is kept and incremented, so play resumes at 30. Outside AR,
		// state 30 sends it back to 29, where it waits.
		Player.instance.data.SetData("TutorialState", tutorialState);
		if(Player.instance.currentXPLevel<5)
		{
			Debug.LogWarning("pushing user to level 5");
			// Grants exactly the XP still missing to reach level 5. Example: XPTotalForLevel(5) =
			// 500 and currentXP = 120 gives 380.
			Player.instance.GiveXP(Player.instance.XPTotalForLevel(5)-Player.instance.currentXP);
			
		}
		
		ScaleformMovie.instance.ShowHand(0);
		ScaleformMovie.instance.StopMenuButtonGlow();
		isComplete = true;
		
		// The regular goals are activated by their text, like the tutorial goals in SkipTutorial.
		GoalSystem.instance.ActivateGoal("Expand your collection of velrelor to 3");
		GoalSystem.instance.ActivateGoal("Get rid of 5 filthy food remains in total");
		GoalSystem.instance.ActivateGoal("Clean the dirty screen 3 times");
		GoalSystem.instance.ActivateGoal("Spend a total of 5 minutes playing with your tarantulas in AR");
		GoalSystem.instance.ActivateGoal("Share 3 photos of your spider in AR with your friends via Facebook");
		
		GoalSystem.instance.ActivateGoal("Remove the gruesome remains of 10 crickets.");
		GoalSystem.instance.ActivateGoal("Remove the gruesome remains of 10 flies.");
		GoalSystem.instance.ActivateGoal("Remove the gruesome remains of 10 silkworms.");
		GoalSystem.instance.ActivateGoal("Remove the gruesome remains of 10 mealworms.");
		
		
		
		// The Quest button badge shows the number of active goals after the new ones are added.
		int quests = GoalSystem.instance.NumberOfActiveGoals();
		
		Debug.Log("ACTIVE GOALS AFTER TUTORIAL: "+quests);
		
		// The badge count is read after all nine activations, so it includes any goals that were
		// already active.
		ScaleformMovie.instance.SetMenuButtonIconNumber("Quest", quests);
		
		// The first spider gets the daily reset plus new health, happiness and dirt values. The
		// second spider below gets only the daily reset.
		SpiderInfoDatabase.SpiderUnlockData check =SpiderInfoDatabase.GetUnlockedData(SpiderInfoDatabase.firstSpiderSpecies);
		if(check !=null)
		{
			check.ResetDailyRewards();
				

			
			// Starts the first spider at 0.35 health and happiness after the tutorial.
			check.newHealth.SetValue(0.35f);
			check.newHappiness.SetValue(0.35f);
			// 36000000000 ticks is one hour. This backdates the first spider's dirt timer by 0.75
			// * TOTAL_DIRT_HOURS hours, matching state 22.
			check.screenDirtTimer.ResetForPast(new System.TimeSpan(36000000000L*(long)(SpiderInfoDatabase.TOTAL_DIRT_HOURS*0.75f)));
		
		}
		// The same local is reused for the second species. Its null check is separate, so a
		// missing first spider does not skip it.
		check = SpiderInfoDatabase.GetUnlockedData(SpiderInfoDatabase.secondSpiderSpecies);
		if(check != null)
		{
			check.ResetDailyRewards();
		}
		
		

		
		
	}
		
	
	
	
}
