/*
 * Runs the reward panel of the goal-complete popup. Init stores the star, gold and gem amounts,
 * writes the labels, greys out the icons of zero rewards and hides every reward group. Each call
 * to ActivateRewards then reveals the next hidden, non-zero reward, in star, gold, gem order. It
 * fades the icon in, plays a sound and starts a sparkle, and the sparkle's coroutine shows the
 * amount label when it reaches its last frame. When no such reward is left, the call sets
 * AnimationFinished instead. A caller therefore needs one call per non-zero reward, plus one more,
 * and Init must run first.
 */
using UnityEngine;
using System.Collections;

public class GoalComplete : MonoBehaviour {
	[SerializeField] private UILabel m_Header;
	[SerializeField] private UILabel m_Description;

	[Header( "-= Star =-" )]
	[SerializeField] private TweenAlpha m_StarIcon;
	[SerializeField] private UILabel m_StarText;
	[SerializeField] private GameObject m_StarSparkle;

	[Header( "-= Gold =-" )]
	[SerializeField] private TweenAlpha m_GoldIcon;
	[SerializeField] private UILabel m_GoldText;
	[SerializeField] private GameObject m_GoldSparkle;

	[Header( "-= Gem =-" )]
	[SerializeField] private TweenAlpha m_GemIcon;
	[SerializeField] private UILabel m_GemText;
	[SerializeField] private GameObject m_GemSparkle;

	private int m_StarReward;
	private int m_GoldReward;
	private int m_GemReward;
	/// <summary>
	/// GoalCompletePopup reads this flag through AnimationFinished and refuses to close until it is
	/// true. Init clears it.
	/// </summary>
	private bool m_AnimationFinished = false;

	public bool AnimationFinished {
		get{ return m_AnimationFinished; }
	}

	public void Init( int lStarReward, int lGoldReward, int lGemReward, string lGoalDesc ) {
		m_StarReward = lStarReward;
		m_GoldReward = lGoldReward;
		m_GemReward = lGemReward;
		m_AnimationFinished = false;
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.GoalComplete ) + "!";
		m_Description.text = lGoalDesc;

		m_StarText.text = "+" + m_StarReward.ToString();
		// A zero reward still shows "+0", but its icon is a dimmed grey. These are also the
		// rewards that ActivateRewards skips.
		if( m_StarReward == 0 ) {
			m_StarIcon.GetComponent<UISprite>().color = new Color( 0.59f, 0.59f, 0.59f, 0.35f );
		}
		else {
			m_StarIcon.GetComponent<UISprite>().color = new Color( 1f, 1f, 1f, 1f );
		}
		m_GoldText.text = "+" + m_GoldReward.ToString();
		if( m_GoldReward == 0 ) {
			m_GoldIcon.GetComponent<UISprite>().color = new Color( 0.59f, 0.59f, 0.59f, 0.35f );
		}
		else {
			m_GoldIcon.GetComponent<UISprite>().color = new Color( 1f, 1f, 1f, 1f );
		}
		m_GemText.text = "+" + m_GemReward.ToString();
		if( m_GemReward == 0 ) {
			m_GemIcon.GetComponent<UISprite>().color = new Color( 0.59f, 0.59f, 0.59f, 0.35f );
		}
		else {
			m_GemIcon.GetComponent<UISprite>().color = new Color( 1f, 1f, 1f, 1f );
		}

		// Rewinding the tween and hiding the icon's parent returns each group to its unrevealed
		// state. ActivateRewards detects that state through the parent's activeSelf.
		m_StarIcon.ResetToBeginning();
		m_StarIcon.transform.parent.gameObject.SetActive( false );
		m_StarText.gameObject.SetActive( false );

		m_GoldIcon.ResetToBeginning();
		m_GoldIcon.transform.parent.gameObject.SetActive( false );
		m_GoldText.gameObject.SetActive( false );
		
		m_GemIcon.ResetToBeginning();
		m_GemIcon.transform.parent.gameObject.SetActive( false );
		m_GemText.gameObject.SetActive( false );
	}

	public void ActivateRewards() {
		// Example: with rewards 0, 50 and 2, the first call reveals gold and the second reveals
		// gems. The third call sets AnimationFinished.
		if( !m_StarIcon.transform.parent.gameObject.activeSelf &&
		    m_StarReward != 0 ) {
			ActivateStars();
			StarSparkle();
		}
		else if( !m_GoldIcon.transform.parent.gameObject.activeSelf &&
		         m_GoldReward != 0 ) {
			ActivateGold();
			GoldSparkle();
		}
		else if( !m_GemIcon.transform.parent.gameObject.activeSelf &&
		         m_GemReward != 0 ) {
			ActivateGems();
			GemSparkle();
		}
		else {
			m_AnimationFinished = true;
		}
	}

	private void ActivateStars() {
		m_StarIcon.transform.parent.gameObject.SetActive( true );
		m_StarIcon.PlayForward();
	}

	private void ActivateGold() {
		m_GoldIcon.transform.parent.gameObject.SetActive( true );
		m_GoldIcon.PlayForward();
	}

	private void ActivateGems() {
		m_GemIcon.transform.parent.gameObject.SetActive( true );
		m_GemIcon.PlayForward();
	}

	private void StarSparkle() {
		// Each reward type plays its own clip from the "UISounds" group: Sparkle, GetCoins or
		// GetGems.
		SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play( "UISounds", "Sparkle" );
		m_StarSparkle.SetActive( true );
		m_StarSparkle.GetComponent<UISpriteAnimation>().ResetToBeginning();
		StartCoroutine( DeactivateStarSparkle() );
	}

	private IEnumerator DeactivateStarSparkle() {
		// This checks once per frame until the sparkle sprite shows the frame named "burst_11".
		// The amount label stays hidden until then and is revealed as the sparkle is hidden.
		while( m_StarSparkle.GetComponent<UISprite>().spriteName != "burst_11" ) {
			yield return new WaitForEndOfFrame();
		}
		m_StarSparkle.SetActive( false );
		m_StarText.gameObject.SetActive( true );
	}

	private void GoldSparkle() {
		SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play( "UISounds", "GetCoins" );
		m_GoldSparkle.SetActive( true );
		m_GoldSparkle.GetComponent<UISpriteAnimation>().ResetToBeginning();
		StartCoroutine( DeactivateGoldSparkle() );
	}
	
	private IEnumerator DeactivateGoldSparkle() {
		while( m_GoldSparkle.GetComponent<UISprite>().spriteName != "burst_11" ) {
			yield return new WaitForEndOfFrame();
		}
		m_GoldSparkle.SetActive( false );
		m_GoldText.gameObject.SetActive( true );
	}

	private void GemSparkle() {
		SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play( "UISounds", "GetGems" );
		m_GemSparkle.SetActive( true );
		m_GemSparkle.GetComponent<UISpriteAnimation>().ResetToBeginning();
		StartCoroutine( DeactivateGemSparkle() );
	}

	private IEnumerator DeactivateGemSparkle() {
		while( m_GemSparkle.GetComponent<UISprite>().spriteName != "burst_11" ) {
			yield return new WaitForEndOfFrame();
		}
		m_GemSparkle.SetActive( false );
		m_GemText.gameObject.SetActive( true );
	}
}
