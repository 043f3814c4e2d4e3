/*
 * Runs purchases and purchase restores for shop items and reports each result to the caller
 * through a callback. Coin-priced items are paid from the wallet balance on the spot, while
 * cash-priced items and restores go through the UncleBill store. Each granted item is written to
 * the wallet and saved. ProcessRestoreAllPurchases wraps the detailed restore and reduces its list
 * of price IDs to success or failure.
 */
using System.Text;

using UnityEngine;

using PriveLio;
using PriveLio.Localization;
using PriveLio.Diagnostics;

public static class StoreService
{
	#region # ProcessBuyItem

    public static void ProcessBuyItem(ShopItem item, System.Action<bool> buyCallback)
    {
		Debugger.Assert(item != null, "item is null");
        Debugger.Assert(item.IsSellable, "item is not sellable :" + item.id);
        
		Debugger.Log("StoreService.ProcessBuyItem >>> " + item.id);

        if (item.IsCoinPrice()) {

			var price = int.Parse(item.GetPrice());
			// A balance equal to the price succeeds, so 100 coins buy a 100-coin item and leave 0;
			// either way the result reaches the callback on the next frame, not inside this call.
			if (Wallet.balance < price) {
				Platform.SystemAlert("store", "purchase_fail_nogamemoney", "ok");

				TaskManager.DoNextFrame(() => {
					Debugger.Log("StoreService.ProcessBuyItem <<< F :" + item.id);
					Platform.SafeCallback(buyCallback, false);
				});	
			} else {

				Wallet.GainGameMoney(-price);
				Wallet.Gain(item, "coinprice");
				Wallet.Save();

				TaskManager.DoNextFrame(() => {
					Debugger.Log("StoreService.ProcessBuyItem <<< : S :" + item.id);
					Platform.SafeCallback(buyCallback, true);
				});	
			}

        }
        else if (item.IsCashPrice()) {

			PriveLio.Store.UncleBill.AskForBuy(item.GetPriceID(), item.consumable, (success) => {

				if (success) {
					Wallet.Gain(item,     "iap");
					Wallet.Save();
				} 
					
				Debugger.Log("StoreService.ProcessBuyItem <<< : " + ((success) ? "S" : "F") + " :" + item.id);
				Platform.SafeCallback(buyCallback, success);
			});
        }
        else {
            Debugger.Assert(false, "Action Price item buy : " + item.id);
        }
    }

	#endregion

	#region # ProcessRestoreAllPurchasesDetail

	public static void ProcessRestoreAllPurchasesDetail(System.Action<string[]> callback)
	{
		Debugger.Assert(callback != null);
		Debugger.Log("StoreService.ProcessRestoreAllPurchasesDetail >>>");

		Platform.SystemAlert("restore", Locale.GetString("restore_message"), "ok", "cancel", (ok) => {

			if (ok) {
				PriveLio.Store.UncleBill.RestoreAllPurchases((items) => {

					if (items != null) {

						foreach (var priceID in items) {

							var item = Context.UncleBill.GetShopItemByPriceID(priceID);
							// Consumables are skipped, and a non-consumable is granted only when
							// its first reward has no stock, so an item already owned is not given
							// twice.
							if (item != null && item.consumable == false) {

								var package     = item.rewards[0];
								var inventory   = Wallet.Get(package.itemId);
								bool shouldGain = inventory == null || inventory.count == 0;

								if (shouldGain) {
									Debug.Log("UncleBill.UpdateInventory.. Restoring : " + item.name);
									Wallet.Gain(item, "restore");
									Wallet.Save();
								}
							}
							else {
								Debug.Log("UncleBill.UpdateInventory Skipping Item : " + priceID);
							}
						}

						// Set whenever the store returned a list, even an empty one; a null list
						// leaves it unset and reaches the caller as failure.
						PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
					}

					Debugger.Log("StoreService.ProcessRestoreAllPurchasesDetail <<< ");
					Platform.SafeCallback(callback, items);
				});
			} else {
				TaskManager.DoNextFrame(() => {
					Platform.SafeCallback(callback, null);
				});
			}
		});
	}

	#endregion

	#region # ProcessRestoreAllPurchases

	public static void ProcessRestoreAllPurchases(System.Action<bool> callback)
	{
		Debugger.Assert(callback != null);
	
		ProcessRestoreAllPurchasesDetail((items) => {
			// An empty array still counts as success; only cancelling or a null list from the
			// store gives false.
			Platform.SafeCallback(callback, items != null);
		});
	}

	#endregion
}
