/*
 * Shows a waiting card with a text and a looping fill animation on the loading icon.
 */
using UnityEngine;

public class PleaseWaitPopup : UISlideCard
{
	//SERIALIZED MEMBERS
	[SerializeField]
	private UILabel m_Text = null;

	[SerializeField]
	private UISprite m_LoadingIcon = null;
	
	private TweenFill m_LoadingFill;
	
	public void StartPopup(string lText)
	{
		//Get the fill
		m_LoadingFill = m_LoadingIcon.GetComponent<TweenFill>();
		
		//Reset the fill
		m_LoadingFill.ResetToBeginning();
		
		//Set the text
		m_Text.text = lText;
		
		//Set the callback
		m_ShowMenuCallback = delegate {
			m_LoadingFill.PlayForward();
		};
		
		//Show the popup
		ShowMenu();
	}
	
	public void StopPopup()
	{
		HideMenu();
	}

	public void TweenFill_OnFinished()
	{
		// Flipping invert, swapping from and to, then replaying from the start makes the fill run
		// the other way; for example, 0 to 1 becomes 1 to 0.
		m_LoadingIcon.invert = !m_LoadingIcon.invert;
		float mem = m_LoadingFill.from;
		m_LoadingFill.from = m_LoadingFill.to;
		m_LoadingFill.to = mem;
		m_LoadingFill.ResetToBeginning();
		m_LoadingFill.PlayForward();
	}
	
	public void ChangeText(string lText)
	{
		m_Text.text = lText;
	}
	
	[ContextMenu("ShowTest")]
	private void ShowTest()
	{
		PopupTester.Instance.PopupTest(ShowTestHold);
	}
	
	public void ShowTestHold()
	{
		StartPopup("Getting Data from the Cloud.");
	}
}
