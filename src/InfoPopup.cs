/*
 * Opens the spider info popup. It logs an analytics event when analytics are on and turns off
 * delivery-spider interaction until the card hides. It then initialises all six pages from the
 * current spider's data, shows the info page with the other five hidden, tints every section and
 * slides the card in. StopPopup closes the popup, first skipping the tutorial step if the tutorial
 * is at the info-tabs stage.
 */
using UnityEngine;

public class InfoPopup : UISlideCard {
	[SerializeField] private ChangeColour m_Changer;

	[Header( "-= Pages =-" )]
	[SerializeField] private GameObject m_Info;
	[SerializeField] private GameObject m_Habitat;
	[SerializeField] private GameObject m_Origin;
	[SerializeField] private GameObject m_Description;
	[SerializeField] private GameObject m_Size;
	[SerializeField] private GameObject m_Temperament;

	public void StartPopup() {
		if( RSPCore.useAnalytics ) {
			SpidersMetrics.LogEvent( "Info Opened", false );
		}
		if( DeliverySpider.instance != null ) {
			DeliverySpider.instance.allowInteraction = false;
		}
		m_HideMenuCallback = delegate {
			if( DeliverySpider.instance != null ) {
				DeliverySpider.instance.allowInteraction = true;
			}
		};
		string _infoColour = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.infoColour;
		string _habitatColour = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.habitatColour;
		string _originColour = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.originColour;
		// The description section is coloured from latinColour, which pairs with the latin text
		// that Description shows.
		string _descriptionColour = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.latinColour;
		string _sizeColour = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.sizeColour;
		string _temperamentColour = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentColour;
		m_Info.GetComponent<Info>().Init();
		m_Habitat.GetComponent<HabitatPage>().Init();
		m_Origin.GetComponent<Origin>().Init();
		m_Description.GetComponent<Description>().Init();
		m_Size.GetComponent<Size>().Init();
		m_Temperament.GetComponent<Temperament>().Init();
		// Page visibility is set directly here, so the popup always reopens on the info tab
		// whatever tab was last selected.
		m_Info.GetComponent<GenericPage>().ShowPage();
		m_Habitat.GetComponent<GenericPage>().HidePage();
		m_Origin.GetComponent<GenericPage>().HidePage();
		m_Description.GetComponent<GenericPage>().HidePage();
		m_Size.GetComponent<GenericPage>().HidePage();
		m_Temperament.GetComponent<GenericPage>().HidePage();
		m_Changer.ChangeColours( _infoColour, _habitatColour, _originColour, _descriptionColour, _sizeColour, _temperamentColour );
		ShowMenu();
	}

	public void StopPopup() {
		if( !SingletonMonoBehaviour<User>.Instance.GetBool( "TutorialComplete" ) &&
		    SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialTag().Equals( "SpiderTutorial_InfoTabs2" ) ) {
			// Before the step is skipped, the tutorial panel is raised to depth 550 and its fade
			// panel to 540, which keeps the fade just beneath the tutorial.
			SingletonMonoBehaviour<UI>.Instance.TutorialPopup.GetComponent<UIPanel>().depth = 550;
			SingletonMonoBehaviour<UI>.Instance.TutorialPopup.transform.FindChild( "FadePanel" ).GetComponent<UIPanel>().depth = 540;
			SingletonMonoBehaviour<UI>.Instance.TutorialPopup.InstantSkip();
		}
		HideMenu();
	}

	[ContextMenu( "ShowTest" )]
	private void ShowTest() {
		PopupTester.Instance.PopupTest( ShowTestHold );
	}
	
	public void ShowTestHold() {
		StartPopup();
	}
}
