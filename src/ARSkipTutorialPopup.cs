/*
 * Slide-in card asking the player whether to leave AR. StartPopup picks the header and message
 * from the AR test controller's current mode. YesButton stores a hide callback that switches back
 * to the game scene, then closes through EndPopup. EndPopup also restores the tutorial popup's
 * depth when the tutorial is unfinished.
 */
using UnityEngine;

public class ARSkipTutorialPopup : UISlideCard 
{
	[SerializeField]
	private UILabel m_Header;

	[SerializeField]
	private UILabel m_TryAgainText;

	public void StartPopup()
	{
        // Only the Scanning and Cam modes set text. With no controller, or with any other mode,
        // the labels keep whatever they showed last.
        if(ARTestController.instance != null && ARTestController.instance.currentMode == ARTestController.Mode.Scanning)
        {
            m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_LowQualityTarget);
            m_TryAgainText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_TryAgainLater1);
        }
        if(ARTestController.instance != null && ARTestController.instance.currentMode == ARTestController.Mode.Cam)
        {
            m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AreYouSure);
            m_TryAgainText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AR_TryAgainLater2);
        }

		ShowMenu();
	}

	public void EndPopup()
    {
        // This is here if we haven't completed the tutorial.
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete"))
        {
            // Bring the Tutorial Popup back into view.
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.GetComponent<UIPanel>().depth = 550;
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.transform.FindChild("FadePanel").GetComponent<UIPanel>().depth = 540;
        }

		HideMenu();
	}

    public void YesButton()
    {
		// Assigned before EndPopup so it is in place when HideMenu runs. It clears isSpiderOut
		// after requesting the scene change.
		m_HideMenuCallback = () =>
		{
			SingletonMonoBehaviour<ChangeScene>.Instance.ARToGame();
			SingletonMonoBehaviour<ARUI>.Instance.isSpiderOut = false;
		};
        EndPopup();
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
