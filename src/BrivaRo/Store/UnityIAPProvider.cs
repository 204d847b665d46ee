using System;
using System.Collections.Generic;
using EvneDor.Store.Core;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BrivaRo.Store
{
    /// <summary>
    /// IAP provider on Unity IAP (Google Play billing). A purchase succeeds only when the store processes it as paid.
    /// </summary>
    public class UnityIAPProvider : IAPProvider, IStoreListener
    {
        #region Attributes

        private IStoreController m_Controller;
        private IExtensionProvider m_Extensions;

        private bool m_Initialising;
        private HashSet<string> m_RegisteredProductIds = new HashSet<string>();

        // The one purchase waiting for the store's answer.
        private string m_PendingProductId;
        private Action m_PendingSuccess;
        private Action m_PendingFailure;

        #endregion

        #region IAPProvider

        /// <summary>
        /// Connects again only when the product list differs from the one last registered.
        /// </summary>
        public override void Initialise(Dictionary<string, bool> lProducts)
        {
            HashSet<string> lProductIds = new HashSet<string>(lProducts.Keys);

            // Only the product ids are compared, so changing just a product's consumable flag does
            // not reconnect. While a connection is still pending, a different list starts another
            // one.
            if ((m_Controller != null || m_Initialising) && lProductIds.SetEquals(m_RegisteredProductIds))
                return;

            // This is recorded before the asynchronous initialisation finishes, so a repeat call
            // with the same list during that time returns early.
            m_RegisteredProductIds = lProductIds;

            ConfigurationBuilder lBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (KeyValuePair<string, bool> lProduct in lProducts)
                lBuilder.AddProduct(lProduct.Key, lProduct.Value ? ProductType.Consumable : ProductType.NonConsumable);

            m_Initialising = true;
            UnityPurchasing.Initialize(this, lBuilder);
        } // Initialise

        public override bool IsInitialized()
        {
            // Both are set together in OnInitialized and cleared together in OnInitializeFailed,
            // so a failed connection reads as not initialised and the next Initialise call
            // retries.
            return m_Controller != null && m_Extensions != null;
        } // IsInitialized

        public override string GetCostOfItem(InAppPurchaseCost lCost)
        {
            Product lProduct = GetProduct(lCost);

            if (lProduct == null)
                return "ERROR";

            return lProduct.metadata.localizedPriceString;
        } // GetCostOfItem

        public override void Purchase(InAppPurchaseCost lCost, Action lOnSuccess, Action lOnFailure)
        {
            Product lProduct = GetProduct(lCost);

            // Only one purchase can wait at a time. A second call fails at once and leaves the
            // first one's callbacks in place.
            if (lProduct == null || m_PendingProductId != null)
            {
                Debug.LogError(string.Format("[UnityIAPProvider] Can't purchase '{0}': {1}.", lCost != null ? lCost.decryptedProductId : null,
                    lProduct == null ? "unknown product or store not initialised" : "another purchase is in progress"));

                if (lOnFailure != null)
                    lOnFailure();
                return;
            }

            // The store's definition id is kept, not the cost's id, because ProcessPurchase and
            // OnPurchaseFailed compare against the definition id.
            m_PendingProductId = lProduct.definition.id;
            m_PendingSuccess = lOnSuccess;
            m_PendingFailure = lOnFailure;

            m_Controller.InitiatePurchase(lProduct);
        } // Purchase

        public override void RestorePurchases(Action<bool> lOnComplete)
        {
            if (!IsInitialized())
            {
                Debug.LogError("[UnityIAPProvider] Can't restore purchases, store not initialised.");

                if (lOnComplete != null)
                    lOnComplete(false);
                return;
            }

            // Restored transactions come back through ProcessPurchase. With no purchase pending,
            // they go to PurchaseDelivered.
            m_Extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(lOnComplete);
        } // RestorePurchases

        #endregion

        #region IStoreListener

        public void OnInitialized(IStoreController lController, IExtensionProvider lExtensions)
        {
            m_Initialising = false;
            m_Controller = lController;
            m_Extensions = lExtensions;
        } // OnInitialized

        public void OnInitializeFailed(InitializationFailureReason lError)
        {
            m_Initialising = false;
            m_Controller = null;
            m_Extensions = null;

            Debug.LogError("[UnityIAPProvider] Store initialisation failed: " + lError);
        } // OnInitializeFailed

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs lArgs)
        {
            string lProductId = lArgs.purchasedProduct.definition.id;

            if (lProductId == m_PendingProductId)
            {
                // The callback is copied and the pending state cleared before invoking it, so the
                // callback can start a new purchase.
                Action lSuccess = m_PendingSuccess;
                ClearPending();

                if (lSuccess != null)
                    lSuccess();
            }
            else
            {
                // Purchases that were not started here, such as restores or ones from an earlier
                // session, are still handed on.
                PurchaseDelivered(lProductId);
            }

            // Complete tells the store the transaction is finished, so it is not delivered again.
            return PurchaseProcessingResult.Complete;
        } // ProcessPurchase

        public void OnPurchaseFailed(Product lProduct, PurchaseFailureReason lReason)
        {
            Debug.LogWarning(string.Format("[UnityIAPProvider] Purchase of '{0}' failed: {1}", lProduct != null ? lProduct.definition.id : null, lReason));

            // A failure with no product fails the pending purchase. A failure for another product
            // is only logged.
            if (m_PendingProductId == null || (lProduct != null && lProduct.definition.id != m_PendingProductId))
                return;

            Action lFailure = m_PendingFailure;
            ClearPending();

            if (lFailure != null)
                lFailure();
        } // OnPurchaseFailed

        #endregion

        #region Internal

        /// <summary>
        /// The store's product for the cost, or null when the store is not initialised or doesn't sell it.
        /// </summary>
        private Product GetProduct(InAppPurchaseCost lCost)
        {
            if (!IsInitialized() || lCost == null || string.IsNullOrEmpty(lCost.decryptedProductId))
                return null;

            return m_Controller.products.WithID(lCost.decryptedProductId);
        } // GetProduct

        private void ClearPending()
        {
            m_PendingProductId = null;
            m_PendingSuccess = null;
            m_PendingFailure = null;
        } // ClearPending

        #endregion
    } // UnityIAPProvider
}
