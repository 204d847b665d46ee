using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// Google Play billing for FFAndroidIAP (the Google Android target), on Unity IAP. The store is
/// connected with the SKUs asked about so far; a purchase of a SKU it has not registered connects
/// again first. Every product is bought as a consumable: the Scaleform store keeps its own record
/// of one-off items (gold doubler, pro pack). Answers go to FFAndroidIAP like the Amazon store's.
/// </summary>
public class FFGooglePlayPurchase : IAndroidStore, IStoreListener
{
    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private readonly List<string> _skus = new List<string>();
    private string _purchaseAfterInit;

    public void Init(string[] skus)
    {
        foreach (string sku in skus)
        {
            if (!_skus.Contains(sku))
            {
                _skus.Add(sku);
            }
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string sku in _skus)
        {
            builder.AddProduct(sku, ProductType.Consumable);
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
            Debug.Log("FFGooglePlayPurchase: store not connected, nothing to restore.");
            return;
        }
        _extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result => Debug.Log("FFGooglePlayPurchase: restore finished: " + result));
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
        FFAndroidIAP.instance.OnAndroidItemPurhcase(args.purchasedProduct.definition.id, false);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        FFAndroidIAP.instance.OnAndroidItemPurchaseFailed(reason.ToString());
    }
}
