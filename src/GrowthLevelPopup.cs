/*
 * Shows the growth-level card. Delivery-spider interaction is turned off while the card is up.
 * GrowthLevel is initialised before the card slides in, and its progress value is set once the
 * card has been shown.
 */
using UnityEngine;


public class GrowthLevelPopup : UISlideCard {
	[SerializeField] private GrowthLevel m_GrowthLevel;

	public void StartPopup() {
		if( DeliverySpider.instance != null ) {
			DeliverySpider.instance.allowInteraction = false;
		}
		m_ShowMenuCallback = delegate {
			m_GrowthLevel.SetProgressValue();
		};
		m_HideMenuCallback = delegate {
			if( DeliverySpider.instance != null ) {
				DeliverySpider.instance.allowInteraction = true;
			}
		};
		m_GrowthLevel.Init();
		ShowMenu();
	}

	public void StopPopup() {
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
