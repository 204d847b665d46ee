using System;
using System.Collections.Generic;
using EvneDor.Store.Core;
using UnityEngine;

namespace BrivaRo.Store
{
    /// <summary>
    /// A platform store that sells the game's in-app purchase products.
    /// </summary>
    public abstract class IAPProvider : MonoBehaviour
    {
        /// <summary>
        /// A paid product the store delivered without a Purchase call asking for it (a restored purchase, or one left
        /// unfinished last time), by product id.
        /// </summary>
        public event Action<string> OnPurchaseDelivered;

        /// <summary>
        /// Registers the products for sale (product id -> consumable) and connects to the store.
        /// </summary>
        public abstract void Initialise(Dictionary<string, bool> lProducts);

        public abstract bool IsInitialized();

        /// <summary>
        /// The store's price text for the cost's product: empty when the store gives none, "ERROR" when the product
        /// is not known or the store not initialised.
        /// </summary>
        public abstract string GetCostOfItem(InAppPurchaseCost lCost);

        /// <summary>
        /// Buys the cost's product. lOnSuccess runs only when the store reports it paid, lOnFailure otherwise.
        /// </summary>
        public abstract void Purchase(InAppPurchaseCost lCost, Action lOnSuccess, Action lOnFailure);

        /// <summary>
        /// Asks the store for the purchases already made; each is delivered through OnPurchaseDelivered, then
        /// lOnComplete tells whether the store answered.
        /// </summary>
        public abstract void RestorePurchases(Action<bool> lOnComplete);

        protected void PurchaseDelivered(string lProductId)
        {
            if (OnPurchaseDelivered != null)
                OnPurchaseDelivered(lProductId);
        } // PurchaseDelivered
    } // IAPProvider
}
