/*
 * Screen-cleaning popup with a coin cost that falls as the player cleans. StartPopup hides the
 * main HUD, starts DirtyGlass cleaning, fills the progress bar and prices it; SetProgressBar and
 * UpdateCost then track progress and mirror it onto the tutorial popup's copy of this card.
 * CleanButton charges the coins, resets the spider's screen condition, reports the CLEAN_SCREEN
 * goal and restores the HUD.
 */
using UnityEngine;

public class ScreenConditionPopup : UISlideCard
{
    [SerializeField]
    UIProgressBar m_ProgressBar;

    [SerializeField]
    GameObject m_CompleteButton;
    [SerializeField]
    UILabel m_CostText;
    [SerializeField]
    GameObject m_Coin;
    [SerializeField]
    GameObject m_Logo;
    [SerializeField]
    GameObject m_Tick;
    [SerializeField]
    UILabel m_Text;

    /// <summary>
    /// Coin price for the current progress, set by UpdateCost and charged by CleanButton.
    /// </summary>
    private int m_Cost;

    /// <summary>
    /// Progress bar found on the tutorial popup's cleaner clone, cached after the first successful
    /// search.
    /// </summary>
    private UIProgressBar m_TutorialCleaner;

    public void Init()
    {
        m_Text.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Cleaning);
    }

    /// <summary>
    /// Hides every HUD element that CleanButton later brings back, then shows a full bar and its
    /// price.
    /// </summary>
    public void StartPopup()
    {
        UI.Instance.CurrencyButton.gameObject.SetActive(false);
        UI.Instance.StoreButton.gameObject.SetActive(false);
        UI.Instance.MenuBar.gameObject.SetActive(false);
        GameUI.Instance.SpiderAttributeGrid.gameObject.SetActive(false);
        GameUI.Instance.ARButton.gameObject.SetActive(false);
        GameUI.Instance.SpiderSwapBar.gameObject.SetActive(false);
        UI.Instance.QuestButton.gameObject.SetActive(false);
        DirtyGlass.Instance.StartScreenCleaning();

        m_CompleteButton.SetActive(true);

        m_ProgressBar.value = 1.0f;
        UpdateCost();

        ShowMenu();
    }

    public void UpdateCost()
    {
        // Cost scales with remaining dirt up to 30 coins and rounds up: 0.5 costs 15, 0.01 still
        // costs 1, and only an empty bar costs 0.
        m_Cost = Mathf.CeilToInt(m_ProgressBar.value * 30);

        // With a cost above zero the coin and price show; at zero a tick replaces them, on this
        // card and on the tutorial copy.
        if(m_Cost > 0)
        {
            m_Coin.SetActive(true);
            m_Logo.SetActive(true);
            m_Tick.SetActive(false);
            m_CostText.text = m_Cost.ToString();

            // The tutorial popup holds a cloned "Cleaner(Clone)" copy of this card, whose price
            // label is kept in step only while the tutorial is unfinished.
            if(User.Instance.GetBool("TutorialComplete") == false && UI.Instance.TutorialPopup.transform.FindChild("Cleaner(Clone)") != null)
            {   
                UI.Instance.TutorialPopup.transform.FindChild("Cleaner(Clone)").FindChild("CompleteButton").FindChild("Coin").FindChild("Cost").GetComponent<UILabel>().text = m_Cost.ToString();
            }
        }
        else
        {
            m_Coin.SetActive(false);
            m_Logo.SetActive(false);
            m_Tick.SetActive(true);

            if (User.Instance.GetBool("TutorialComplete") == false && UI.Instance.TutorialPopup.transform.FindChild("Cleaner(Clone)") != null)
            {
				UI.Instance.TutorialPopup.transform.FindChild("Cleaner(Clone)").FindChild("CompleteButton").FindChild("Coin").gameObject.SetActive(false);
                UI.Instance.TutorialPopup.transform.FindChild("Cleaner(Clone)").FindChild("CompleteButton").FindChild("Logo").gameObject.SetActive(false);
                UI.Instance.TutorialPopup.transform.FindChild("Cleaner(Clone)").FindChild("CompleteButton").FindChild("TickButton").gameObject.SetActive(true);
            }
        }
    }


    public void CleanButton()
    {   
        // The whole clean-up runs only if CoinCheck passes for the current cost.
        if(PlayerDataController.Instance.CoinCheck(m_Cost))
        {
            DirtyGlass.Instance.StopScreenCleaning();

            SpiderDataController.Instance.m_SpiderData.m_ScreenCondition = 0f;
            GoalSystem.instance.ModifyObjectiveValue("CLEAN_SCREEN", 1, true, true);

            m_CompleteButton.SetActive(false);
            UI.Instance.CurrencyButton.gameObject.SetActive(true);
            UI.Instance.MenuBar.gameObject.SetActive(true);
            GameUI.Instance.SpiderAttributeGrid.gameObject.SetActive(true);
            GameUI.Instance.SpiderSwapBar.Init();
            UI.Instance.QuestButton.gameObject.SetActive(true);

            // The store and AR buttons come back only once the tutorial is complete, so they stay
            // hidden during it.
            if(User.Instance.GetBool("TutorialComplete") == true)
            {                
                UI.Instance.StoreButton.Init();
                GameUI.Instance.ARButton.gameObject.SetActive(true);
            }

            GameUI.Instance.ScreenConditionPopup.HideMenu();

            // During the tutorial, the cleaner step's hand and duplicated button are removed once
            // cleaning is paid for.
            if(UI.Instance.TutorialPopup != null && User.Instance.GetBool("TutorialComplete") == false && UI.Instance.TutorialPopup.GetDuplicateButtonName().Contains("Cleaner") == true)
            {   
                UI.Instance.TutorialPopup.DeactivateCleanerHand();
                UI.Instance.TutorialPopup.DeleteButton();
            }
        }

        // Spider data is saved after every press, even when the coin check failed.
        User.Instance.SaveSpiderData(null, null);
    }

    public void SetProgressBar(float lValue)
    {
        // Searches the tutorial popup's children only until a child with "Cleaner" in its name has
        // been found and cached.
        if(User.Instance.GetBool("TutorialComplete") == false && m_TutorialCleaner == null)
        {
            foreach(Transform lChild in UI.Instance.TutorialPopup.transform)
			{
				if(lChild.name.Contains("Cleaner") == true)
				{
					m_TutorialCleaner = lChild.FindChild("ProgressBar").GetComponent<UIProgressBar>();
					break;
				}
			}
        }

        // Values are clamped to 0–100 before being written to this bar and the tutorial copy: -5
        // becomes 0 and 120 becomes 100.
        if (lValue >= 0.0f && lValue <= 100.0f)
        {
            m_ProgressBar.value = lValue;
            if(User.Instance.GetBool("TutorialComplete") == false && m_TutorialCleaner != null)
            {
                m_TutorialCleaner.value = lValue;
            }
        }
        else if (lValue < 0.0f)
        {
            m_ProgressBar.value = 0.0f;
            if (User.Instance.GetBool("TutorialComplete") == false && m_TutorialCleaner != null)
            {
                m_TutorialCleaner.value = 0.0f;
            }
        }
        else if (lValue > 100.0f)
        {
            m_ProgressBar.value = 100.0f;
            if (User.Instance.GetBool("TutorialComplete") == false && m_TutorialCleaner != null)
            {
                m_TutorialCleaner.value = 100.0f;
            }
        }
    }

    /// <summary>
    /// ContextMenu lets this be run from the component's context menu in the editor, handing
    /// ShowTestHold to PopupTester as the callback.
    /// </summary>
    [ContextMenu("ShowTest")]
    void ShowTest()
    {
        PopupTester.Instance.PopupTest(ShowTestHold);
    }

    public void ShowTestHold()
    {
        StartPopup();
    }
}
