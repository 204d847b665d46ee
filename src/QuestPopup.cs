/*
 * Opens the quests card. It logs an analytics event if enabled and locks delivery-spider
 * interaction. It initialises the quest log and user stats, shows the quest-log page with the
 * stats and friends pages hidden, and rewinds every scroll bar before showing. On hiding, it
 * restores interaction and starts a pending load screen.
 */
using UnityEngine;

public class QuestPopup : UISlideCard
{
	//SERIALIZED MEMBERS
	[SerializeField]
	private GameObject m_QuestLog;
	
	[SerializeField]
	private GameObject m_UserStats;
	
	[SerializeField]
	private GameObject m_FriendsLvl;
	
	public void StartPopup()
	{
		if (RSPCore.useAnalytics)
		{
			SpidersMetrics.LogEvent("Quests Opened", false);
		}
		
		//Disable spider interaction if someone is holding her
		if (DeliverySpider.instance != null)
		{	
			DeliverySpider.instance.allowInteraction = false;
		}
		
		m_HideMenuCallback = delegate{	
			//Enable spider interaction
			if (DeliverySpider.instance != null)
			{
				DeliverySpider.instance.allowInteraction = true;
			}
            if (UI.Instance.LoadingScreen.m_NeedToLoad)
            {
                UI.Instance.LoadingScreen.m_NeedToLoad = false;
                UI.Instance.LoadingScreen.StartLoadScreen();
            }
        };
		
		m_QuestLog.GetComponent<QuestLog>().Init();
		m_UserStats.GetComponent<UserStats>().Init();
		
		m_UserStats.GetComponent<GenericPage>().HidePage();
		m_FriendsLvl.GetComponent<GenericPage>().HidePage();
		
		m_QuestLog.GetComponent<GenericPage>().ShowPage();

        //Reset Scroll Bars
        UIScrollBar[] scrollbars = base.gameObject.GetComponentsInChildren<UIScrollBar>();
        foreach(UIScrollBar scrollbar in scrollbars)
        {
            scrollbar.value = 0;
        }

		ShowMenu();
	}
	
	public void StopPopup()
	{
		// During the tutorial's quest-log step, closing sets the tutorial popup's panel depth to
		// 550 and its fade panel to 540, then skips that step.
		if (!User.Instance.GetBool("TutorialComplete") && TutorialUI.Instance.GetTutorialTag().Equals("SpiderTutorial_QuestLog"))
		{
			UI.Instance.TutorialPopup.GetComponent<UIPanel>().depth = 550;
			
			UI.Instance.TutorialPopup.transform.FindChild("FadePanel").GetComponent<UIPanel>().depth = 540;
			
			UI.Instance.TutorialPopup.InstantSkip();
		}
		
		// Clearing the goal popup's flag stops a later level-up close from reopening the quest log
		// for the same goal.
		if (UI.Instance.GoalPopup.m_ShowQuestLogAfterGoal)
		{
			UI.Instance.GoalPopup.m_ShowQuestLogAfterGoal = false;
		}

		HideMenu();		
	}
	
	[ContextMenu("ShowTest")]
	private void ShowTest()
	{
		PopupTester.Instance.PopupTest(ShowTestHold);
	}
	
	public void ShowTestHold()
	{
		StartPopup();
	}
}
