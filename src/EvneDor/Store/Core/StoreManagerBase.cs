using System.Collections.Generic;
using BrivaRo.Store;
using UnityEngine;

namespace EvneDor.Store.Core
{
    /// <summary>
    /// Sells the items of a StoreFrontCollection: charges the item's first cost (in-app purchases through the
    /// IAPManager's provider, anything else through ProcessCosts), then records non-consumables as purchased and
    /// grants every reward. Purchases the platform store delivers on its own (restored or unfinished ones) are granted
    /// as restored.
    /// </summary>
    public abstract class StoreManagerBase : MonoBehaviour
    {
        #region Delegates

        public delegate void SuccessHandler(StoreItem lItem);
        public delegate void FailureHandler(StoreItem lItem);

        #endregion

        #region Attributes

        private IAPProvider m_RegisteredProvider;

        public StoreFrontCollection StoreFrontCollection
        {
            get;
            private set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the items on sale. With lRegisterInAppProducts, the IAP provider is (re)initialised with the
        /// product of every in-app purchase item, so that they can be bought.
        /// </summary>
        public void SetStoreFrontCollection(StoreFrontCollection lCollection, bool lRegisterInAppProducts)
        {
            StoreFrontCollection = lCollection;

            if (!lRegisterInAppProducts || lCollection == null)
                return;

            if (IAPManager.Instance == null || IAPManager.Instance.Provider == null)
            {
                Debug.LogError("[StoreManagerBase] No IAPManager with a provider; in-app purchase items can't be registered.");
                return;
            }

            IAPProvider lProvider = IAPManager.Instance.Provider;

            if (m_RegisteredProvider != lProvider)
            {
                if (m_RegisteredProvider != null)
                    m_RegisteredProvider.OnPurchaseDelivered -= OnUnrequestedPurchase;

                lProvider.OnPurchaseDelivered += OnUnrequestedPurchase;
                m_RegisteredProvider = lProvider;
            }

            // Product id -> consumable. An item and its twin may share a product; it is registered once.
            Dictionary<string, bool> lProducts = new Dictionary<string, bool>();

            foreach (StoreItem lItem in lCollection.GetAllStoreItems())
            {
                InAppPurchaseCost lCost = GetInAppPurchaseCost(lItem);

                if (lCost != null && !string.IsNullOrEmpty(lCost.decryptedProductId) && !lProducts.ContainsKey(lCost.decryptedProductId))
                    lProducts.Add(lCost.decryptedProductId, lItem.Consumable);
            }

            lProvider.Initialise(lProducts);
        }

        /// <summary>
        /// Buys an item. An item without costs is free. lOnPurchaseSuccess runs after the rewards are granted;
        /// lOnPurchaseFailure runs when the costs can't be paid or a non-consumable is already owned.
        /// </summary>
        public void Purchase(StoreItem lItem, SuccessHandler lOnPurchaseSuccess, FailureHandler lOnPurchaseFailure)
        {
            if (lItem == null)
            {
                Debug.LogError("[StoreManagerBase] Can't purchase a null item.");

                if (lOnPurchaseFailure != null)
                    lOnPurchaseFailure(lItem);
                return;
            }

            if (!lItem.Consumable && IsItemPurchased(lItem.ItemId))
            {
                Debug.LogWarning(string.Format("[StoreManagerBase] Item '{0}' is already owned.", lItem.Name));

                if (lOnPurchaseFailure != null)
                    lOnPurchaseFailure(lItem);
                return;
            }

            SuccessHandler lOnCostsPaid = (lPaidItem) =>
            {
                CompletePurchase(lPaidItem, false);

                if (lOnPurchaseSuccess != null)
                    lOnPurchaseSuccess(lPaidItem);
            };

            if (lItem.Costs == null || lItem.Costs.Length == 0)
            {
                lOnCostsPaid(lItem);
                return;
            }

            InAppPurchaseCost lCost = GetInAppPurchaseCost(lItem);

            if (lCost != null)
                ProcessCostsIAP(lItem, lCost, lOnCostsPaid, lOnPurchaseFailure);
            else
                ProcessCosts(lItem, lOnCostsPaid, lOnPurchaseFailure);
        }

        #endregion

        #region Store Specific

        public abstract bool IsItemPurchased(int lStoreItemId);

        protected abstract void SetItemPurchased(int lStoreItemId, bool lWasRestoredPurchase);

        /// <summary>
        /// Charges an item's costs that are not an in-app purchase; calls lPurchaseSuccess only when paid.
        /// </summary>
        protected abstract void ProcessCosts(StoreItem lItem, SuccessHandler lPurchaseSuccess, FailureHandler lOnPurchaseFailure);

        public abstract void ProcessReward(StoreItem lParentStoreItem, StoreRewardPackage lReward, bool lWasRestoredPurchase);

        /// <summary>
        /// Buys the cost's product from the platform store; succeeds only when the store reports it paid.
        /// </summary>
        protected virtual void ProcessCostsIAP(StoreItem lItem, InAppPurchaseCost lCost, SuccessHandler lOnPurchaseSuccess, FailureHandler lOnPurchaseFailure)
        {
            IAPProvider lProvider = IAPManager.Instance != null ? IAPManager.Instance.Provider : null;

            if (lProvider == null || !lProvider.IsInitialized())
            {
                Debug.LogError(string.Format("[StoreManagerBase] Unable to purchase item '{0}', no initialised IAP provider.", lItem.Name));

                if (lOnPurchaseFailure != null)
                    lOnPurchaseFailure(lItem);
                return;
            }

            lProvider.Purchase(lCost,
                () =>
                {
                    if (lOnPurchaseSuccess != null)
                        lOnPurchaseSuccess(lItem);
                },
                () =>
                {
                    if (lOnPurchaseFailure != null)
                        lOnPurchaseFailure(lItem);
                });
        }

        #endregion

        #region Internal

        private static InAppPurchaseCost GetInAppPurchaseCost(StoreItem lItem)
        {
            if (lItem == null || lItem.Costs == null || lItem.Costs.Length == 0)
                return null;

            return lItem.Costs[0] as InAppPurchaseCost;
        }

        private void CompletePurchase(StoreItem lItem, bool lWasRestoredPurchase)
        {
            if (!lItem.Consumable)
                SetItemPurchased(lItem.ItemId, lWasRestoredPurchase);

            if (lItem.Rewards == null)
                return;

            foreach (StoreRewardPackage lReward in lItem.Rewards)
            {
                if (lReward != null)
                    ProcessReward(lItem, lReward, lWasRestoredPurchase);
            }
        }

        /// <summary>
        /// A paid product the store delivered without a purchase being asked for (a restore, or a purchase left
        /// unfinished): grants the first item sold for it, unless it is a non-consumable already owned.
        /// </summary>
        private void OnUnrequestedPurchase(string lProductId)
        {
            if (StoreFrontCollection == null)
                return;

            foreach (StoreItem lItem in StoreFrontCollection.GetAllStoreItems())
            {
                InAppPurchaseCost lCost = GetInAppPurchaseCost(lItem);

                if (lCost == null || lCost.decryptedProductId != lProductId)
                    continue;

                if (!lItem.Consumable && IsItemPurchased(lItem.ItemId))
                    return;

                Debug.Log(string.Format("[StoreManagerBase] Granting restored purchase of '{0}'.", lItem.Name));
                CompletePurchase(lItem, true);
                return;
            }

            Debug.LogWarning(string.Format("[StoreManagerBase] No store item is sold for the delivered product '{0}'.", lProductId));
        }

        #endregion
    }
}
