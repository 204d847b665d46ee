/*
 * Slide-in card warning that the AR target is of low quality. StartPopup builds a header and a
 * list of tips from localised strings, then shows the card. EndPopup lifts the tutorial popup back
 * above it when the tutorial is not finished, then hides the card.
 */
using UnityEngine;

public class ARLowQualityPopup : UISlideCard
{
	[SerializeField]
	private UILabel m_Header;

	[SerializeField]
	private UILabel m_BestResultsText;

	public void StartPopup()
	{
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_LowQualityTarget);
		string lBestResults = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_BestResults);
		string lBrightLight = "- " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_BrightLight);
		string lVaried = "- " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_VariedPattern);
		string lFlat = "- " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_HoldDeviceFlat);
		// Joins the intro and the three tips prefixed with "- " using newlines, so the label shows
		// the intro followed by one tip per line.
		m_BestResultsText.text = lBestResults + "\n" + lBrightLight + "\n" + lVaried + "\n" + lFlat;
		ShowMenu();
	}

	public void EndPopup()
    {
        // This is here if we haven't completed the tutorial.
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete"))
        {
            // Bring the Tutorial Popup back into view.
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.GetComponent<UIPanel>().depth = 550;
            // The fade panel gets 540, just under the popup's 550. In NGUI's higher-depth-on-top
            // order it therefore sits directly behind the tutorial popup.
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.transform.FindChild("FadePanel").GetComponent<UIPanel>().depth = 540;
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
