// Stand-in for Prime31's Amazon In-App Purchasing AmazonIAPManager: the events the store's answers arrive through.
using System;
using System.Collections.Generic;

/// <summary>
/// Only the three events raised below can fire in this stub; the other five never do.
/// </summary>
public static class AmazonIAPManager
{
    public static event Action itemDataRequestFailedEvent;
    public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static event Action purchaseUpdatesRequestFailedEvent;
    public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
    public static event Action<bool> onSdkAvailableEvent;
    public static event Action<string> onGetUserIdResponseEvent;

    internal static void OnItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
        if (itemDataRequestFinishedEvent != null)
        {
            itemDataRequestFinishedEvent(unavailableSkus, availableItems);
        }
    }

    internal static void OnPurchaseFailed(string reason)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(reason);
        }
    }

    internal static void OnPurchaseSuccessful(AmazonReceipt receipt)
    {
        if (purchaseSuccessfulEvent != null)
        {
            purchaseSuccessfulEvent(receipt);
        }
    }
}
