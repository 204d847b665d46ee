/*
 * Builds a sale badge showing the percent off and the discounted cost, with a gem or coin icon.
 * The percentage comes from the sale's additionalData, and a 100% sale shows the localised Free
 * text.
 */
using UnityEngine;

public class SaleDisplay : MonoBehaviour {
    [SerializeField] private UILabel m_DiscountLabel;
    [SerializeField] private UILabel m_DiscountCost;
    [SerializeField] private UISprite m_CostSprite;

    private int m_PreSaleCost;

	public void Init( int lPreSaleCost, bool lGems, SalesController.SaleEvent lSale ) {
        m_PreSaleCost = lPreSaleCost;

        int lPercent = int.Parse( lSale.additionalData );
        SingletonMonoBehaviour<UI>.Instance.SetSprite( m_CostSprite, lGems ? "Gem" : "Coin64" );
        m_DiscountLabel.text = string.Format( "{0}% Off", lPercent );

        if( lPercent == 100 ) {
            m_DiscountCost.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Free);
        } else {
            // The cost rounds up; for example, 120 at 30% gives 84, and 25 at 15% gives 21.25,
            // which becomes 22.
            m_DiscountCost.text = Mathf.CeilToInt( m_PreSaleCost * ((100-lPercent)*0.01f) ).ToString();
        }
	}
}
