/*
 * Shows one store item as a bar with an icon, quantity, price, purchased stamp and an optional
 * sale banner. Init fills the labels, places the quantity label next to the icon and subscribes
 * Refresh to SalesController.OnSalesUpdated. While a sale runs on an item the player has not
 * bought, Refresh swaps in a discounted item and its price; otherwise it restores the original
 * price. Pressing the bar plays a scale tween, and when that finishes the purchase callback gets
 * the sale item if one is active, or the regular item if not.
 */
using System.Collections;
using EvneDor.Store.Core;
using UnityEngine;

public class StoreBar : MonoBehaviour
{
// Attributes  =================================================================================
    #region Attributes

    [SerializeField][Header("Normal Display")]
    private UISprite m_Icon;
    [SerializeField]
    private UILabel m_Quantity;
    [SerializeField]
    private GameObject m_PurchasedStamp;
    [SerializeField]
    private UILabel m_Price;

    [SerializeField][Header("Sale Display")]
    private GameObject m_SaleGroup;
    [SerializeField]
    private UILabel m_SaleTimerLabel;

    public GameObject PurchasedStamp { get { return m_PurchasedStamp; } }

    public StoreItem AssociatedStoreItem { get; private set; }  // The store item associated with the button.
    public StoreItem ActiveSaleItem { get; private set; }       // Active sale item associated with the store item.

    /// <summary>
    /// Non-null only while a sale applies and its discounted item exists; SaleTimerUpdate keeps
    /// looping while it stays non-null.
    /// </summary>
    private SalesController.SaleEvent m_ActiveSale;
    private Coroutine m_SaleTimerRoutine;                       // Coroutine that updates the sale time.

    /// <summary>
    /// Kept so Refresh can put the normal price back when a sale ends.
    /// </summary>
    private string m_PreSalePriceText;

    private System.Action<StoreItem> m_OnPurchaseCallback;

    #endregion

// Init Methods ================================================================================
    #region Init

    private void OnDestroy() {
        // The event is static, so the handler has to be removed here or Refresh would still be
        // called on this destroyed bar.
        SalesController.OnSalesUpdated -= Refresh;
    }

    public void Init(EvneDor.Store.Core.StoreItem lStoreItem, string lQuantityText, string lPriceText, System.Action<StoreItem> lCallback) {
        AssociatedStoreItem = lStoreItem;   // The store item associated with the button.

        m_OnPurchaseCallback = lCallback;

        m_PreSalePriceText = lPriceText;
        m_Price.text = m_PreSalePriceText;
        m_Quantity.text = lQuantityText;

        // The store item must be a ClientStoreItem, and its Name is also the icon sprite name. For
        // ProPack the icon setup is skipped and the quantity label stays where it is.
        string lIconName = ((ClientStoreItem)lStoreItem).Name;
        if(!lIconName.Equals("ProPack")) {
            m_Icon.spriteName = lIconName;
            m_Icon.MakePixelPerfect();

            // Set quantity position based on new elements
            float lPos;
            if(lIconName.Equals("GoldDoubler")) {
                // m_Icon.width is an int, so width / 3 is integer division. A 100-pixel icon puts
                // the label 33 units right of the icon's x, tilted 4 degrees and lowered by 7.5.
                lPos = m_Icon.transform.localPosition.x + m_Icon.width / 3;
                
                m_Quantity.transform.localEulerAngles = new Vector3(0f, 0f, 4f);
                m_Quantity.transform.localPosition = new Vector3(lPos, -7.5f, 0f);
            }
            else {
                // Other items place the label a full icon width to the right, for example 100
                // units for a 100-pixel icon.
                lPos = m_Icon.transform.localPosition.x + m_Icon.width;

                m_Quantity.transform.localPosition = new Vector3(lPos, 0f, 0f);
            }
        }

        // Set button up for press event.
        gameObject.transform.GetComponent<UIButton>().tweenTarget = null;
        // With the UIButton's tween target cleared above, the press animation comes only from
        // TweenScale, and its finish starts the purchase through OnTweenComplete.
        gameObject.transform.GetComponent<TweenScale>().onFinished.Add(new EventDelegate(OnTweenComplete));

        SalesController.OnSalesUpdated += Refresh;

        // Called once now so the bar shows any sale that is already running.
        Refresh();
    }

    #endregion

// Custom Methods ==============================================================================
    #region Custom Methods

    public void Refresh() {
        if(m_SaleTimerRoutine != null) {
            // The previous timer is stopped before a new one can start, so only one coroutine
            // writes the label.
            StopCoroutine(m_SaleTimerRoutine);
        }

        m_ActiveSale = SingletonMonoBehaviour<SalesController>.Instance.GetItemSale(((ClientStoreItem)AssociatedStoreItem).Name);
        if(m_ActiveSale != null && !SingletonMonoBehaviour<PlayerDataController>.Instance.CheckPurchase(((ClientStoreItem)AssociatedStoreItem).ItemId)) {
            // The discount item ID is built from the item name: GoldDoubler looks up
            // DiscountGoldDoubler in DiscountStore.
            ActiveSaleItem = SpidersStoreManager.Instance.StoreFrontCollection.GetStoreItem("DiscountStore", "Discount" + ((ClientStoreItem)AssociatedStoreItem).Name);

            if(ActiveSaleItem != null) {
                m_SaleGroup.SetActive(true);
                m_SaleTimerLabel.text = string.Empty;

                m_SaleTimerRoutine = StartCoroutine(SaleTimerUpdate());

                // Set price of item.
                string lPriceLabel = string.Empty;
                // The price label comes from the first cost, cast to InAppPurchaseCost.
                SpidersStoreManager.Instance.GetLabelCostOfItem((ActiveSaleItem.Costs[0] as InAppPurchaseCost), out lPriceLabel);
                m_Price.text = lPriceLabel;
            }
            else {
                // A sale with no matching discount item is handled as no sale.
                m_ActiveSale = null;
            }
        }
        else {
            m_ActiveSale = null;
        }

        // No active sale, so setup using original properties.
        if(m_ActiveSale == null) {
            ActiveSaleItem = null;
            m_SaleGroup.SetActive(false);

            m_Price.text = m_PreSalePriceText;
        }
    }

    /// <summary>
    /// Updates the sale timer.
    /// </summary>
    /// <returns>The timer update.</returns>
    private IEnumerator SaleTimerUpdate() {
        while(m_ActiveSale != null) {
            // Update sale timer.
            System.TimeSpan lRemaining = m_ActiveSale.GetTimeRemaining();
            m_SaleTimerLabel.text = m_ActiveSale.GetPrettyRemainingString();

            // Short delay.
            yield return new WaitForSeconds(0.2f);
        }
    }

    #endregion

// UI Methods ==================================================================================
    #region UI Methods

    /// <summary>
    /// Begins the purchase of the associated item.
    /// </summary>
    public void ButtonEvent_BeginPurchase() {
        SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.PurchaseFadePanelIn();

        // The purchase does not start here; it waits until the scale tween finishes.
        gameObject.transform.GetComponent<TweenScale>().PlayForward();
    }

    private void OnTweenComplete() {
        if(ActiveSaleItem != null) {
            // Gets sale item.
            m_OnPurchaseCallback(ActiveSaleItem);
        }
        else {
            // Gets regular item.
            m_OnPurchaseCallback(AssociatedStoreItem);
        }
    }
    
    #endregion
}
