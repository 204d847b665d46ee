/*
 * Runs a loading transition: two panels slide in from off-screen, a loading icon scales in and
 * out, then the panels slide out and scene-specific follow-ups run. StartLoadScreenCheck stores
 * the load and finish callbacks, then either starts at once or, while a level-up or goal popup is
 * showing, only sets m_NeedToLoad. FadeComplete runs whichever callback is stored: the caller's
 * load callback first, then the routine TweenOut puts in its place. Update drives the ending once
 * m_LoadingDone is set from outside.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
//Constants
	private const int m_ADVERT_EVERY_X_TURNS = 6;

//Variables
	//Cached
	[SerializeField] private TweenPosition m_LeftPanel = null;
	[SerializeField] private TweenPosition m_RightPanel = null;
	[SerializeField] private GameObject m_LoadImage = null;

	[HideInInspector] public bool m_NeedToLoad = false;
	/// <summary>
	/// Set by other code; Update does nothing until it is true, and StartLoadScreen resets it.
	/// </summary>
	[HideInInspector] public bool m_LoadingDone = false;

	private bool m_ImageFinished = false;
	private bool m_BeginLoadEnd = false;
	private float m_PanelOutPos;
	private float m_PanelInPos;
	private System.Action m_LoadCallback = null;
	private System.Action m_FinishCallback = null;
	/// <summary>
	/// Counts post-load routines run while the menu is active; it is reset only when the store ad
	/// popup is shown.
	/// </summary>
	private int m_MenuLoadsDone = 0;
	
	public void StartLoadScreenCheck(System.Action lLoadCallback, System.Action lFinishCallback)
	{
		m_LoadCallback = lLoadCallback;
		m_FinishCallback = lFinishCallback;
		//LOGIC CHECK FOR THE PRESENCE OF SOME LEVEL UP OR GOAL POPUPS WAITING TO BE DISPLAYED
		if(SingletonMonoBehaviour<UI>.Instance.LevelUpPopup.isActiveAndEnabled || SingletonMonoBehaviour<UI>.Instance.GoalPopup.isActiveAndEnabled)
		{
			m_NeedToLoad = true;	
		}
		else
		{
			StartLoadScreen();
		}
	}
	
	public void StartLoadScreen()
	{
		m_NeedToLoad = false;

		// Any playing ambient music is stopped even when music is turned off, so none carries into
		// the load.
		if( SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic != null )
		{
			SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic.Stop();
		}

		if( SingletonMonoBehaviour<User>.Instance.GetBool("MusicActive") )
		{
			SingletonMonoBehaviour<GameController>.Instance.m_AmbientMusic = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("AmbientMusic", "Loading", null );
		}
		// Offsets scale with the camera aspect: at 16:9 the width is about 1365, so the panels
		// start at ±2065 and stop at ±400.
		float Panelwidth = SingletonMonoBehaviour<UI>.Instance.UICamera.aspect * 768f;

		m_PanelOutPos = Panelwidth + 700;
		m_PanelInPos = 400;

		m_LoadImage.SetActive(false);
		gameObject.SetActive (true);

		m_ImageFinished = false;
		m_LoadingDone = false;
		m_BeginLoadEnd = false;
		
		TweenIn();
	}

	private void Update()
	{
		// m_ImageFinished is checked before m_BeginLoadEnd, so the icon's exit starts on one frame
		// and the slide-out happens on a later frame, after LoadComplete. Each flag is cleared
		// after use, so each step runs once per load.
		if(m_LoadingDone)
		{
			if(m_ImageFinished)
			{
				m_LoadImage.SetActive(false);
				TweenOut ();
				// Called without a null check, so the finish callback passed to
				// StartLoadScreenCheck must not be null.
				m_FinishCallback();
				m_ImageFinished = false;
			}
			else if(	m_BeginLoadEnd)
			{
				TweenUnloadIcon();
				m_BeginLoadEnd = false;
			}
		}
	}
	
	private void TweenIn()
	{
		// Each panel needs a child named "Spiders" whose children all carry a UISprite. While
		// sliding in, the left sprites are unflipped and the right ones mirrored, the reverse of
		// TweenOut.
		GameObject Spiders = m_LeftPanel.transform.FindChild("Spiders").gameObject;
		for (int i = 0; i < Spiders.transform.childCount; i++)
		{
			Spiders.transform.GetChild(i).GetComponent<UISprite>().flip = UIBasicSprite.Flip.Nothing;					
		}

		TweenLeft (new Vector3 (-m_PanelOutPos, 0, 0), new Vector3 (-m_PanelInPos, 0, 0));
		
		GameObject Spiderss = m_RightPanel.transform.FindChild("Spiders").gameObject;
		for (int i = 0; i < Spiderss.transform.childCount; i++)
		{
			Spiderss.transform.GetChild(i).GetComponent<UISprite>().flip = UIBasicSprite.Flip.Horizontally;					
		}

		TweenRight (new Vector3 (m_PanelOutPos, 0, 0), new Vector3 (m_PanelInPos, 0, 0));
	}
	
	private void TweenOut()
	{

		// Replaces the stored load callback with the routine FadeComplete will run next; that
		// routine hides this screen and then acts on whichever UI is active.
		m_LoadCallback = () => 
		{
			gameObject.SetActive(false);
			
			// On the initial load only the menu's welcome popup is started. Later loads check the
			// menu, game and AR UI in that order and act on the first one that is active.
			if( !SingletonMonoBehaviour<ChangeScene>.Instance.m_InitialLoad )
			{

				if( SingletonMonoBehaviour<MenuUI>.Instance != null && SingletonMonoBehaviour<MenuUI>.Instance.gameObject.activeSelf )
				{
					m_MenuLoadsDone++;
					// For example, the sixth menu load with the roster open and no daily reward
					// pending shows the ad and resets the count. A pending reward runs the daily
					// checks instead, and the count keeps growing.
					if(m_MenuLoadsDone >= m_ADVERT_EVERY_X_TURNS && SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.gameObject.activeSelf && !SingletonMonoBehaviour<PlayerDataController>.Instance.m_NeedDailyReward)
					{
						SingletonMonoBehaviour<UI>.Instance.StoreAdPopup.StartPopup();
						m_MenuLoadsDone = 0;
					}
					else if(SingletonMonoBehaviour<PlayerDataController>.Instance.m_NeedDailyReward && SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.gameObject.activeSelf)
					{
						SingletonMonoBehaviour<PlayerDataController>.Instance.DailyChecks();
						SingletonMonoBehaviour<PlayerDataController>.Instance.m_NeedDailyReward = false;
					}
					else
					{
						SingletonMonoBehaviour<ChangeScene>.Instance.StartScrolls();
					}
				}
				else if( SingletonMonoBehaviour<GameUI>.Instance != null && SingletonMonoBehaviour<GameUI>.Instance.gameObject.activeSelf)
				{
					if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FirstTimeDelivery)
					{
						CrateDeliveryController.instance.TriggerTheDrop();
					}
					if( SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") )
					{
						if( SingletonMonoBehaviour<User>.Instance.GetInt("Level") < 5 )
						{
							// Tops experience up to the level 5 total: if that total were 1000 and
							// Exp were 300, 700 XP would be added.
							SingletonMonoBehaviour<PlayerDataController>.Instance.AddPlayerXP( SingletonMonoBehaviour<PlayerDataController>.Instance.XPTotalForLevel( 5 ) - SingletonMonoBehaviour<User>.Instance.GetInt("Exp"), false);
						}
						SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
					}

					if( SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider") && !SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 1)
					{
						SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
					}

					if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsOpened && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") )
					{
						SingletonMonoBehaviour<GameUI>.Instance.SpiderSwapBar.OpenBar();
					}

					// Skipped while molting. Stage 3 updates both the juvenile and the full molt
					// objectives for the species, while stage 2 updates the juvenile one and
					// activates goals for the full molt.
					if( GoalSystem.instance != null && !SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting )
					{
						if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3 )
						{
							GoalSystem.instance.ModifyObjectiveValue("MOLTJUVENILE_" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species, 1, false, true);
							GoalSystem.instance.ModifyObjectiveValue("MOLTFULL_" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species, 1, true, true);
						}
						else if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 2 )
						{
							GoalSystem.instance.ModifyObjectiveValue("MOLTJUVENILE_" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species, 1, true, true);
							GoalSystem.instance.ActivateGoalsWithObjectiveName("MOLTFULL_" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species);
						}
					}
				}
				else if( SingletonMonoBehaviour<ARUI>.Instance != null && SingletonMonoBehaviour<ARUI>.Instance.gameObject.activeSelf )
				{
					if( !SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") )
					{
						SingletonMonoBehaviour<ARUI>.Instance.ARAimAtPopup.StartPopup();
					}
					SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
				}
			}
			else
			{
				if( SingletonMonoBehaviour<MenuUI>.Instance != null && SingletonMonoBehaviour<MenuUI>.Instance.gameObject.activeSelf )
				{
					SingletonMonoBehaviour<MenuUI>.Instance.WelcomeMessage.StartPopup();
				}
			}

		};
		
		GameObject Spiders = m_LeftPanel.transform.FindChild("Spiders").gameObject;
		for (int i = 0; i < Spiders.transform.childCount; i++)
		{
			Spiders.transform.GetChild(i).GetComponent<UISprite>().flip = UIBasicSprite.Flip.Horizontally;					
		}
		TweenLeft (new Vector3 (-m_PanelInPos, 0, 0), new Vector3 (-m_PanelOutPos, 0 ,0));
		
		GameObject Spiderss = m_RightPanel.transform.FindChild("Spiders").gameObject;
		for (int i = 0; i < Spiderss.transform.childCount; i++)
		{
			Spiderss.transform.GetChild(i).GetComponent<UISprite>().flip = UIBasicSprite.Flip.Nothing;					
		}
		TweenRight(new Vector3(m_PanelInPos, 0, 0), new Vector3 (m_PanelOutPos, 0, 0));
	}
	
	private void TweenLeft(Vector3 lFrom, Vector3 lTo)
	{
		// Toggle returns a tween last played in reverse to forward, so after the reset PlayForward
		// moves from lFrom to lTo.
		if (m_LeftPanel.direction == AnimationOrTween.Direction.Reverse)
		{  
			m_LeftPanel.Toggle();
		}

		m_LeftPanel.from = lFrom;
		m_LeftPanel.to = lTo;
	
		m_LeftPanel.ResetToBeginning();
		m_LeftPanel.PlayForward();
	}

	private void TweenRight(Vector3 lFrom, Vector3 lTo)
	{
		if (m_RightPanel.direction == AnimationOrTween.Direction.Reverse)
		{  
			m_RightPanel.Toggle();
		}

		m_RightPanel.from = lFrom;
		m_RightPanel.to = lTo;

		m_RightPanel.ResetToBeginning();
		m_RightPanel.PlayForward ();
	}
	
	/// <summary>
	/// Invokes the stored callback and then clears it; with nothing stored, it only logs.
	/// </summary>
	public void FadeComplete()
	{
		if (m_LoadCallback != null) {
			m_LoadCallback ();
			m_LoadCallback = null;
		} else {
			UI.DebugLog("Tween compelte, but no callback to call.");
		}
	}
	
	public void TweenLoadIcon()
	{
		m_LoadImage.SetActive(true);
		m_LoadImage.GetComponentInChildren<TweenPosition>().ResetToBeginning();
		m_LoadImage.GetComponentInChildren<TweenPosition>().enabled = false;
		
		// Cleared first because TweenUnloadIcon adds LoadComplete to the same tween's finish list.
		m_LoadImage.GetComponent<TweenScale>().onFinished.Clear();
		m_LoadImage.GetComponent<TweenScale>().AddOnFinished (() => {FillSpiderIcon();});
		m_LoadImage.GetComponent<TweenScale>().ResetToBeginning();

		m_LoadImage.GetComponent<TweenScale>().PlayForward();
	}

	
	public void FillSpiderIcon()
	{
		m_LoadImage.GetComponentInChildren<TweenPosition>().enabled = true;
		m_LoadImage.GetComponentInChildren<TweenPosition>().ResetToBeginning();
		m_LoadImage.GetComponentInChildren<TweenPosition>().PlayForward();
	}

	public void TweenUnloadIcon()
	{
		m_LoadImage.GetComponent<TweenScale>().onFinished.Clear();
		


		m_LoadImage.GetComponent<TweenScale>().AddOnFinished (() => {LoadComplete();});
		// Jumps to the scaled-in end and plays back to the start; when done, LoadComplete sets
		// m_ImageFinished for Update.
		m_LoadImage.GetComponent<TweenScale>().ResetToEnd();
		m_LoadImage.GetComponent<TweenScale>().PlayReverse();
		
	}

	public void TweenLoadComplete()
	{
		m_BeginLoadEnd = true;
	}
	
	public void LoadComplete()
	{
		m_ImageFinished = true;
	}
}
