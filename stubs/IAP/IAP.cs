// Stand-in for the billing plugin (IAP): answers unpaid. No purchase goes through, nothing is owned, and there is
// no leftover purchase; only a test's own StandIns.Billing.ApproveNextPurchase() lets one purchase succeed.
// Callbacks run at once, inside the call. Every call is written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IAP
{
    public static void init(string androidPublicKey)
    {
        Debug.Log("[Billing] init (key " + androidPublicKey + ")");
    }

    /// <summary>Calls back with one product per requested Android SKU, ids only (the stand-in has no prices).</summary>
    public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
    {
        List<IAPProduct> products = new List<IAPProduct>();
        foreach (string sku in androidSkus)
            products.Add(new IAPProduct(sku));
        Debug.Log("[Billing] requestProductData: " + products.Count + " products (ids only)");
        completionHandler(products);
    }

    /// <summary>
    /// Buys a consumable: completionHandler(false, error) unless a test approved this purchase; then (true, null),
    /// and the product stays owned (a leftover) until consumeProduct.
    /// </summary>
    public static void purchaseProduct(string productId, Action<bool, string> completionHandler)
    {
        if (StandIns.Billing.TakeApproval())
        {
            StandIns.Billing.Owned.Add(productId);
            Debug.Log("[Billing] purchaseProduct " + productId + ": bought (approved by a test)");
            completionHandler(true, null);
        }
        else
        {
            Debug.Log("[Billing] purchaseProduct " + productId + ": not bought");
            completionHandler(false, "The purchase was not made.");
        }
    }

    /// <summary>Uses up an owned product: completionHandler(true, null), or (false, error) when it is not owned.</summary>
    public static void consumeProduct(string productId, Action<bool, string> completionHandler)
    {
        bool owned = StandIns.Billing.Owned.Remove(productId);
        Debug.Log("[Billing] consumeProduct " + productId + ": " + (owned ? "consumed" : "not owned"));
        completionHandler(owned, owned ? null : "The product is not owned.");
    }

    /// <summary>Calls back with the ids of products bought and not yet consumed (leftovers); none unless a test bought one.</summary>
    public static void getPurchasedItems(Action<List<string>> completionHandler)
    {
        Debug.Log("[Billing] getPurchasedItems: " + StandIns.Billing.Owned.Count + " owned");
        completionHandler(new List<string>(StandIns.Billing.Owned));
    }
}
