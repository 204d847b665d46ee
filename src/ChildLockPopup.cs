/*
 * Tells the player that purchases are blocked by the child lock. StartPopup stores a hide callback
 * that undoes the store's purchase fade panel, and both buttons close the card through HideMenu.
 */
using UnityEngine;

public class ChildLockPopup : UISlideCard
{
	[SerializeField]
	private UILabel m_Header;

	[SerializeField]
	private UILabel m_Description;

	[SerializeField]
	private UILabel m_Options;

	[SerializeField]
	private UILabel m_Continue;

	public void StartPopup()
	{
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ChildLockOn);
		m_Description.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ChildLock_UnableToPurchase);
		m_Options.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Options);
		m_Continue.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Continue);
		m_HideMenuCallback = () =>
		{
			// Sets the alpha of the fade panel back to 0.
            SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.PurchaseFadePanelOut();
		};
		ShowMenu();
	}

	public void ButtonEvent_OptionsButton()
	{
		HideMenu();
		SingletonMonoBehaviour<MenuUI>.Instance.SettingsPopup.StartPopup();
	}

	/// <summary>
	/// Continue only closes the card. The stored hide callback still clears the store's fade panel.
	/// </summary>
	public void ButtonEvent_ContinueButton()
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
		StartPopup();
	}

}
