using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Android billing front: picks the store service for the build's Android target, starts
/// purchases and restores on it, and passes what the store reports on to FFInAppPurchase, which
/// validates the receipts. Item data (prices) is requested for every SKU the game has asked about.
/// </summary>
public class FFAndroidIAP
{
	/// <summary>
	/// A product as the Android store offers it.
	/// </summary>
	public class AndroidStoreItem
	{
		public string SKU;
		public string price;

		public AndroidStoreItem(string sku, string itemPrice)
		{
			SKU = sku;
			price = itemPrice;
		}

		public AndroidStoreItem(AmazonItem item) : this(item.sku, item.price)
		{
		}
	}

	private static FFAndroidIAP _instance;

	public static FFAndroidIAP instance
	{
		get
		{
			if (_instance == null)
			{
				// Set before the store starts, as a store may answer at once and reach back here.
				_instance = new FFAndroidIAP();
				_instance._StartStore();
			}
			return _instance;
		}
	}

	private IAndroidStore _store;
	private readonly List<string> _knownSkus = new List<string>();
	private string _purchasingSku;
	private bool _requestingData;

	private FFAndroidIAP()
	{
	}

	private void _StartStore()
	{
		if (BuildConfig.instance.androidTarget == BuildConfig.AndroidTarget.Amazon)
		{
			_store = new FFAmazonPurchase();
		}
		else
		{
			_store = new FFGooglePlayPurchase();
		}

		_store.AddListeners();
	}

	public void PurchaseItem(string sku)
	{
		if (_store == null || string.IsNullOrEmpty(sku))
		{
			Debug.LogError("FFAndroidIAP: unable to purchase " + sku + ", no billing service.");
			_PurchaseFailed();
			return;
		}

		_AddKnownSku(sku);
		_purchasingSku = sku;
		FFInAppPurchase.instance.PurchaseStarted(sku);
		_store.Purchase(sku);
	}

	public void RestorePurchases()
	{
		if (_store == null)
		{
			Debug.LogError("FFAndroidIAP: unable to restore purchases, no billing service.");
			return;
		}

		_store.RestorePurchases(_knownSkus.ToArray());
	}

	/// <summary>
	/// The store's data for the SKU, or null while the store has not offered it. A SKU asked about
	/// for the first time is added to the item data request.
	/// </summary>
	public AndroidStoreItem GetAvailableSkuItem(string sku)
	{
		if (_store == null || string.IsNullOrEmpty(sku))
		{
			return null;
		}

		AndroidStoreItem item = _store.GetAvailableSkuItem(sku);
		if (item == null && _AddKnownSku(sku))
		{
			_requestingData = true;
			_store.Init(_knownSkus.ToArray());
			_requestingData = false;
			item = _store.GetAvailableSkuItem(sku);
		}
		return item;
	}

	/// <summary>
	/// The store reports the SKU bought (restored false) or already owned (restored true).
	/// </summary>
	public void OnAndroidItemPurhcase(string sku, bool restored)
	{
		if (!restored && sku != null && sku.Equals(_purchasingSku, StringComparison.OrdinalIgnoreCase))
		{
			_purchasingSku = null;
		}

		AndroidStoreItem data = _store != null ? _store.GetAvailableSkuItem(sku) : null;
		FFInAppPurchase.instance.ReceiptReceived(new FFInAppPurchase.StoreItem(sku, sku, data != null ? data.price : string.Empty, restored));
	}

	/// <summary>
	/// The store reports the purchase in progress failed or was cancelled.
	/// </summary>
	public void OnAndroidItemPurchaseFailed(string reason)
	{
		Debug.Log("FFAndroidIAP: purchase of " + _purchasingSku + " failed: " + reason);
		if (_purchasingSku != null)
		{
			FFInAppPurchase.instance.PurchaseFailed(_purchasingSku);
			_purchasingSku = null;
		}
		_PurchaseFailed();
	}

	/// <summary>
	/// The store's item data has arrived. Data that answers a request at once is read by the
	/// request itself, so only data arriving later is announced.
	/// </summary>
	public void OnAndroidItemDataReceived()
	{
		if (!_requestingData)
		{
			FFInAppPurchase.instance.StoreDataRetrieved();
		}
	}

	private bool _AddKnownSku(string sku)
	{
		foreach (string known in _knownSkus)
		{
			if (known.Equals(sku, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
		}
		_knownSkus.Add(sku);
		return true;
	}

	/// <summary>
	/// Releases the Scaleform store's purchase lock so another purchase can start.
	/// </summary>
	private void _PurchaseFailed()
	{
		if (ScaleformMovie.instance != null)
		{
			StoreHelper.IAPFailed();
		}
	}
}
