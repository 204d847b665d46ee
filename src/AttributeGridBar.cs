/*
 * Shows one spider attribute, either health or mood, as a progress bar, prices an instant refill
 * in gems from how full the bar is, and slides the bar open or shut with a position tween.
 * SetupBar must run before anything else, because it fetches the tween and picks the attribute
 * that Update reads every frame. OpenBar and CloseBar store a callback that OnTweenComplete runs
 * once and then clears. ToggleBar ignores input while m_TweenActive is set, and only
 * OnTweenComplete clears that flag.
 */
using UnityEngine;

public class AttributeGridBar : MonoBehaviour {

	public enum BarAttribute {Health, Mood};

	[SerializeField]private Transform m_BarTransform;
	[SerializeField]private UIProgressBar m_ProgressBar;
	[SerializeField]private UILabel m_GemPriceText;

	/// <summary>
	/// OnTweenComplete counts the bar as open at any local position other than m_ClosedPos.
	/// </summary>
	private Vector3 m_ClosedPos = new Vector3(-120,0,0);
	private Vector3 m_OpenPos = new Vector3(120,0,0);
	private TweenPosition m_BarTween;

	private bool m_IsOpen = false;
	private bool m_TweenActive = false;

	private System.Action m_Callback;

	private int m_ImprovePrice;
	private BarAttribute m_Attribute;

	/// <summary>
	/// m_BarTween is only assigned here, so Update must not run before this call, and neither must
	/// ToggleBar, OpenBar or CloseBar.
	/// </summary>
	public void SetupBar( BarAttribute lAttribute ) {
		m_BarTween = m_BarTransform.GetComponent<TweenPosition>();
		m_Attribute = lAttribute;
	}

	void Update(){

		switch(m_Attribute){

			case BarAttribute.Health:
				// The attribute is stored on a 0–100 scale and is divided into a bar fraction; for
				// example, a health of 45 gives 0.45.
				m_ProgressBar.value = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health/100f;
				break;
			case BarAttribute.Mood:
				m_ProgressBar.value = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood/100f;
				break;
			default:
				m_ProgressBar.value = 1.0f;
				break;
		}

		float lowerQuartile = 0.33f;
		float upeerQuartile = 0.66f;

		// This sets the price tiers. At 0.2 the price is 3 gems, at 0.45 it is 2 and at 0.9 it is
		// 1. A value of exactly 0.33 still costs 3.
		if( m_ProgressBar.value <= lowerQuartile ){
			m_ImprovePrice = 3;
		} else if ( m_ProgressBar.value <= upeerQuartile && m_ProgressBar.value > lowerQuartile ){
			m_ImprovePrice = 2;
		} else if (m_ProgressBar.value > upeerQuartile){
			m_ImprovePrice = 1;
		}

		m_GemPriceText.text = m_ImprovePrice.ToString();
	}

	/// <summary>
	/// While a tween is running the toggle does nothing, and a toggle never passes a callback.
	/// </summary>
	public void ToggleBar() {
		if(!m_TweenActive){
			if( m_IsOpen ) {
				CloseBar( null );
			} else {
				OpenBar( null );
			}
		}
	}

	/// <summary>
	/// If the bar is already open, no tween plays and the callback runs at once through
	/// OnTweenComplete.
	/// </summary>
	public void OpenBar( System.Action lCallback ) {
		m_Callback = lCallback;
		if( !m_IsOpen ) {
			_TriggerTween( m_ClosedPos, m_OpenPos );
			m_IsOpen = true;
		} else {
			OnTweenComplete();
		}
	}

	public void CloseBar( System.Action lCallback ) {
		m_Callback = lCallback;
		if( m_IsOpen ) {
			_TriggerTween( m_OpenPos, m_ClosedPos );
			m_IsOpen = false;
		} else {
			OnTweenComplete();
		}
	}

	/// <summary>
	/// ResetToBeginning comes before PlayForward so the tween restarts from lFrom even if a
	/// previous run had already finished.
	/// </summary>
	void _TriggerTween( Vector3 lFrom, Vector3 lTo ) {
		m_BarTween.from = lFrom;
		m_BarTween.to = lTo;
		m_BarTween.ResetToBeginning();
		m_BarTween.PlayForward();
		m_TweenActive = true;
	}

	/// <summary>
	/// The open state is worked out again from the bar's real position. The callback is cleared
	/// after it runs, so it fires only once.
	/// </summary>
	public void OnTweenComplete() {
		m_IsOpen = m_BarTransform.transform.localPosition != m_ClosedPos;
		m_TweenActive = false;

		if( m_Callback != null ) {
			m_Callback();
			m_Callback = null;
		}
	}

	/// <summary>
	/// The refill to 100 happens only when GemCheck returns true, using the price Update last
	/// computed. The grid is then refreshed.
	/// </summary>
	public void ButtonEvent_InstantImprove() {
		if( SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck(m_ImprovePrice) ){

			switch(m_Attribute){

				case BarAttribute.Health:
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health = 100.0f;
					break;
				case BarAttribute.Mood:
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood = 100.0f;
					break;
				default:
					m_ProgressBar.value = 1.0f;
					break;
			}
			SingletonMonoBehaviour<GameUI>.Instance.SpiderAttributeGrid.UpdateGrid();
		}
	}
}
