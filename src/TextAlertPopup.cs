using UnityEngine;

/// <summary>
/// Card with one line of text and an OK button, for notices such as a busy spider or a purchase
/// restore result.
/// </summary>
public class TextAlertPopup : UISlideCard
{
	[SerializeField] private UILabel m_Text = null;
	[SerializeField] private UILabel m_ButtonText = null;

	public void StartPopup(string lText)
	{
		m_Text.text = lText;
		m_ButtonText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Okay);
		ShowMenu();
	}

	/// <summary>
	/// Closing any notice also lets the spider's refusal message show again, as closing a popup does
	/// in the Flash screens.
	/// </summary>
	public void ButtonEvent_Close()
	{
		DeliverySpider.refusalMessageActive = false;
		HideMenu();
	}

	[ContextMenu("ShowTest")]
	private void ShowTest()
	{
		PopupTester.Instance.PopupTest(ShowTestHold);
	}

	public void ShowTestHold()
	{
		StartPopup("This is a test alert.");
	}
}
