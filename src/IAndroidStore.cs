/// <summary>
/// An Android billing service as FFAndroidIAP drives it (FFAmazonPurchase for the Amazon store). A
/// store reports purchases and restored items to FFAndroidIAP.instance.OnAndroidItemPurhcase.
/// </summary>
public interface IAndroidStore
{
	/// <summary>Requests the store's item data (title, price) for the SKUs.</summary>
	void Init(string[] skus);

	void AddListeners();
	void RemoveListeners();

	/// <summary>Starts the store's purchase flow for the SKU.</summary>
	void Purchase(string sku);

	/// <summary>Asks the store for the items already owned among the SKUs.</summary>
	void RestorePurchases(string[] possibleSKUs);

	/// <summary>The store's data for the SKU, or null when the store has not offered it.</summary>
	FFAndroidIAP.AndroidStoreItem GetAvailableSkuItem(string sku);
}
