/*
 * Shows the level-up card. Interaction with both spiders is locked while the card is open, and the
 * rosette is set up once it has shown. On hiding, an unfinished tutorial is skipped, and
 * interaction is restored unless another fullscreen popup is open. StopPopup closes the card only
 * after the level-up animation finishes. At that point it opens the quest log at level 5 or when
 * the goal popup asked for it, and starts a pending load screen if the quest log didn't open.
 */
using UnityEngine;

public class LevelUpPopup : UISlideCard
{
	//SERIALIZED MEMBERS
	[SerializeField]
	private LevelUpPage m_LevelUp = null;
	
	public void StartPopup()
	{
		if (DeliverySpider.instance != null)
		{
			DeliverySpider.instance.allowInteraction = false;
		}
		
		if (ARSpider.mainSpider != null)
		{
			ARSpider.mainSpider.canInteract = false;
		}
		
		m_LevelUp.Init();
		
		m_ShowMenuCallback = delegate {
			m_LevelUp.SetupRosette();
			
			if (User.Instance.GetInt("Level") == 4)
			{
				SpiderDataController.Instance.m_SpiderData.AddXP(1);
			}
		};
		
		m_HideMenuCallback = delegate {
			if (!User.Instance.GetBool("TutorialComplete"))
			{
				UI.Instance.TutorialPopup.InstantSkip();
			}
			if (UI.Instance.OtherFullscreenPopupActive())
			{
				return;
			}
			
			if (DeliverySpider.instance != null)
			{
				DeliverySpider.instance.allowInteraction = true;
			}
			
			if (ARSpider.mainSpider != null)
			{
				ARSpider.mainSpider.canInteract = true;
			}
		};
		
		ShowMenu();
	}
	
	public void StopPopup()
	{
		if (m_LevelUp.AnimationFinished)
		{
			if (User.Instance.GetInt("Level") == 5 || UI.Instance.GoalPopup.m_ShowQuestLogAfterGoal)
			{
				UI.Instance.QuestsPopup.StartPopup();
			}
			
			if (UI.Instance.LoadingScreen.m_NeedToLoad && !UI.Instance.QuestsPopup.isActiveAndEnabled)
			{
				UI.Instance.LoadingScreen.m_NeedToLoad = false;
				UI.Instance.LoadingScreen.StartLoadScreen();
			}
			
			HideMenu();
		}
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
