/*
 * Singleton that holds the game scene's popups and widgets, exposes them through read-only
 * properties and sets them up for the current spider. Init either builds the full GUI through
 * SetupGUI or, when the spider is not opened, hides the shop, menu, AR and spider widgets; it then
 * flags a pending molt. SetupGUI chooses the menu bar's buttons from tutorial progress and the
 * spider's store index, and rebuilds the bar inside the CloseBar callback. ScreenshotSetup hides
 * the UI root for a screenshot and ScreenshotComplete shows it again.
 */
using UnityEngine;

public class GameUI : SingletonMonoBehaviour<GameUI>
{
//Variables
	//Cached
	public InfoPopup InfoPopup 									{ get { return m_InfoPopup; } }
	public StatsOverview StatsOverviewPopup						{ get { return m_StatsOverviewPopup; } }
	public GrowthLevelPopup GrowthLevelPopup					{ get { return m_GrowthLevelPopup;  } }
	public FoodPopup FoodPopup									{ get { return m_FoodPopup; } }
	public TimerPopup TimerPopup								{ get { return m_TimerPopup; } }
	public MoltPopup MoltPopup									{ get { return m_MoltPopup; } }
	public ScreenConditionPopup ScreenConditionPopup			{ get { return m_ScreenConditionPopup; } }
	public ConditionScreen ConditionScreen						{ get { return m_ConditionScreen; } }
	public HabitatARButton ARButton								{ get { return m_ARButton; } }
	public SpiderSwapBar SpiderSwapBar 							{ get { return m_SpiderSwapBar; } }
	public SpiderAttributeGrid SpiderAttributeGrid				{ get { return m_SpiderAttributeGrid; } }

	//Popups
	[Header("-= Popups =-")]
	[SerializeField]	private InfoPopup m_InfoPopup = null;
	[SerializeField]	private StatsOverview m_StatsOverviewPopup = null;
	[SerializeField]	private GrowthLevelPopup m_GrowthLevelPopup = null;
	[SerializeField]	private FoodPopup m_FoodPopup = null;
	[SerializeField]	private TimerPopup m_TimerPopup = null;
	[SerializeField]	private MoltPopup m_MoltPopup = null;
	[SerializeField]	private ScreenConditionPopup m_ScreenConditionPopup = null;

	//Others
	[Header("-= Other =-")]
	[SerializeField]	private ConditionScreen m_ConditionScreen = null;
	[SerializeField]	private HabitatARButton m_ARButton = null;
	[SerializeField]	private SpiderSwapBar m_SpiderSwapBar = null;
	[SerializeField]	private SpiderAttributeGrid m_SpiderAttributeGrid = null;
	/// <summary>
	/// Not exposed as a property; only Init uses it.
	/// </summary>
	[SerializeField]	private ScreenCondition m_ScreenCondition = null;

	/// <summary>
	/// Set by ScreenshotSetup and read by ScreenshotComplete, so it stays null until a screenshot
	/// has been set up.
	/// </summary>
	private GameObject m_UIRoot;

	public void Init()
	{
		m_TimerPopup.OnEnterGameScene ();
		m_ScreenCondition.Init();
		// m_IsOpened decides between the full GUI and the stripped layout below.
		if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsOpened )
		{
			SetupGUI();
		}
		else
		{
			SingletonMonoBehaviour<UI>.Instance.CurrencyButton.gameObject.SetActive(false);
			SingletonMonoBehaviour<UI>.Instance.StoreButton.gameObject.SetActive(false);
			SingletonMonoBehaviour<UI>.Instance.MenuBar.gameObject.SetActive(false);
			m_ARButton.gameObject.SetActive(false);
			m_SpiderAttributeGrid.gameObject.SetActive(false);
			m_SpiderSwapBar.gameObject.SetActive(false);
			SingletonMonoBehaviour<UI>.Instance.QuestButton.gameObject.SetActive(false);
		}

		// Both conditions must hold. For example, 120 experience at life stage 2 sets
		// m_NeedsToMolt, while the molt popup itself only appears once the tutorial is complete.
		if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp >= 100 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage < 3)
		{
			if( SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") )
			{
				MoltPopup.StartPopup(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
			}
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt = true;
		}
		SingletonMonoBehaviour<TutorialUI>.Instance.SetSpiderName();
	}

	/// <summary>
	/// Replaces the menu bar's buttons with a single BACK button that returns to the menus.
	/// </summary>
	public void BasicMenuBar()
	{
		// The bar is cleared, refilled and reopened only after it has finished closing.
		SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(() => {
			SingletonMonoBehaviour<UI>.Instance.MenuBar.ClearAll();
			SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("BACK", "icon_back", SingletonMonoBehaviour<UI>.Instance.Colour_Transparent, () => { SingletonMonoBehaviour<ChangeScene>.Instance.GameToMenus( true ); }, 0.75f );
			SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
		});

	}


	public void SetupGUI()
	{
		m_SpiderSwapBar.Init();
		
		// After the tutorial the full bar is built; during it, store index 1 or 2 gets a reduced
		// bar, and any other store index leaves the bar unchanged.
		if( SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") )
		{
			m_ARButton.gameObject.SetActive(true);
			SingletonMonoBehaviour<UI>.Instance.StoreButton.Init();
			SingletonMonoBehaviour<UI>.Instance.QuestButton.gameObject.SetActive(true);
			m_SpiderAttributeGrid.gameObject.SetActive(true);
			m_SpiderAttributeGrid.SetupGrid();

			SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(() => {
				SingletonMonoBehaviour<UI>.Instance.MenuBar.ClearAll();
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("CAMERA", "icon_camshare", SingletonMonoBehaviour<UI>.Instance.Colour_Camera, () => { ScreenshotSetup(); }, 0.6f );
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("STATS", "icon_stats", SingletonMonoBehaviour<UI>.Instance.Colour_Stats, () => { StatsOverviewPopup.StartPopup();}, 0.75f );
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("FOOD", "icon_food", SingletonMonoBehaviour<UI>.Instance.Colour_Food, () => { this.FoodPopup.StartPopup();}, 0.75f );
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("INFO", "icon_info", SingletonMonoBehaviour<UI>.Instance.Colour_Info, () => { this.InfoPopup.StartPopup();}, 0.75f );
				// BACK both switches to the menus and closes the bar.
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("BACK", "icon_back", SingletonMonoBehaviour<UI>.Instance.Colour_Transparent, () => { SingletonMonoBehaviour<ChangeScene>.Instance.GameToMenus(true); SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(null); }, 0.75f );
				SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
			});
		}
		else if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 1)
		{
			// Before GotToSecondSpider is set, the bar is only closed and emptied; no buttons are
			// added and it is not reopened.
			if( !SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider") )
			{
				SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(() => {
					SingletonMonoBehaviour<UI>.Instance.MenuBar.ClearAll();
				});
			}
			else
			{
				SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(() => {
					SingletonMonoBehaviour<UI>.Instance.MenuBar.ClearAll();
					SingletonMonoBehaviour<UI>.Instance.QuestButton.gameObject.SetActive(true);
					// Here the quest button is shown inside the callback, so it appears only after
					// the bar has closed.
					SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("ZBACK", "icon_back", SingletonMonoBehaviour<UI>.Instance.Colour_Transparent, () => { SingletonMonoBehaviour<ChangeScene>.Instance.GameToMenus( true ); SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(null); }, 0.75f );
					SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("XINFO", "icon_info", SingletonMonoBehaviour<UI>.Instance.Colour_Info, () => { this.InfoPopup.StartPopup();}, 0.75f );
					SingletonMonoBehaviour<UI>.Instance.MenuBar.OpenBar();
				});
			}

		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 2)
		{
			// Here the quest button is shown at once, and the callback adds BACK and INFO without
			// calling OpenBar.
			SingletonMonoBehaviour<UI>.Instance.QuestButton.gameObject.SetActive(true);
			SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(() => {
				SingletonMonoBehaviour<UI>.Instance.MenuBar.ClearAll();
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("ZBACK", "icon_back", SingletonMonoBehaviour<UI>.Instance.Colour_Transparent, () => { SingletonMonoBehaviour<ChangeScene>.Instance.GameToMenus( true ); SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(null); }, 0.75f );
				SingletonMonoBehaviour<UI>.Instance.MenuBar.AddButton("XINFO", "icon_info", SingletonMonoBehaviour<UI>.Instance.Colour_Info, () => { this.InfoPopup.StartPopup();}, 0.75f );
			});
		}

	}

	public void ScreenshotSetup()
	{
		// Looked up by name on every call; an object named "UI Root" must be active in the scene,
		// since GameObject.Find only returns active objects.
		m_UIRoot = GameObject.Find("UI Root");
		m_UIRoot.SetActive(false);
		// Hiding comes first, so the UI is already off when the screenshot is triggered.
		CrateDeliveryCamera.instance.TriggerScreenshot();
	}

	public void ScreenshotComplete()
	{
		// Must follow ScreenshotSetup; if called first, m_UIRoot is still null.
		m_UIRoot.SetActive(true);
	}

}
