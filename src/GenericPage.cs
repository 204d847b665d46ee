/*
 * Makes one info-popup page act as a tab. Pressing a hidden page's tab hides every sibling tagged
 * "Page" and shows this page. Hiding and showing switch the page's children off or on and move the
 * tab and icon sprites down or up.
 */
using UnityEngine;

public class GenericPage : MonoBehaviour {
	[SerializeField] private UISprite m_Tab;
	[SerializeField] private UISprite m_Icon;
	private Color m_HiddenColour = new Color( 1f, 1f, 1f, 0.5f );
	private Color m_ShownColour = new Color( 1f, 1f, 1f, 1f );
	private bool m_IsHidden = false;

	/// <summary>
	/// m_IsHidden starts false and only HidePage sets it. Because of this, pressing the tab of a
	/// page that was never hidden, or is already shown, does nothing.
	/// </summary>
	public void TabPress() {
		if( m_IsHidden ) {
			GameObject go = gameObject.transform.parent.gameObject;
			foreach (Transform child in go.transform) {
				// Siblings are matched by name, so a sibling with the same name as this page is
				// not hidden.
				if( child.tag == "Page" && child.name != gameObject.name ) {
					child.gameObject.GetComponent<GenericPage>().HidePage();
				}
			}
			ShowPage();

			// Before the tutorial is complete, switching tabs while the game UI's info popup is
			// open dismisses the current tutorial popup.
			if( !SingletonMonoBehaviour<User>.Instance.GetBool( "TutorialComplete" ) ) {
				if( SingletonMonoBehaviour<GameUI>.Instance != null && SingletonMonoBehaviour<GameUI>.Instance.gameObject.activeSelf && SingletonMonoBehaviour<GameUI>.Instance.InfoPopup.gameObject.activeInHierarchy ) {
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
				}
			}
		}
	}

	public void HidePage() {
		foreach (Transform child in gameObject.transform) {
			child.gameObject.SetActive( false );
		}
		if( m_Icon != null && m_Tab != null ) {
			m_Icon.depth = 0;
			m_Icon.color = m_HiddenColour;
			m_Tab.depth = -1;
		}
		m_IsHidden = true;
	}

	public void ShowPage() {
		foreach (Transform child in gameObject.transform) {
			// Children tagged "DoNotShow" keep their current state here, although HidePage turns
			// them off like any other child.
			if( child.tag != "DoNotShow" ) {
				child.gameObject.SetActive( true );
			}
		}
		// An icon depth of 5 over a tab depth of 4 draws the icon on top of its tab. HidePage
		// drops them to 0 and -1 and halves the icon's alpha.
		if( m_Icon != null && m_Tab != null ) {
			m_Icon.depth = 5;
			m_Icon.color = m_ShownColour;
			m_Tab.depth = 4;
		}
		m_IsHidden = false;
	}
}
