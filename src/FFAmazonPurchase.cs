/*
 * Connects the Amazon in-app purchase plugin to the IAndroidStore interface that FFAndroidIAP
 * drives. Init requests item data for a set of SKUs, and AddListeners subscribes the private
 * handlers to AmazonIAPManager events so that the answers are received. When item data arrives it
 * is cached in static lists and FFAndroidIAP is notified. Purchase successes, failures and
 * receipts from purchase updates are passed on to FFAndroidIAP.instance in the same way. The
 * caches and the user id are static, so every instance shares them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FFAmazonPurchase : IAndroidStore 
{
    /// <summary>
    /// Stays null until the first item data response arrives; both lookup methods treat null as no
    /// data yet and return null.
    /// </summary>
    private static List<FFAndroidIAP.AndroidStoreItem> _availableItems = null;
    private static List<string> _unavailableSkus;
    private static string _userId;
    public static FFAmazonPurchase instance { get; private set; }
    
    /// <summary>
    /// Returns the cached list itself, not a copy, so every caller sees the same list.
    /// </summary>
    public static List<FFAndroidIAP.AndroidStoreItem> availableItems {
        get { return _availableItems; }
    }
    
    public static List<string> unavailableSkus
    {
        get { return _unavailableSkus; }
    }
    
    /// <summary>
    /// Set only by the user id response handler and stays null until that event fires.
    /// </summary>
    public static String UserId
    {
        get {return _userId;}
    }
    
    public FFAmazonPurchase() {
        Debug.Log("FFAmazonPurchase instance created.");
    }
    
    /// <summary>
    /// The answer arrives asynchronously through _ItemDataRequestFinishedEvent, which runs only if
    /// AddListeners was called before the response comes back.
    /// </summary>
    public void Init(string[] skus) {
        Debug.Log("FFAmazonPurchase.Init() called, initiating item data request.");
        AmazonIAP.initiateItemDataRequest(skus);
    }

    /// <summary>
    /// Guards both listener methods so repeated calls have no effect; without it a second
    /// AddListeners call would subscribe each handler twice, and every event would be handled
    /// twice.
    /// </summary>
    private bool _listenersActive;
    public void AddListeners() {
        if (!_listenersActive) {
            AmazonIAPManager.itemDataRequestFailedEvent += _ItemDataRequestFailedEvent;
            AmazonIAPManager.itemDataRequestFinishedEvent += _ItemDataRequestFinishedEvent;
            AmazonIAPManager.purchaseFailedEvent += _PurchaseFailedEvent;
            AmazonIAPManager.purchaseSuccessfulEvent += _PurchaseSuccessfulEvent;
            AmazonIAPManager.purchaseUpdatesRequestFailedEvent += _PurchaseUpdatesRequestFailedEvent;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += _PurchaseUpdatesRequestSuccessfulEvent;
            AmazonIAPManager.onSdkAvailableEvent += _OnSdkAvailableEvent;
            AmazonIAPManager.onGetUserIdResponseEvent += _OnGetUserIdResponseEvent;
            _listenersActive = true;
        }
    }
    
    public void RemoveListeners() {
        if (_listenersActive) {
            AmazonIAPManager.itemDataRequestFailedEvent -= _ItemDataRequestFailedEvent;
            AmazonIAPManager.itemDataRequestFinishedEvent -= _ItemDataRequestFinishedEvent;
            AmazonIAPManager.purchaseFailedEvent -= _PurchaseFailedEvent;
            AmazonIAPManager.purchaseSuccessfulEvent -= _PurchaseSuccessfulEvent;
            AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= _PurchaseUpdatesRequestFailedEvent;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= _PurchaseUpdatesRequestSuccessfulEvent;
            AmazonIAPManager.onSdkAvailableEvent -= _OnSdkAvailableEvent;
            AmazonIAPManager.onGetUserIdResponseEvent -= _OnGetUserIdResponseEvent;
            _listenersActive = false;
        }
    }

    /// <summary>
    /// The result arrives later through _PurchaseSuccessfulEvent or _PurchaseFailedEvent, not as a
    /// return value.
    /// </summary>
    public void Purchase(string sku) {
        AmazonIAP.initiatePurchaseRequest(sku);
    }

    public void RestorePurchases(string[] possibleSKUs) {
    }
    
    private static Action<string> _messageCallback;

    #region AvailableItemHelperMethods
    
    public FFAndroidIAP.AndroidStoreItem GetAvailableSkuItem(string sku)
    {
        if (_availableItems != null)
        {
            foreach (var item in _availableItems)
            {
                // The match is ordinal and ignores case, so "Gems_100" finds an item stored as
                // "gems_100"; the first match in list order wins.
                if (item.SKU.Equals(sku, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
        }
        else
        {
            Debug.Log("FFAmazonPurchase: Unable to retrieve SKU, no available SKUs exist");
        }
        return null;
    }
    #endregion

    // fires when the item data could not be fetched
    private void _ItemDataRequestFailedEvent()
    {
        AmazonIAP.Log("itemDataRequestFailedEvent");
    }

    // fires when the item data has been fetched from Amazon
    private void _ItemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
      // Each response replaces the cache with a new list, so items from an earlier request are
      // dropped rather than merged.
      _availableItems = new List<FFAndroidIAP.AndroidStoreItem>();
      
      foreach (var item in availableItems) {
          _availableItems.Add(new FFAndroidIAP.AndroidStoreItem(item));
      }
	  _unavailableSkus = unavailableSkus;
	  
	  AmazonIAP.Log("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count);
	  // Runs after both caches are filled, so FFAndroidIAP can read availableItems and
	  // unavailableSkus from inside this notification.
	  FFAndroidIAP.instance.OnAndroidItemDataReceived();
	}

	// fires when a purchase fails
	private void _PurchaseFailedEvent( string reason )
	{
	    AmazonIAP.Log("purchaseFailedEvent: " + reason);
	    // The user sees a dialog with the reason, and FFAndroidIAP is also notified on the next
	    // line.
	    NativeDialogs.Instance.ShowMessageBox("Failed", "Purchase failed: " + reason, new string[] {"Continue"}, false,
	        delegate(string btn) {

	        });
	    FFAndroidIAP.instance.OnAndroidItemPurchaseFailed(reason);
	}
	
	// fires when a purchase is completed
	private void _PurchaseSuccessfulEvent( AmazonReceipt receipt )
	{
		AmazonIAP.Log( "purchaseSuccessfulEvent: " + receipt );
        // Passes false here, while the purchase updates handler passes true for each receipt it
        // returns, so FFAndroidIAP can tell the two sources apart.
        FFAndroidIAP.instance.OnAndroidItemPurhcase(receipt.sku, false);
	}

	
	// fires when the purchase updates request fails
	private void _PurchaseUpdatesRequestFailedEvent()
	{
	    AmazonIAP.Log("purchaseUpdatesRequestFailedEvent");
	}

	
	// fires when the purchase updates request succeeds
	private void _PurchaseUpdatesRequestSuccessfulEvent( List<string> revokedSkus, List<AmazonReceipt> receipts )
	{
		// Revoked SKUs are only counted in this log and are not forwarded anywhere.
		AmazonIAP.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);

		foreach (var receipt in receipts)
	    {
	        AmazonIAP.Log(receipt.ToString());
	        // Called once per receipt, so a response with three receipts produces three
	        // notifications.
	        FFAndroidIAP.instance.OnAndroidItemPurhcase(receipt.sku, true);
	    }
	    
	}

	private void _OnSdkAvailableEvent( bool isTestMode )
	{
	    AmazonIAP.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
	}

	private void _OnGetUserIdResponseEvent(string userId)
	{
		_userId = userId;
	    AmazonIAP.Log("onGetUserIdResponseEvent: " + userId);
	}

    /// <summary>
    /// A static form of GetAvailableSkuItem that needs no instance; it uses the same
    /// case-insensitive match but logs nothing when no items are cached.
    /// </summary>
    public static FFAndroidIAP.AndroidStoreItem GetItemFromAvailableItems(string itemSKU)
    {
      if(availableItems != null)
      {
        foreach (var item in availableItems)
        {
            if (item.SKU.Equals(itemSKU, StringComparison.OrdinalIgnoreCase))
            {
                return item;
            }
        }
      }

        return null;
    }
}
