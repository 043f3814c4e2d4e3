/*
 * Buys the shop item named by itemID. It looks up the item's price id and consumable flag and asks
 * the store to buy. On success it credits the wallet, saves it and logs a purchase event, then
 * passes the result to the optional callback.
 */
using UnityEngine;

public class ItemIAP : MonoBehaviour 
{
    public string itemID;

	public void Buy(Callback<bool> callbackFunc = null)
	{
		var item = PriveLio.Context.UncleBill.GetShopItemByID(itemID);
		PriveLio.Diagnostics.Debugger.Assert(item != null);
		var priceid = item.GetPriceID();
        var isConsumable = item.consumable;

		PriveLio.Store.UncleBill.AskForBuy(priceid, isConsumable, (success) =>
		{
			if (success)
			{
				// 구입
				PriveLio.Wallet.Gain(item);

                // 구입 기록 저장
                PriveLio.Wallet.Save();
                
                // DW 계측 통신
                DWATTHelper.logEvent("purchase", item.productId, item.price);
			}
			else
			{
                Debug.LogError("purchase_fail");
			}

            // Reached on both success and failure, after any wallet work is done.
            if (callbackFunc != null)
                callbackFunc(success);
		});
	}
}
