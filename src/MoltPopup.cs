/*
 * Shows a molt notice with the spider's name substituted for {0} in the localised text. EndPopup
 * hides it, and ShowTest previews it one frame later.
 */
using UnityEngine;

public class MoltPopup : UISlideCard
{
	//SERIALIZED MEMBERS
	[SerializeField]
	private UILabel m_MoltText = null;
	
	public void StartPopup(string lSpiderName) 
    { 
		m_MoltText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.MoltPopup).Replace("{0}", lSpiderName);
		ShowMenu();
	}
	
	public void EndPopup() 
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
		StartPopup("<SpiderName>");
	}
}
