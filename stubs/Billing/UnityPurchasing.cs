// Stand-in for Unity IAP / Google Play billing: the store answers unpaid. Initialisation succeeds with the products
// the game defines (without prices); a purchase fails as not paid (PaymentDeclined); a restore finds nothing. Only a
// test may mark a product paid, with UnityPurchasing.SetPaidForTest; the next purchase of it then succeeds once.
// Answers come at once, through the game's IStoreListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static readonly Dictionary<string, int> s_PaidForTest = new Dictionary<string, int>();

        /// <summary>
        /// Connects to the store with the builder's products; fails with NoProductsAvailable when there are none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                Debug.Log("[Billing] Initialize: no products, initialisation fails");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            List<string> ids = new List<string>();
            foreach (ProductDefinition definition in builder.Products)
            {
                ids.Add(definition.id);
            }
            Debug.Log("[Billing] Initialize(" + string.Join(", ", ids) + "): store connected, no prices known");

            StandInStore store = new StandInStore(listener, builder.Products);
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// For tests only (nothing in the game or the start calls it): marks one purchase of this product as paid, so
        /// that the next purchase of it succeeds.
        /// </summary>
        public static void SetPaidForTest(string productId)
        {
            int paid;
            s_PaidForTest.TryGetValue(productId, out paid);
            s_PaidForTest[productId] = paid + 1;
        }

        /// <summary>Takes one paid purchase of the product, if a test set one.</summary>
        internal static bool TakePaid(string productId)
        {
            int paid;
            if (productId != null && s_PaidForTest.TryGetValue(productId, out paid) && paid > 0)
            {
                s_PaidForTest[productId] = paid - 1;
                return true;
            }
            return false;
        }
    }

    /// <summary>The connected store: its products, purchases and the Google Play extension.</summary>
    internal class StandInStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;

        public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in definitions)
            {
                products.Add(new Product(definition, new ProductMetadata(string.Empty)));
            }
            m_Products = new ProductCollection(products);
        }

        public ProductCollection products
        {
            get { return m_Products; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || m_Products.WithID(product.definition.id) != product)
            {
                Debug.Log("[Billing] InitiatePurchase: unknown product, purchase fails");
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            if (UnityPurchasing.TakePaid(product.definition.id))
            {
                Debug.Log("[Billing] InitiatePurchase(" + product.definition.id + "): paid by the test, purchase succeeds");
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                return;
            }

            Debug.Log("[Billing] InitiatePurchase(" + product.definition.id + "): not paid, purchase fails");
            m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Billing] RestoreTransactions: no purchases found");
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
