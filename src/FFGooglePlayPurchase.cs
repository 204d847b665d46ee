using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// Google Play billing for FFAndroidIAP (the Google Android target), on Unity IAP. The store is
/// connected with the SKUs asked about so far and the one-off items; a purchase of a SKU it has not
/// registered, or a restore before the store is connected, connects again first. The one-off items
/// (gold doubler, pro pack) are non-consumables, which a restore delivers again; the rest are
/// consumables. Answers go to FFAndroidIAP like the Amazon store's, a delivery during a restore as
/// restored.
/// </summary>
public class FFGooglePlayPurchase : IAndroidStore, IStoreListener
{
    private static readonly string[] NonConsumableSkus = { "rss_gold_double", "rss_pro_pack", "rss_discount_pro_pack" };
    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private readonly List<string> _skus = new List<string>();
    private string _purchaseAfterInit;
    private bool _restoreAfterInit;
    private bool _restoring;

    public void Init(string[] skus)
    {
        foreach (string sku in System.Linq.Enumerable.Concat(skus, NonConsumableSkus))
        {
            if (!_skus.Contains(sku))
            {
                _skus.Add(sku);
            }
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string sku in _skus)
        {
            builder.AddProduct(sku, System.Array.IndexOf(NonConsumableSkus, sku) >= 0
                ? ProductType.NonConsumable : ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Unity IAP answers through this store itself (its IStoreListener), so there are no events to
    /// subscribe to or leave.
    /// </summary>
    public void AddListeners()
    {
    }

    public void RemoveListeners()
    {
    }

    public void Purchase(string sku)
    {
        Product product = _controller != null ? _controller.products.WithID(sku) : null;
        if (product == null)
        {
            _purchaseAfterInit = sku;
            Init(new string[] { sku });
            return;
        }
        _controller.InitiatePurchase(product);
    }

    public void RestorePurchases(string[] possibleSKUs)
    {
        if (_extensions == null)
        {
            _restoreAfterInit = true;
            Init(possibleSKUs);
            return;
        }
        _restoring = true;
        _extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result =>
        {
            _restoring = false;
            Debug.Log("FFGooglePlayPurchase: restore finished: " + result);
        });
    }

    /// <summary>
    /// Google Play reports no prices here, so the Scaleform store keeps its own price list.
    /// </summary>
    public FFAndroidIAP.AndroidStoreItem GetAvailableSkuItem(string sku)
    {
        Product product = _controller != null ? _controller.products.WithID(sku) : null;
        if (product == null || string.IsNullOrEmpty(product.metadata.localizedPriceString))
        {
            return null;
        }
        return new FFAndroidIAP.AndroidStoreItem(sku, product.metadata.localizedPriceString);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;
        FFAndroidIAP.instance.OnAndroidItemDataReceived();

        if (_purchaseAfterInit != null)
        {
            string sku = _purchaseAfterInit;
            _purchaseAfterInit = null;
            Purchase(sku);
        }
        if (_restoreAfterInit)
        {
            _restoreAfterInit = false;
            RestorePurchases(new string[0]);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("FFGooglePlayPurchase: store connection failed: " + error);
        if (_purchaseAfterInit != null)
        {
            _purchaseAfterInit = null;
            FFAndroidIAP.instance.OnAndroidItemPurchaseFailed(error.ToString());
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        FFAndroidIAP.instance.OnAndroidItemPurhcase(args.purchasedProduct.definition.id, _restoring);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        FFAndroidIAP.instance.OnAndroidItemPurchaseFailed(reason.ToString());
    }
}
