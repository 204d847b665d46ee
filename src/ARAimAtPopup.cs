/*
 * Slide-in card whose description and ready labels get localised text just before it shows. The
 * ready button passes control to the AR UI's initial setup, and the test menu item opens the card
 * through PopupTester.
 */
using UnityEngine;

public class ARAimAtPopup : UISlideCard 
{
	[SerializeField]
	private UILabel m_Description;

	[SerializeField]
	private UILabel m_ReadyText;

	public void StartPopup()
	{
		m_Description.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_AimAtDescription);
		m_ReadyText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Ready);
		ShowMenu();
	}

	public void StopPopup()
	{
		HideMenu();
	}

	public void ButtonEvent_Ready()
	{
		SingletonMonoBehaviour<ARUI>.Instance.SetupInitialGUI();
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
