using System.Collections;
using EvneDor.Store.Core;
using UnityEngine;

/// <summary>
/// Store entry button; shown from level 5, with a sale badge and countdown for the longest running
/// sale.
/// </summary>
public class StoreButton : MonoBehaviour
{
// Attributes ==================================================================================
    #region Attributes

    [SerializeField]
    private GameObject m_SaleObject;
    [SerializeField]
    private UILabel m_StoreText;
    [SerializeField]
    private UILabel m_SaleText;
    [SerializeField]
    private UILabel m_SaleTimerText;

    [SerializeField]
    private UISpriteAnimation m_Sheen;

    [SerializeField]
    private TweenAlpha m_Fader;

    private Coroutine m_SaleTimerRoutine;
    private SalesController.SaleEvent m_ActiveSale;

    #endregion

// Init Methods ================================================================================
    #region Init

    public void Init() {
        // Below level 5 the button is left as it is and no events are subscribed.
        if(SingletonMonoBehaviour<User>.Instance.GetInt("Level") < 5) {
            return;
        }

        m_StoreText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Store);
        m_SaleText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Sale2);
        gameObject.SetActive(true);

        // Start little sheen
        StartCoroutine(TrySheen());

        // Subscribes on every Init and is never unsubscribed here.
        SalesController.OnSalesUpdated += SetupSaleIcon;
        SetupSaleIcon();
    }

    public void FadeIn() {
        m_Fader.from = 0f;
        m_Fader.to = 1f;
        m_Fader.ResetToBeginning();
        m_Fader.PlayForward();
    }

    public void FadeOut() {
        m_Fader.from = 1f;
        m_Fader.to = 0f;
        m_Fader.ResetToBeginning();
        m_Fader.PlayForward();
    }

    /// <summary>
    /// Sheen attempt every second.
    /// </summary>
    private IEnumerator TrySheen() {
        while(true) {
            // Roughly a 10% chance each second of playing the sheen.
            if(Random.Range(0f, 1f) > 0.9f) {
                m_Sheen.gameObject.SetActive(true);
                m_Sheen.Play();
            }

            yield return new WaitForSeconds(1f);
        }
    }
    
    #endregion

// Custom Methods ==============================================================================
    #region Custom Methods

    /// <summary>
    /// Sets the sale icon of this item.
    /// </summary>
    public void SetupSaleIcon() {
        // Don't modify status of store button, if it's disabled, or the player hasn't been to the store yet.
        if(!gameObject.activeInHierarchy || !SingletonMonoBehaviour<User>.Instance.GetBool("BeenToStore")) {
            // The sale badge is not shown until the player has visited the store once.
            return;
        }

        if(m_SaleTimerRoutine != null) {
            StopCoroutine(m_SaleTimerRoutine);
        }

        // Shows only the single sale with the longest time remaining.
        m_ActiveSale = SingletonMonoBehaviour<SalesController>.Instance.LongestStoreSale();

        // Find the non-sale item and check if the player doesn't own it.
        if(m_ActiveSale != null) {
            StoreItem lItem = SpidersStoreManager.Instance.StoreFrontCollection.GetStoreItem("MainStore", m_ActiveSale.nonSaleItemID);
            // Hides the badge if the player already owns the item that is on sale.
            if(!SingletonMonoBehaviour<PlayerDataController>.Instance.CheckPurchase(((ClientStoreItem)lItem).ItemId)) {
                m_SaleObject.SetActive(true);
                m_SaleTimerText.text = string.Empty;

                m_SaleTimerRoutine = StartCoroutine(SaleTimerUpdate());
            }
            else {
                m_ActiveSale = null;
            }
        }

        // If sale is nonexistent by this stage, setup button as normal.
        if(m_ActiveSale == null) {
            m_SaleObject.SetActive(false);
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
            m_SaleTimerText.text = m_ActiveSale.GetPrettyRemainingString();

            // Short delay.
            yield return new WaitForSeconds(0.2f);
        }
    }
    #endregion

// UI Methods ==================================================================================
    #region UI Methods

    public void OnPress() {
        // If in Menus with menu visible, let's slide to the correct item.
        if(SingletonMonoBehaviour<MenuUI>.Instance != null && SingletonMonoBehaviour<MenuUI>.Instance.gameObject.activeSelf && SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.gameObject.activeSelf) {
            // When the store menu is already open, pressing the button scrolls to the sale item
            // instead of changing scene.
            SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.GoToSaleItem();
        }
        else {
            // User isn't high enough level to access store, so stop.
            if(SingletonMonoBehaviour<User>.Instance.GetInt("Level") < 5) {
                SingletonMonoBehaviour<UI>.Instance.TextAlertPopup.StartPopup(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.StoreEntry));
                return;
            }

            // Turn 'Been To Store' on.
            if(!SingletonMonoBehaviour<User>.Instance.GetBool("BeenToStore")) {
                // Setting this flag lets later SetupSaleIcon calls show the sale badge.
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("BeenToStore", true);
            }

            // Set up for transition so we all transition the same way.
            SingletonMonoBehaviour<UI>.Instance.HideMenus();

            // If in Game, trigger Game to Menus transition.
            if(SingletonMonoBehaviour<GameUI>.Instance != null && SingletonMonoBehaviour<GameUI>.Instance.gameObject.activeSelf) {
                SingletonMonoBehaviour<ChangeScene>.Instance.GameToMenus(false);
            }
                // If in AR, trigger AR to store.
            else if(SingletonMonoBehaviour<ARUI>.Instance != null && SingletonMonoBehaviour<ARUI>.Instance.gameObject.activeSelf) {
                SingletonMonoBehaviour<ChangeScene>.Instance.ARToStore();
            }
            else {
                SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.HideMenu();
            }
        }
    }
    
    #endregion
}
