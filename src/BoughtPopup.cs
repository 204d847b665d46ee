/*
 * Purchase-confirmation card. StartPopup has BoughtTweener fill in the gold or gem texts and icon,
 * and swaps the particle texture to match the currency. It then stores a show callback, so the
 * icon animation starts from that callback rather than at once.
 */
using UnityEngine;

public class BoughtPopup : UISlideCard
{
	[SerializeField]
	private BoughtTweener m_BoughtTweener;

	[SerializeField]
	private UISprite m_Background;

	[SerializeField]
	private ParticleSystem m_CurrencyParticles;

	[SerializeField]
	private Texture2D[] m_Currencies;

	public void StartPopup(bool lGoldBought, int lAmount, string lSpriteName)
	{
		if(lGoldBought)
		{
			m_BoughtTweener.GoldInit(lAmount, lSpriteName);
			// m_Currencies must hold at least two textures: index 0 for gold and index 1 for gems.
			m_CurrencyParticles.GetComponent<Renderer>().material.mainTexture = m_Currencies[0];
			m_ShowMenuCallback = () =>
			{
				m_BoughtTweener.ActivateIcon();
			};
		}
		else
		{
			m_BoughtTweener.GemInit(lAmount, lSpriteName);
			m_CurrencyParticles.GetComponent<Renderer>().material.mainTexture = m_Currencies[1];
			m_ShowMenuCallback = () =>
			{
				m_BoughtTweener.ActivateIcon();
			};
        }

        ShowMenu();
    }

    // For the coin/ gem fly method
    public ParticleSystem CurrencyParticles()
    {
        // BoughtTweener.IconBurst reaches the particle system through this getter in order to play
        // it.
        return m_CurrencyParticles;
    }

    [ContextMenu("ShowGoldTest")]
    private void ShowGoldTest()
    {
        PopupTester.Instance.PopupTest(ShowGoldTestHold);
    }

    public void ShowGoldTestHold()
    {
        StartPopup(true,123,"Gold02");
    }

    [ContextMenu("ShowGemTest")]
    private void ShowGemTest()
    {
        PopupTester.Instance.PopupTest(ShowGemTestHold);
    }

    public void ShowGemTestHold()
    {
        StartPopup(false,123,"Gems05");
    }
}
