/*
 * Asks the user to accept notifications, with the spider's nickname in the description, and won't
 * open before the tutorial is complete. Accepting registers for iOS notifications, saves
 * WantsNotifications and runs the caller's callback when the card hides; declining just hides it.
 */
using UnityEngine;
using System;

public class NotificationAcceptPopup : UISlideCard
{
	//SERIALIZED MEMBERS
	[SerializeField]
	private UILabel m_Header = null;
	
	[SerializeField]
	private UILabel m_Description = null;
	
	private System.Action m_AcceptCallback;

	public void StartPopup(Action AcceptCallback)
	{
		if (!User.Instance.GetBool("TutorialComplete"))
		{
			return;
		}
		
		m_AcceptCallback = AcceptCallback;
		
		m_Header.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NotificationPopup_Header);
		m_Description.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NotificationPopup_Description).Replace("{0}", SpiderDataController.Instance.m_SpiderData.m_SpiderNickname);
		
		ShowMenu();
	}
	
	public void ButtonEvent_Accept()
	{
		NotificationHelper.RegisterForNotificationsIOS();

		User.Instance.SetSetting("WantsNotifications", true);
		
		// Declining never assigns this, so the callback given to StartPopup is set up to run only
		// on accept.
		m_HideMenuCallback = m_AcceptCallback;
		
		HideMenu();
	}
	
	public void ButtonEvent_Decline()
	{
		HideMenu();
	}
	
	[ContextMenu("ShowTest")]
	private void ShowTest()
	{
		PopupTester.Instance.PopupTest(ShowTestHold);
	}
	
	public void ShowTestHold()
	{
		StartPopup(null);
	}
}
