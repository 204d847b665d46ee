/*
 * Drives the contents of the purchase card. GoldInit and GemInit set the tint, the localised texts
 * with the amount put in place of {0}, and the icon sprite; Reset then hides the icon and text
 * with their tweens rewound. ActivateIcon and ActivateText later reveal them and play them
 * forward. IconBurst plays a sound, the card's currency particles and a one-shot burst animation,
 * which a coroutine hides again.
 */
using UnityEngine;
using System.Collections;

public class BoughtTweener : MonoBehaviour 
{
	[SerializeField]
	private UISprite m_Background;

	[SerializeField]
	private UILabel m_Header;

	[SerializeField]
	private UILabel m_Text;

	[SerializeField]
	private GameObject m_Icon;

	[SerializeField]
	private GameObject m_IconBurst;

	public void GoldInit(int lAmount, string lSpriteName)
	{
		m_Background.color = new Color(0.29f,0.19f,0.09f);
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ThanksForBuying);
		// The amount replaces every {0} in the localised string, so 250 appears wherever {0}
		// stood.
		m_Text.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GoldAdded).Replace("{0}",lAmount.ToString());
		m_Icon.GetComponent<UISprite>().spriteName = lSpriteName;
		// MakePixelPerfect resizes to the size of the newly assigned sprite, so it has to come
		// after the name change.
		m_Icon.GetComponent<UISprite>().MakePixelPerfect();

		Reset();
	}

	public void GemInit(int lAmount, string lSpriteName)
	{
		m_Background.color = new Color(0.34f,0.37f,0.14f);
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ThanksForBuying);
		m_Text.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GemsAdded).Replace("{0}",lAmount.ToString());
		m_Icon.GetComponent<UISprite>().spriteName = lSpriteName;
		m_Icon.GetComponent<UISprite>().MakePixelPerfect();

		Reset();
	}

	private void Reset()
	{
		m_Icon.GetComponent<TweenScale>().ResetToBeginning();
		m_Icon.GetComponent<TweenAlpha>().ResetToBeginning();
		m_Icon.SetActive(false);

		m_Text.GetComponent<TweenAlpha>().ResetToBeginning();
		m_Text.gameObject.SetActive(false);

	}

	public void ActivateIcon()
	{
		m_Icon.SetActive(true);
		m_Icon.GetComponent<TweenScale>().PlayForward();
		m_Icon.GetComponent<TweenAlpha>().PlayForward();
	}

	public void ActivateText()
	{
		m_Text.gameObject.SetActive(true);
		m_Text.GetComponent<TweenAlpha>().PlayForward();
	}

    public void IconBurst()
    {
		// Sound
		SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play("UISounds", "GetCoins");
        SingletonMonoBehaviour<UI>.Instance.BoughtPopup.CurrencyParticles().Play();
		m_IconBurst.SetActive(true);
		m_IconBurst.GetComponent<UISpriteAnimation>().ResetToBeginning();
		StartCoroutine(DeactivateIconBurst());
    }

    private IEnumerator DeactivateIconBurst()
    {
        // Polls at the end of each frame until the animation shows the burst_11 sprite, then
        // deactivates the burst object.
        while (m_IconBurst.GetComponent<UISprite>().spriteName != "burst_11")
        {
            yield return new WaitForEndOfFrame();
        }
		m_IconBurst.SetActive(false);
    }
}
