// Stand-in for Prime31's Amazon In-App Purchasing plugin (AmazonIAP): the store holds no catalogue, so an item data
// request reports every SKU unavailable, and a purchase fails as unpaid. Only a test may mark a SKU paid, with
// SetPaidForTest; the next purchase of that SKU then succeeds once. Results are announced through AmazonIAPManager's
// events: item data at once, a purchase's result on the next frame (after the store's own dialog).
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
    private static readonly Dictionary<string, int> s_PaidForTest = new Dictionary<string, int>();

    public static void initiateItemDataRequest(string[] items)
    {
        List<string> unavailable = items == null ? new List<string>() : new List<string>(items);
        Debug.Log("[AmazonIAP] initiateItemDataRequest(" + string.Join(", ", unavailable) + "): no catalogue, all unavailable");
        AmazonIAPManager.OnItemDataRequestFinished(unavailable, new List<AmazonItem>());
    }

    public static void initiatePurchaseRequest(string sku)
    {
        int paid;
        if (sku != null && s_PaidForTest.TryGetValue(sku, out paid) && paid > 0)
        {
            s_PaidForTest[sku] = paid - 1;
            Debug.Log("[AmazonIAP] initiatePurchaseRequest(" + sku + "): paid by the test, purchase succeeds");
            UnityEngine.StandIn.Engine.NextUpdate(() => AmazonIAPManager.OnPurchaseSuccessful(new AmazonReceipt(sku)));
            return;
        }
        Debug.Log("[AmazonIAP] initiatePurchaseRequest(" + sku + "): not paid, purchase fails");
        UnityEngine.StandIn.Engine.NextUpdate(() => AmazonIAPManager.OnPurchaseFailed("FAILED"));
    }

    public static void Log(string message)
    {
        Debug.Log("[AmazonIAP] " + message);
    }

    /// <summary>
    /// For tests only (nothing in the game or the start calls it): marks one purchase of this SKU as paid, so that the
    /// next initiatePurchaseRequest for it succeeds.
    /// </summary>
    public static void SetPaidForTest(string sku)
    {
        int paid;
        s_PaidForTest.TryGetValue(sku, out paid);
        s_PaidForTest[sku] = paid + 1;
    }
}
