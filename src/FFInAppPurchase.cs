using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// In-app purchase front: store data and receipts from the platform's billing wrapper
/// (FFAndroidIAP) are checked here and handed to the game through the On* callbacks. A receipt is
/// honoured only for a purchase this app started and has not yet been credited, or for an item
/// the store reports as already owned (restore); anything else goes to OnInvalidReciept.
/// </summary>
public class FFInAppPurchase
{
	/// <summary>
	/// A purchased (or restored) product as the store reported it.
	/// </summary>
	public class StoreItem
	{
		public string id;
		public string name;
		public string price;
		public bool restored;

		public StoreItem(string itemID, string itemName, string itemPrice, bool wasRestored)
		{
			id = itemID;
			name = itemName;
			price = itemPrice;
			restored = wasRestored;
		}
	}

	private static FFInAppPurchase _instance;

	public static FFInAppPurchase instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FFInAppPurchase();
			}
			return _instance;
		}
	}

	/// <summary>The store's item data (prices) has arrived.</summary>
	public Action OnRetrieveStoreData;
	/// <summary>A valid receipt: credit the item.</summary>
	public Action<StoreItem> OnGetReceipt;
	/// <summary>A receipt failed validation; nothing is credited.</summary>
	public Action OnInvalidReciept;

	// Products whose purchase was started and not yet answered, with how many are outstanding.
	private readonly Dictionary<string, int> _pendingPurchases = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

	private FFInAppPurchase()
	{
	}

	/// <summary>
	/// Records that the app asked the store to sell this product; its receipt is expected next.
	/// </summary>
	public void PurchaseStarted(string productID)
	{
		int count;
		_pendingPurchases.TryGetValue(productID, out count);
		_pendingPurchases[productID] = count + 1;
	}

	/// <summary>
	/// The store answered the purchase of this product with a failure or cancel.
	/// </summary>
	public void PurchaseFailed(string productID)
	{
		_ClearPending(productID);
	}

	public void StoreDataRetrieved()
	{
		if (OnRetrieveStoreData != null)
		{
			OnRetrieveStoreData();
		}
	}

	/// <summary>
	/// A receipt from the store: validated, then passed to OnGetReceipt or OnInvalidReciept.
	/// </summary>
	public void ReceiptReceived(StoreItem item)
	{
		if (!_IsValid(item))
		{
			Debug.LogWarning("FFInAppPurchase: invalid receipt for " + (item != null ? item.id : "null"));
			if (OnInvalidReciept != null)
			{
				OnInvalidReciept();
			}
			return;
		}

		if (!item.restored)
		{
			_ClearPending(item.id);
		}

		Debug.Log("FFInAppPurchase: receipt validated for " + item.id + (item.restored ? " (restored)" : string.Empty));
		if (OnGetReceipt != null)
		{
			OnGetReceipt(item);
		}
		else
		{
			Debug.LogWarning("FFInAppPurchase: no receipt handler set, " + item.id + " is not credited.");
		}
	}

	/// <summary>
	/// The two-letter country code of the device's region (the store's country), or an empty
	/// string when the region is unknown.
	/// </summary>
	public static string GetStoreCountryCode()
	{
		try
		{
			string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
			// The invariant region has no country.
			return code == "IV" ? string.Empty : code;
		}
		catch (ArgumentException)
		{
			return string.Empty;
		}
	}

	private bool _IsValid(StoreItem item)
	{
		if (item == null || string.IsNullOrEmpty(item.id))
		{
			return false;
		}

		// A new purchase must answer one this app started; restored items are the store's record
		// of what the user already owns.
		return item.restored || _pendingPurchases.ContainsKey(item.id);
	}

	private void _ClearPending(string productID)
	{
		int count;
		if (productID != null && _pendingPurchases.TryGetValue(productID, out count))
		{
			if (count > 1)
			{
				_pendingPurchases[productID] = count - 1;
			}
			else
			{
				_pendingPurchases.Remove(productID);
			}
		}
	}
}
