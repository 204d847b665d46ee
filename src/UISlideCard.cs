/*
 * A screen that slides in or out with a TweenPosition and, when a FadePanel is set, also fades
 * between 0 and 0.5. With a fader, the show and hide callbacks run when the fade completes.
 * Without one, they run when the slide finishes, and hiding deactivates the object at that point.
 */
using UnityEngine;

public class UISlideCard : UIScreen
{
//Constants
	private const float m_HEIGHT = 768f;
	private const float FADE_VALUE = 0.5f;

//Variables
	[Header("-= Transitions =-")]
	[SerializeField]	protected FadePanel m_Fader = null;
	[SerializeField]	protected TweenPosition m_Tweener = null;
	[SerializeField]	private SlideDirection m_EnterFrom = SlideDirection.Left;
	/// <summary>
	/// If left unset in the inspector it is Left, the enum's first value.
	/// </summary>
	[SerializeField]	private SlideDirection m_LeaveTo;
	protected System.Action m_ShowMenuCallback = null;
	protected System.Action m_HideMenuCallback = null;


	public override void ShowMenu() 
	{
		//Validation checks
		if (m_Tweener == null) {
			// Both showing and hiding need the tweener, and it is checked before anything changes.
			throw new System.Exception("UISliderCard must be provided with a TweenPosition component for transitions");
		}

		//Actual function
		m_Tweener.onFinished.Clear();
		// The tween's finish list is emptied first, so with a fader nothing runs when the slide
		// ends and the callback goes through the fader instead.
		if (m_Fader != null) {
			m_Fader.Fade(0f, FADE_VALUE, m_ShowMenuCallback);
		} else {
			m_Tweener.onFinished.Add(new EventDelegate(()=>{
				if( m_ShowMenuCallback != null)
				     m_ShowMenuCallback();
			}));
		}
		gameObject.SetActive(true);
			
		m_Tweener.from = Vector3.zero;
		float fWidth = SingletonMonoBehaviour<UI>.Instance.UICamera.aspect;
		// fHeight is the aspect times 768, for example 1152 at aspect 1.5; left and right slides
		// use it, while top and bottom slides use 768 directly.
		float fHeight = fWidth * m_HEIGHT;
		switch (m_EnterFrom) {
			case SlideDirection.Top:	m_Tweener.from += Vector3.up * m_HEIGHT;	break;
			case SlideDirection.Bottom:	m_Tweener.from += Vector3.down * m_HEIGHT;	break;
			case SlideDirection.Left:	m_Tweener.from += Vector3.left * fHeight;	break;
			case SlideDirection.Right:	m_Tweener.from += Vector3.right * fHeight;	break;
		}
		m_Tweener.to = Vector3.zero;

		m_Tweener.ResetToBeginning();
		m_Tweener.PlayForward();
	}

	public override void HideMenu() 
	{
		//Validation checks
		if (m_Tweener == null) {
			throw new System.Exception("UISliderCard must be provided with a TweenPosition component for transitions");
		}

		//Actual function
		if (m_Fader != null) {
			// Here the object is deactivated when the fade ends, whether or not the slide has
			// finished.
			m_Fader.Fade(FADE_VALUE, 0f, ()=>{
				gameObject.SetActive(false);
				if( m_HideMenuCallback != null)
				     m_HideMenuCallback();
			});
		} else {
			// Without a fader deactivation and the hide callback wait for the slide to finish.
			m_Tweener.onFinished.Clear();
			m_Tweener.onFinished.Add(new EventDelegate(()=>{
				gameObject.SetActive(false);
				if( m_HideMenuCallback != null)
				     m_HideMenuCallback();
			}));
		}
		
		m_Tweener.to = Vector3.zero;
		float fWidth = SingletonMonoBehaviour<UI>.Instance.UICamera.aspect;
		float fHeight = fWidth * m_HEIGHT;
		switch (m_LeaveTo) {
			case SlideDirection.Top:	m_Tweener.to += Vector3.up * m_HEIGHT;	break;
			case SlideDirection.Bottom:	m_Tweener.to += Vector3.down * m_HEIGHT;break;
			case SlideDirection.Left:	m_Tweener.to += Vector3.left * fHeight;	break;
			case SlideDirection.Right:	m_Tweener.to += Vector3.right * fHeight;break;
		}
		m_Tweener.from = Vector3.zero;
			
		m_Tweener.ResetToBeginning();
		m_Tweener.PlayForward();
	}

//Enums
	private enum SlideDirection
	{
		Left,
		Right,
		Top,
		Bottom
	};
}
