// Stand-in for Unity IAP / Google Play billing: the store answers unpaid. Initialisation succeeds with the products
// the game defines (without prices); a purchase fails as not paid (PaymentDeclined); a restore finds only the
// non-consumables this account owns. Only a test may mark a product paid, with UnityPurchasing.SetPaidForTest; the
// next purchase of it then succeeds once, and a paid non-consumable is owned (a restore delivers it). Initialisation
// answers at once; purchases and restores answer on the next frame, as a store answers after its own dialog, through
// the game's IStoreListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static readonly Dictionary<string, int> s_PaidForTest = new Dictionary<string, int>();
        private static readonly HashSet<string> s_Owned = new HashSet<string>();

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

        /// <summary>A non-consumable the account owns: bought here, or paid by a test (which a restore then takes).</summary>
        internal static bool Owns(ProductDefinition definition)
        {
            if (definition.type != ProductType.NonConsumable) return false;
            if (!s_Owned.Contains(definition.id) && TakePaid(definition.id)) s_Owned.Add(definition.id);
            return s_Owned.Contains(definition.id);
        }

        internal static void Bought(ProductDefinition definition)
        {
            if (definition.type == ProductType.NonConsumable) s_Owned.Add(definition.id);
        }
    }

    /// <summary>The connected store: its products, purchases and the Google Play extension.</summary>
    internal class StandInStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;
        private readonly List<ProductDefinition> m_Definitions;

        public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            m_Definitions = definitions;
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
                StandIn.Engine.NextUpdate(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }

            if (UnityPurchasing.TakePaid(product.definition.id))
            {
                Debug.Log("[Billing] InitiatePurchase(" + product.definition.id + "): paid by the test, purchase succeeds");
                UnityPurchasing.Bought(product.definition);
                StandIn.Engine.NextUpdate(() => m_Listener.ProcessPurchase(new PurchaseEventArgs(product)));
                return;
            }

            Debug.Log("[Billing] InitiatePurchase(" + product.definition.id + "): not paid, purchase fails");
            StandIn.Engine.NextUpdate(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>Delivers each owned non-consumable through ProcessPurchase, then reports the restore done.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            List<Product> owned = new List<Product>();
            foreach (ProductDefinition definition in m_Definitions)
            {
                if (UnityPurchasing.Owns(definition)) owned.Add(m_Products.WithID(definition.id));
            }
            Debug.Log("[Billing] RestoreTransactions: " + (owned.Count == 0 ? "no purchases found" : "restoring " + string.Join(", ", owned.ConvertAll(p => p.definition.id))));
            StandIn.Engine.NextUpdate(() =>
            {
                foreach (Product product in owned) m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                if (callback != null) callback(true);
            });
        }
    }
}
