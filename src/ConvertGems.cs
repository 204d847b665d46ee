/*
 * Fills a confirmation card that turns a coin amount into a gem cost at 50 coins per gem. It also
 * points the currency-rain effect at this card's background and gives it a coin texture. YesButton
 * grants the coins, plays the rain and a sound only when the gem check passes. The popup closes
 * either way.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ConvertGems : MonoBehaviour
{
    [SerializeField]
    private UILabel m_Header;
    [SerializeField]
    private UILabel m_ConvertText;
    [SerializeField]
    private UILabel m_GemAmountText;
    [SerializeField]
    private UILabel m_GemIntoText;
    [SerializeField]
    private UILabel m_GoldAmountText;
    [SerializeField]
    private UILabel m_GoldText;

    [SerializeField]
    private UILabel m_YesText;
    [SerializeField]
    private UILabel m_NoText;

    [SerializeField]
    private UISprite m_Background;
    [SerializeField]
    private Texture2D m_CoinParticle;
    private int m_Coins;
    private int m_Gems;

    public void Init( int lCoins )
    {
        // Integer division rounds down: 400 coins cost 8 gems, 50 coins cost 1, and anything under
        // 50 costs 0.
        int lGems = lCoins/50;
        m_Coins = lCoins;
        m_Gems = lGems;

        m_Header.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ConvertPopup_Header);
        m_ConvertText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ConvertPopup_Convert);
        m_GemAmountText.text = m_Gems.ToString();
        // Exactly one gem, as with 50 to 99 coins, picks the singular wording. Every other count,
        // including 0, uses the plural.
        if ( m_Gems == 1 )
        {
            m_GemIntoText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ConvertPopup_GemIntoSingle);
        }
        else
        {
            m_GemIntoText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ConvertPopup_GemIntoPlural);
        }
        m_GoldAmountText.text = m_Coins.ToString();
        m_GoldText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ConvertPopup_Gold);

        m_YesText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Accept);
        m_NoText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Cancel);

        // The rain's render queue modifier is set to position BACK against m_Background, which
        // ties its draw order to this card.
        UI.Instance.CurrencyRain.transform.parent.GetComponent<RenderQueueModifier>().m_Position = RenderQueueModifier.RenderPosition.BACK;
        UI.Instance.CurrencyRain.transform.parent.GetComponent<RenderQueueModifier>().m_Target = m_Background;

        UI.Instance.CurrencyRain.GetComponent<Renderer>().material.mainTexture = m_CoinParticle;
    }

    public void YesButton()
    {
        //Final gem check before adding the coins
        if ( PlayerDataController.Instance.GemCheck( m_Gems ))
        {
            PlayerDataController.Instance.AddCoins(m_Coins);
            UI.Instance.CurrencyRain.Play();
            FFPooledAudio.FFAudioPoolManager.Instance.Play("UISounds", "GetCoins", null);
        }

        UI.Instance.ConvertPopup.HideMenu();
    }
}
