/*
 * Shows a sliding card with the given text and hides it again two seconds later through a
 * coroutine. Each call to StartPopup starts its own timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImageSavedPopup : UISlideCard {
	[SerializeField] private UILabel m_Text;

	public void StartPopup( string lText ) {
		m_Text.text = lText;
		ShowMenu();
		StartCoroutine( EndPopup() );
	}

	private IEnumerator EndPopup() {
		yield return new WaitForSeconds ( 2.0f );
		HideMenu();
	}

	[ContextMenu( "ShowTest" )]
	private void ShowTest() {
		PopupTester.Instance.PopupTest( ShowTestHold );
	}
	
	public void ShowTestHold() { 
		StartPopup( "Image Saved" );
	}
}
