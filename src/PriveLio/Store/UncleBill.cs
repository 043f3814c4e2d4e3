using System;
using UnityEngine;

namespace PriveLio.Store
{
    /// <summary>
    /// The store front: purchases and restores go through the billing plugin.
    /// </summary>
    public static class UncleBill
    {
        // The plugin keeps consumables and non-consumables alike; restore skips consumables.
        public static void AskForBuy(string priceId, bool consumable, Action<bool> callback)
        {
            BillingPlugin.Purchase(priceId, callback);
        }

        public static void RestoreAllPurchases(Action<string[]> callback)
        {
            BillingPlugin.QueryPurchases(callback);
        }

        /// <summary>
        /// Opens the store page of the app id, or of this app when id is null.
        /// </summary>
        public static void OpenStore(string id, bool review)
        {
            Application.OpenURL("market://details?id=" + (id ?? NativeInterface.GetBundleIdentifier()));
        }

        // Owning a non-consumable means ad removal was bought.
        public static bool IsRich
        {
            get { return Wallet.hasNonConsumable; }
        }
    }
}
