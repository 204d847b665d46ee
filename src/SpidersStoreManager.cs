/*
 * Game-side store manager. It keeps a single instance, formats IAP prices, records purchases with
 * PlayerDataController, checks gem costs and grants rewards. For an IAP item it first looks up the
 * item's counterpart in the other store front and keeps it in m_Item. When the purchase is
 * recorded, the counterpart is recorded too and m_Item is cleared.
 */
using EvneDor.Mineria.StoreItems;
using EvneDor.Store.Core;
using BrivaRo.Store;
using System;
using UnityEngine;


class SpidersStoreManager : StoreManagerBase
{
    #region Static Accessors
    public static SpidersStoreManager Instance
    {
        get;
        private set;
    }
    #endregion
    private StoreItem m_Item;

    #region Unity Methods
    protected void Awake()
    {
        // A second manager logs an error and leaves Instance pointing at the first.
        if(Instance != null)
        {
            Debug.LogError("Did not expect two StoreManagers in the scene!", gameObject);
            return;
        }

        Instance = this;
    } // Awake
    #endregion

    public bool GetLabelCostOfItem(InAppPurchaseCost lCost, out string lLabelText)
    {
        lLabelText = IAPManager.Instance.Provider.GetCostOfItem(lCost);

        // An empty or ERROR price falls back to the localised Buy label and returns false, so
        // callers know no real price is shown.
        if(string.IsNullOrEmpty(lLabelText) || lLabelText.Equals("ERROR"))
        {
            lLabelText = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy);
            return false;
        }

        return true;
    } // GetLabelCostOfItem

    public override bool IsItemPurchased(int lStoreItemId)
    {
        return PlayerDataController.Instance.CheckPurchase(lStoreItemId);
    } // IsItemPurchased

    protected override void SetItemPurchased(int lStoreItemId, bool lWasRestoredPurchase)
    {

        PlayerDataController.Instance.Purchase(lStoreItemId);

        // Example: buying Gems also records the owned state of DiscountGems, so both versions show
        // as bought.
        if(m_Item != null)
        {
            PlayerDataController.Instance.Purchase(m_Item.ItemId);
            m_Item = null;
        }
    } // SetItemPurchased

    protected override void ProcessCosts(StoreItem lItem, SuccessHandler lPurchaseSuccess, FailureHandler lOnPurchaseFailure)
    {
        // Only the first cost is examined and only gem costs are handled; any other cost type logs
        // an error and fails.
        GemPackage lGem = lItem.Costs[0] as GemPackage;

        if (lGem != null)
        {
            if(PlayerDataController.Instance.GemCheck(lGem.decryptedGems))
            {
                lPurchaseSuccess(lItem);
            }
            else
            {
                if(lOnPurchaseFailure != null)
                    lOnPurchaseFailure(lItem);
            }
        }
        else
        {
            Debug.LogError(string.Format("Can't process unimplemented cost package: {0} in item:{1}", lItem.Costs[0].GetType(), lItem.Name));

            if (lOnPurchaseFailure != null)
                lOnPurchaseFailure(lItem);
        }
    } // ProcessCosts

    protected override void ProcessCostsIAP(StoreItem lItem, InAppPurchaseCost lCost, SuccessHandler lOnPurchaseSuccess, FailureHandler lOnPurchaseFailure)
    {
        // Name pairing: DiscountGems maps to Gems in MainStore, and Gems maps to DiscountGems in
        // DiscountStore.
        if(lItem.Name.Contains("Discount"))
            m_Item = StoreFrontCollection.GetStoreItem("MainStore", lItem.Name.Replace("Discount",string.Empty));
        else
            m_Item = StoreFrontCollection.GetStoreItem("DiscountStore", "Discount" + lItem.Name);

        // Without an initialised provider the purchase fails at once and the base purchase flow is
        // not entered.
        if(!IAPManager.Instance.Provider.IsInitialized())
        {
            Debug.LogError(string.Format("Unable to purchase item '{0}', IAPManager not initialized.", lItem.Name));
            if (lOnPurchaseFailure != null)
                lOnPurchaseFailure(lItem);
            return;
        }

        base.ProcessCostsIAP(lItem, lCost, lOnPurchaseSuccess, lOnPurchaseFailure);
    } // ProcessCostsIAP

    public override void ProcessReward(StoreItem lParentStoreItem, StoreRewardPackage lReward, bool lWasRestoredPurchase)
    {
        CoinRewardPackage lCoin = lReward as CoinRewardPackage;

        if (lCoin != null)
        {
            PlayerDataController.Instance.AddCoins(lCoin.decryptedCoins);
        } // if

        GemRewardPackage lGem = lReward as GemRewardPackage;

        if (lGem != null)
        {
            // Gems are doubled while the named first-purchase goal is incomplete and the purchase
            // is not a restore. Example: a 100-gem pack then gives 200 and advances
            // FIRST_GEM_PURCHASE.
            if(!GoalSystem.instance.GoalIsComplete("Buy one get one free! Buy your first gems from the store and get twice the gems for free!") && !lWasRestoredPurchase)
            {
                PlayerDataController.Instance.AddGems(lGem.decryptedGems * 2);
                GoalSystem.instance.ModifyObjectiveValue("FIRST_GEM_PURCHASE", 1, false, true);
            }
            else
            {
                PlayerDataController.Instance.AddGems(lGem.decryptedGems);
            }
        } // if

        SpiderWranglerPackage lPack = lReward as SpiderWranglerPackage;

        if (lPack != null)
        {
            PlayerDataController.Instance.ActivateSpiderWrangler();

            // The roster is reopened through ChangeScene only when the roster menu is showing and
            // the scene is past its initial load.
            if(MenuUI.Instance != null && MenuUI.Instance.RosterMenu.gameObject.activeSelf && ChangeScene.Instance != null && !ChangeScene.Instance.m_InitialLoad)
            {
                ChangeScene.Instance.SetupMenuForRosterOpening();
                MenuUI.Instance.RosterMenu.ReturnToMenuActive(() =>
                {
                    ChangeScene.Instance.StartScrolls();
                });
            }
        }

        GoldDoublerPackage lPackage = lReward as GoldDoublerPackage;

        if(lPackage != null)
        {
            User.Instance.SetSettingCloud("CoinDoubler", true);
        }
    } // ProcessReward


} // SpidersStoreManager
