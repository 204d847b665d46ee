/*
 * Runs the screen changes between the roster and store menus, the habitat game scene and the AR
 * scene. Each transition method builds two delegates and hands both to
 * LoadingScreen.StartLoadScreenCheck. The first, load, does the scene and UI switch and ends by
 * raising the loading screen's m_LoadingDone. The second mostly restarts the ambient music and
 * closes bars. The game and AR scenes are brought up through the LoadGame and LoadAR coroutines.
 * The shared flags m_ToRoster and m_GameToStore record which menu is the destination. StartScrolls
 * reads m_ToRoster once a menu has opened and, through m_InitialLoad, forces one cloud sync per
 * session.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeScene : SingletonMonoBehaviour<ChangeScene>
{
	/// <summary>
	/// While true, the next StartScrolls call forces a cloud sync and then clears this flag. Both
	/// the initializer and Start set it to true.
	/// </summary>
	public bool m_InitialLoad = true;

	/// <summary>
	/// Which menu the next opening targets: true means roster, false means store. GameToMenus,
	/// ReloadMenuAfterCloud, ARToStore and SetupMenuForRosterOpening write it. StartScrolls and the
	/// GameToMenus delegates read it.
	/// </summary>
	private bool m_ToRoster = true;


	//Important Bools
	private bool m_GameToStore = false;

	public bool GetToRoster()
	{
		return this.m_ToRoster;
	}

	public bool GameToStoreBool()
	{
		return this.m_GameToStore;
	}

	void Start()
	{
		m_InitialLoad = true;
	}

	//===================================================================Roster <-> Game=============================================

	public void StartGame()
	{
		// StartGame's load step starts the game controller, hides the splash screen and raises
		// loading done. The second delegate reopens the roster menu.
		System.Action load = delegate()
		{
			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();
			SingletonMonoBehaviour<GameController>.Instance.StartGame();

			SingletonMonoBehaviour<UI>.Instance.SplashScreen.SetActive(false);

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ReturnToMenuActive();
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.gameObject.SetActive(true);
		};

		// Only the two delegates are deferred. The UI disabling and music switch below run as soon
		// as StartGame is called, right after the loading screen receives the delegates.
		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);

		//Disable Game UI and AR UI
		SingletonMonoBehaviour<GameUI>.Instance.gameObject.SetActive(false);
		SingletonMonoBehaviour<ARUI>.Instance.gameObject.SetActive(false);

		//Music
		if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
		{
			SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
		}
		
		// The old track is stopped whatever the setting, so with music off the previous track is
		// silenced and m_AmbientMusic still holds the stopped instance. A new track starts only
		// when MusicActive is true. The same stop-then-maybe-play pattern repeats in the
		// transitions below.
		if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
		{
			SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Roster", null);
		}
	}

	/// <summary>
	/// Reloads the menu scene through the loading screen and forces m_ToRoster to true, so the next
	/// StartScrolls opens the roster. Its second delegate reopens the roster menu and restarts the
	/// roster music.
	/// </summary>
	public void ReloadMenuAfterCloud()
	{
		System.Action load = delegate()
		{
			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();
			SingletonMonoBehaviour<GameController>.Instance.LoadMenu();
			SingletonMonoBehaviour<MenuUI>.Instance.SetInviteButton();

			m_ToRoster = true;

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ReturnToMenuActive();
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.gameObject.SetActive(true);

			//Music
			if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
			}
			
			if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Roster", null);
			}
		};

		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}
	
	public void MenusToGame()
	{
		System.Action load = delegate()
		{
			// Cleared first in the load step, so GameToStoreBool reports false once the game scene
			// is entered from the menus.
			m_GameToStore = false;

			SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.ClearGrid();
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ClearGrid();

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();
		
			//Deactivate Menu UI
			SingletonMonoBehaviour<MenuUI>.Instance.gameObject.SetActive(false);
		
			//Deactivate Menu Scene
			SingletonMonoBehaviour<GameController>.Instance.UnloadMenu();
			
			// The store button is faded back in on entering the game. GameToMenus and ARToStore
			// fade it out on the store route when LongestStoreSale returns null.
			SingletonMonoBehaviour<UI>.Instance.StoreButton.FadeIn();
		
			//Activate Game Scene
			SingletonMonoBehaviour<GameController>.Instance.LoadMainGame();
		
			//Activate Game UI
			SingletonMonoBehaviour<GameUI>.Instance.gameObject.SetActive(true);
			SingletonMonoBehaviour<GameUI>.Instance.Init();

			if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") == false)
			{
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
			}

			// Update Total Play Time
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			// Moving the pause mark to now after adding the elapsed time stops an interval from
			// being counted twice. For example, with m_LastPauseTime 100 and Time.time 160, 60
			// seconds is added and the mark becomes 160, so the next transition adds only time
			// after 160. The same pair of lines appears in the later game and AR transitions.
			RSPCore.instance.m_LastPauseTime = Time.time;

			// Raised as the last step of load, after all scene and UI work is done.
			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			//Activate Music
			//Music
			if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
			}
			
			if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
			{
				// Instead of a fixed "Roster" or "Store" name, the second argument is the current
				// spider's habitatImage.
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.habitatImage, null);
			}

			SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		};

		// The menu bar is closed here immediately and again in the second delegate.
		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();

		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}


	public void GameToMenus(bool lToRoster = true)
	{
		// The delegates read this field when they run, not the parameter. A change to m_ToRoster
		// before they run, such as SetupMenuForRosterOpening, therefore changes which menu and
		// track they pick.
		m_ToRoster = lToRoster;

		System.Action load = delegate()
		{
			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();

			// The timer and molt popups are shut down while the game UI is still active, before it
			// and the game scene are unloaded.
			SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.OnLeaveGameScene();
			SingletonMonoBehaviour<GameUI>.Instance.MoltPopup.EndPopup();

			//Deactivate Game UI
			SingletonMonoBehaviour<GameUI>.Instance.gameObject.SetActive(false);

			//Deactivate Game Scene
			SingletonMonoBehaviour<GameController>.Instance.UnloadMainGame();

			SingletonMonoBehaviour<GameController>.Instance.LoadMenu();

			//Initialise Menu
			SingletonMonoBehaviour<MenuUI>.Instance.Init();

			SingletonMonoBehaviour<UI>.Instance.QuestButton.gameObject.SetActive(true);

			// For true, the store is set inactive and the roster is shown. For false, the roster
			// is set inactive and the store is shown. On that branch the store button fades out
			// when no store sale exists, and m_GameToStore is set.
			if(m_ToRoster == true)
			{
				SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.ReturnToMenuInactive();
				SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ReturnToMenuActive();
				SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.gameObject.SetActive(true);
			}
			else
			{
				SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ReturnToMenuInactive();
				SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.ReturnToMenuActive();
				SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.gameObject.SetActive(true);

				if(SingletonMonoBehaviour<SalesController>.Instance.LongestStoreSale() == null)
				{
					SingletonMonoBehaviour<UI>.Instance.StoreButton.FadeOut();
				}

				m_GameToStore = true;
			}

			// Update Total Play Time
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			//Music
			if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
			}
			
			if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
			{
				// Picks the roster or store track from the same m_ToRoster that chose the menu in
				// load.
				if(m_ToRoster == true)
				{
					SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Roster", null);
				}
				else
				{
					SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Store", null);
				}
			}
		};

		// Both the menu bar and the spider swap bar are closed before the loading screen starts.
		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		SingletonMonoBehaviour<GameUI>.Instance.SpiderSwapBar.CloseBar();

		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}

	public void HabitatToHabitat(SpiderData lGoToSpiderData, SpiderInfo lGoToSpiderInfo)
	{
		System.Action load = delegate()
		{
			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();

			SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.OnLeaveGameScene();
			SingletonMonoBehaviour<GameUI>.Instance.MoltPopup.EndPopup();

			//Deactivate Game UI
			SingletonMonoBehaviour<GameUI>.Instance.gameObject.SetActive(false);

			//Deactivate Game Scene
			SingletonMonoBehaviour<GameController>.Instance.UnloadMainGame();

			//Update current spider
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData = lGoToSpiderData;
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo = lGoToSpiderInfo;

			// The spider is swapped before LoadGame starts, so LoadMainGame, GameUI.Init and the
			// second delegate's habitatImage track all see the new spider. LoadGame is started by
			// name, so renaming that method breaks this call without a compile error. The
			// coroutine resumes only at the end of the frame, after this delegate has already
			// raised m_LoadingDone.
			StartCoroutine("LoadGame");

			// Update Total Play Time
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			//Music

			if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
			}
			
			if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.habitatImage, null);
			}

			SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		};

		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		SingletonMonoBehaviour<GameUI>.Instance.SpiderSwapBar.CloseBar();

		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}

	public void GameToAR()
	{
		System.Action load = delegate()
		{
			//Disable Game Scene
			SingletonMonoBehaviour<GameController>.Instance.UnloadMainGame();

			//Deactivate Game UI
			SingletonMonoBehaviour<GameUI>.Instance.gameObject.SetActive(false);

			// On the first AR visit the tutorial movie plays. If analytics are on, a Tutorial
			// event with Stage AR-VideoComplete is also logged. FirstARVisit is cleared in the
			// second delegate, not here.
			if(SingletonMonoBehaviour<User>.Instance.GetBool("FirstARVisit") == true)
			{
				Handheld.PlayFullScreenMovie("ARTutorial.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
				Debug.Log("AR Video Played");

				if(RSPCore.useAnalytics == true)
				{
					System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

					parameters.Add("Stage", "AR-VideoComplete");

					SpidersMetrics.LogEventWithParameters("Tutorial", parameters);
				}
			}

			//Activate AR Scene
			StartCoroutine("LoadAR");

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();

			// Update Total Play Time
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			// Clearing the flag here is what limits the movie and LoadAR's extra frame wait to
			// visits before this delegate has run once.
			if(SingletonMonoBehaviour<User>.Instance.GetBool("FirstARVisit") == true)
			{
				SingletonMonoBehaviour<User>.Instance.SetSettingCloud("FirstARVisit", false);
			}

			// The AR tutorial starts only after the main tutorial is complete and while the AR
			// tutorial is not.
			if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") == true && SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") == false)
			{
				SingletonMonoBehaviour<TutorialUI>.Instance.Init();
				SingletonMonoBehaviour<TutorialUI>.Instance.GoToARTutorial();
			}

			SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		};

		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		SingletonMonoBehaviour<GameUI>.Instance.SpiderSwapBar.CloseBar();

		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}

	IEnumerator LoadAR()
	{
		// AR loading happens only at the end of the frame, after the rest of the load step has
		// run, including m_LoadingDone. When FirstARVisit is still true, one more end-of-frame
		// wait is added before the AR scene and UI are set up.
		yield return new WaitForEndOfFrame();

		if(SingletonMonoBehaviour<User>.Instance.GetBool("FirstARVisit") == true)
		{
			yield return new WaitForEndOfFrame();
		}

		//Activate AR Scene
		SingletonMonoBehaviour<GameController>.Instance.LoadAR();
		
		//Enable AR UI
		SingletonMonoBehaviour<ARUI>.Instance.gameObject.SetActive(true);
		SingletonMonoBehaviour<ARUI>.Instance.Init();
	}

	public void ARToGame()
	{
		System.Action load = delegate()
		{
			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();

			//Deactivate AR UI
			SingletonMonoBehaviour<ARUI>.Instance.gameObject.SetActive(false);
			
			//Disable AR Scene
			SingletonMonoBehaviour<GameController>.Instance.UnloadAR();

			//Activate Game Scene
			StartCoroutine("LoadGame");

			// Calls ActivateButton on the quest button. ButtonEvent_GoToAR deactivated the quest
			// button's game object on the way into AR.
			SingletonMonoBehaviour<UI>.Instance.QuestButton.ActivateButton();

			// While the AR tutorial is incomplete, leaving AR activates goal ARTime-5 and removes
			// and hides the tutorial popup.
			if(SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") == false)
			{
				GoalSystem.instance.ActivateGoalByID("ARTime-5");
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideMenu();
			}

			// Update Total Play Time
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			//Music
			if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
			}
			
			if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.habitatImage, null);
			}

			SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		};

		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();

		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}

	IEnumerator LoadGame()
	{
		// Defers the game scene and UI setup to the end of the frame in which the caller unloaded
		// the previous scene. HabitatToHabitat and ARToGame start this coroutine by its string
		// name.
		yield return new WaitForEndOfFrame();
		
		//Activate Game Scene
		SingletonMonoBehaviour<GameController>.Instance.LoadMainGame();
		
		//Activate Game UI
		SingletonMonoBehaviour<GameUI>.Instance.gameObject.SetActive(true);
		SingletonMonoBehaviour<GameUI>.Instance.Init();
	}

	public void ARToStore()
	{
		System.Action load = delegate()
		{
			if(SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") == false)
			{
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideMenu();
			}

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.TweenLoadIcon();

			//Deactivate AR UI
			SingletonMonoBehaviour<ARUI>.Instance.gameObject.SetActive(false);
			
			//Disable AR Scene
			SingletonMonoBehaviour<GameController>.Instance.UnloadAR();

			SingletonMonoBehaviour<UI>.Instance.QuestButton.ActivateButton();
			
			//Activate Menu Scene
			SingletonMonoBehaviour<GameController>.Instance.LoadMenu();
			
			//Initialise Menu
			SingletonMonoBehaviour<MenuUI>.Instance.Init();
			
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ReturnToMenuInactive();
			// Set false so StartScrolls shows the store once the menu finishes opening. Unlike
			// GameToMenus(false), this path does not set m_GameToStore.
			m_ToRoster = false;
			SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.ReturnToMenuActive();
			SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.gameObject.SetActive(true);

			if(SingletonMonoBehaviour<SalesController>.Instance.LongestStoreSale() == null)
			{
				SingletonMonoBehaviour<UI>.Instance.StoreButton.FadeOut();
			}

			// Update Total Play Time
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;

			SingletonMonoBehaviour<UI>.Instance.LoadingScreen.m_LoadingDone = true;
		};

		System.Action returnAction = delegate()
		{
			//Music
			if(SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
			}
			
			if(SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") == true)
			{
				SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Store", null);
			}
		};

		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar();
		SingletonMonoBehaviour<UI>.Instance.LoadingScreen.StartLoadScreenCheck(load, returnAction);
	}

	//==================================================Menus==========================================================

	public void SetupMenuForRosterOpening()
	{
		// Lets a caller make the next StartScrolls open the roster without going through a
		// transition.
		m_ToRoster = true;
	}

	public void StartScrolls() // Called once Roster/Store finishes opening.
	{
		if(m_ToRoster == true)
		{
			SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.ShowMenu();

			// The tutorial popup's SkipToNext(false) starts only while the tutorial is incomplete
			// and the tutorial number is above 0 and below 10. For example, 5 qualifies, but 0 and
			// 10 do not. It runs as a coroutine on this component.
			if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") == false && SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialNumber() > 0 && SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialNumber() < 10)
			{
				StartCoroutine(SingletonMonoBehaviour<UI>.Instance.TutorialPopup.SkipToNext(false));
			}
		}
		else
		{
			SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.ShowMenu();
		}

		//Only do this cloud stuff if it is the first time loaded this session.
		if(m_InitialLoad == true)
		{
			Debug.Log("Initial Load Complete.");
			// Cleared before the sync is requested, so only the first menu opening per session
			// forces a sync, whether it succeeds or not. SyncCallback only logs the outcome.
			m_InitialLoad = false;

			Debug.Log("Cloud Action Required = " + SingletonMonoBehaviour<User>.Instance.CloudActionRequired);

			SingletonMonoBehaviour<User>.Instance.CloudSyncForce(SyncCallback);
		}
	}

	public void SyncCallback(bool lSuccess)
	{
		if(lSuccess == true)
		{
			Debug.Log("Cloud Sync Successful");
		}
		else
		{
			Debug.Log("Cloud Sync Unsuccessful");
		}
	}
}
