/*
 * Controls the habitat's AR button from the current spider's state. SetOpacity dims the button
 * unless the spider is free. The button event either prepares the spider for AR and hides the
 * game's buttons, or shows a popup explaining why the spider is busy.
 */
using UnityEngine;

public class HabitatARButton : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Icon;

    [SerializeField]
    private UISprite m_Colour;

	public void SetOpacity(bool lShouldBeActive)
	{
		// Alpha is 1 only when the caller asks for active and the spider is not molting, not due
		// to molt and not feeding; otherwise it is 0.4. Life stage and DeliverySpider refusal are
		// not checked here, so a fully opaque button can still be turned down in
		// ButtonEvent_GoToAR. GetComponentInChildren also checks this object itself first.
		if(lShouldBeActive == true && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting == false && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt == false && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding == false)
		{
			gameObject.GetComponentInChildren<UIWidget>().alpha = 1f;
		}
		else
		{
			gameObject.GetComponentInChildren<UIWidget>().alpha = 0.4f;
		}
	}

	public void ButtonEvent_GoToAR()
	{
		// Entry also needs life stage 3 and no refusal from DeliverySpider. On success, AR setup
		// goes through DeliverySpider.PrepForAR, and this button, the quest button and the
		// attribute grid are hidden.
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting == false && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt == false && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding == false && !DeliverySpider.instance.ShouldRefuseCommand() && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3)
		{
			SingletonMonoBehaviour<GameUI>.Instance.BasicMenuBar();
			SingletonMonoBehaviour<GameUI>.Instance.SpiderSwapBar.CloseBar();

			DeliverySpider.instance.PrepForAR();

			gameObject.SetActive(false);
			SingletonMonoBehaviour<UI>.Instance.QuestButton.gameObject.SetActive(false);
			SingletonMonoBehaviour<GameUI>.Instance.SpiderAttributeGrid.gameObject.SetActive(false);
		}
		else
		{
			string localisation = string.Empty;

			// The popup reports the first failing check in this order. For example, a stage 2
			// spider that is also feeding gets the too-young text. Each message has its {0}
			// replaced with the spider's nickname.
			if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage != 3)
			{
				localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_TooYoung).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
			}
			else if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting == true || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt == true)
			{
				localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Molting).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
			}
			else if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding == true)
			{
				localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Feeding).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
			}
			else if(DeliverySpider.instance.ShouldRefuseCommand())
			{
				localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Refusal).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
			}

			SingletonMonoBehaviour<UI>.Instance.TextAlertPopup.StartPopup(localisation);
		}
	}
}
