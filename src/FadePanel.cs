/*
 * Fades a TweenAlpha between two alpha values and holds one callback, which FadeComplete runs once
 * the fade ends; any BoxCollider on this object stays disabled from Fade until FadeComplete.
 */
using UnityEngine;

public class FadePanel : MonoBehaviour
{
	[SerializeField] private TweenAlpha m_AlphaTween = null;

	private GameObject m_FadeGameObject = null;
	private System.Action m_Callback = null;

	
	public void Awake()
	{
		m_FadeGameObject = m_AlphaTween.gameObject;
	}

	public void FadeIn(System.Action lCallback)
	{
		Fade(0f, 1f, lCallback);
	}

	public void FadeOut(System.Action lCallback)
	{
		Fade(1f, 0f, lCallback);
	}

	public void Fade(float lFrom, float lTo, System.Action lCallback)
	{
		if( gameObject.GetComponent<BoxCollider>()!=null)
		{
			gameObject.GetComponent<BoxCollider>().enabled = false;
		}

		// Covers Fade being called before Awake has cached the tween's object.
		if (m_FadeGameObject == null) {
			m_FadeGameObject = m_AlphaTween.gameObject;
		}
		m_FadeGameObject.SetActive (true);

		// A newer Fade replaces a callback that is still pending, and the older one then never
		// runs.
		m_Callback = lCallback;

		// Toggle flips a reversed tween back to forward, so PlayForward goes from lFrom to lTo.
		if (m_AlphaTween.direction == AnimationOrTween.Direction.Reverse) {
			m_AlphaTween.Toggle ();
		}
		

		m_AlphaTween.from = lFrom;
		m_AlphaTween.to = lTo;
		
		m_AlphaTween.ResetToBeginning ();
		m_AlphaTween.PlayForward ();
	}

	public void FadeComplete()
	{
		if( gameObject.GetComponent<BoxCollider>()!=null)
		{
			gameObject.GetComponent<BoxCollider>().enabled = true;
		}

		if (m_Callback != null) {
			System.Action lCallback = m_Callback;
			// Cleared before the call so a later completion does not run the same action twice.
			m_Callback = null;
			lCallback ();
		}
	}
}
