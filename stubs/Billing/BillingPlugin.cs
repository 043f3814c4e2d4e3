// Stand-in for the store billing plugin (a purchase answers "unpaid" unless a test approves it; bought ids kept in PlayerPrefs)
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingPlugin
{
    const string Key = "BillingPlugin.Purchases";
    static bool approveNext;

    /// <summary>
    /// Tests only: the next purchase is paid.
    /// </summary>
    public static void ApproveNextPurchaseForTest()
    {
        approveNext = true;
    }

    public static void Purchase(string productId, Action<bool> callback)
    {
        bool paid = approveNext;
        approveNext = false;
        if (paid)
        {
            var bought = new List<string>(Owned());
            if (!bought.Contains(productId))
                bought.Add(productId);
            PlayerPrefs.SetString(Key, string.Join(",", bought));
            PlayerPrefs.Save();
        }
        Debug.Log("BillingPlugin.Purchase " + productId + (paid ? " paid" : " unpaid"));
        Engine.Later(1, () => callback(paid));
    }

    public static void QueryPurchases(Action<string[]> callback)
    {
        string[] bought = Owned();
        Engine.Later(1, () => callback(bought));
    }

    static string[] Owned()
    {
        return PlayerPrefs.GetString(Key, "").Split(',', StringSplitOptions.RemoveEmptyEntries);
    }
}
