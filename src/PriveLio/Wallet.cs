/*
 * Holds the player's coin balance and item counts. InventoryItem copies its fields from a catalog
 * template. Wallet is a static front that forwards each call to the current WalletInstance and
 * raises the change, coin and loading events. WalletInstance keeps the list and balance, loads and
 * saves them as a flat id/count list through PlayerPrefs or PlaytomicCloud, and logs gains and
 * uses to DWATTHelper. Replacing Wallet.current first saves the previous instance if it had
 * loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;

namespace PriveLio
{

    [Serializable]
    public class InventoryItem
    {
        public string id;
        public string name;
        public int count;
        public bool consumable;
        public bool hidden;

        /// <summary>
        /// Defaults to hidden, unlike the unknown-id path of the id constructor, which leaves
        /// hidden false.
        /// </summary>
        public InventoryItem()
        {
            id = string.Empty;
            name = string.Empty;
            count = 0;
            consumable = false;
            hidden = true;
        }

        public InventoryItem(string _id)
        {
            // Templates come from Context.UncleBill, not from any context passed to a
            // WalletInstance.
            InventoryItem temp = Context.UncleBill.GetInventoryItemByID(_id);

            if (temp == null)
            {
                // With no catalog entry only id is set: name stays null, count stays zero, and
                // consumable and hidden stay false, since this constructor does not run the
                // parameterless one.
                id = _id;
                return;
            }

            id = temp.id;
            name = temp.name;
            consumable = temp.consumable;

            // A negative template count marks an unlimited item and is stored as int.MaxValue.
            if (temp.count < 0)
                count = int.MaxValue;
            else
                count = temp.count;

            hidden = temp.hidden;
        }

        public bool IsInfinite
        {
            // Both int.MaxValue and any negative count mean unlimited. Refund can copy a negative
            // template count straight in, and that count still reads as unlimited.
            get { return count == int.MaxValue || count < 0; }
        }
    }

    [Serializable]
    public class Price
    {
        public string name;	// TESTING name to the price
        public string priceID; // e.g. KRW, JPY, USD ...
    }

#region Wallet static

    public static class Wallet
    {
        /// <summary>
        /// Null until assigned. The getter logs an error on every read while null, so each
        /// forwarding method below also logs before returning its fallback.
        /// </summary>
        static WalletInstance _current = null;
        public static WalletInstance current
        {
            get
            {
                if (_current == null)
                    Debug.LogError("Wallet.current is null");
                return _current;
            }
            set
            {
                // The outgoing instance is saved to PlayerPrefs only if it finished loading; an
                // unloaded one is dropped unsaved.
                if (_current != null && _current.loaded)
                    _current.Save();

                _current = value;
            }
        }

        public static bool IsValid()
        {
            // Reads the field directly, so unlike current it never logs.
            return _current != null && _current.loaded;
        }

        /// <summary>
        /// fired when the content changed
        /// Param(1) : changedItem
        /// Param(2) : count
        /// </summary>
        public static event Action<InventoryItem, int> itemChangedCallback;
        /// <summary>
        /// fired when the balance of coin is changed
        /// Param(1) : balance
        /// </summary>
        public static event Action<int> coinCallback;
        /// <summary>
        /// fired when the loading process is done.
        /// </summary>
        public static event Action loadingDoneCallback;


        /// <summary>
        /// Each Fire method does nothing while no wallet is set or nobody subscribes. The count is
        /// normally a change, but during loading it is the loaded total.
        /// </summary>
        public static void FireItemChangedEvent(InventoryItem item, int count)
        {
            if (_current != null && itemChangedCallback != null)
                itemChangedCallback(item, count);
        }

        /// <summary>
        /// Subscribers receive the change in coins, which is negative for spends and refunds,
        /// rather than the new balance.
        /// </summary>
        public static void FireCoinEvent(int earned)
        {
            if (_current != null && coinCallback != null)
                coinCallback(earned);
        }

        public static void FireLoadingDoneEvent()
        {
            if (_current != null && loadingDoneCallback != null)
                loadingDoneCallback();
        }


        // Wallet control interface
        public static bool Save()
        {
            if (current != null)
                return current.Save();
            return false;
        }

        public static InventoryItem Get(string id)
        {
            if (current != null)
                return current.Get(id);
            return null;
        }

        /// <summary>
        /// Returns 0 when there is no wallet or no such item; an unlimited item reports its stored
        /// marker, usually int.MaxValue.
        /// </summary>
        public static int GetItemCount(string id)
        {
            if (current != null)
                return current.GetItemCount(id);
            return 0;
        }

        public static void GainGameMoney(int earned, string where = null)
        {
            if (current != null)
                current.GainGameMoney(earned, where);
        }

        public static void Gain(ShopItem newItem, string where = null)
        {
            if (current != null)
                current.Gain(newItem, where);
        }

        public static void Gain(string inventoryItemId, int count, string where = null)
        {
            if (current != null)
                current.Gain(inventoryItemId, count, where);
        }


        public static bool Use(string id, int count = 1, string where = null)
        {
            if (current != null)
                return current.Use(id, count, where);
            return false;
        }

        public static void Refund(ShopItem newItem)
        {
            if (current != null)
                current.Refund(newItem);
        }


        // Wallet item access methods
        public static List<InventoryItem> inventory
        {
            get
            {
                if (current != null)
                    return current.inventory;
                return null;
            }
        }

        public static int balance
        {
            get
            {
                if (current != null)
                    return current.balance;
                return 0;
            }
        }

        public static string balanceString
        {
            get
            {
                if (current != null)
                    return current.balanceString;
                return string.Empty;
            }
        }

        public static bool hasNonConsumable
        {
            get
            {
                if (current != null)
                    return current.hasNonConsumable;
                return false;
            }
        }
    }

#endregion	// class Wallet

#region WalletInstance

    /// <summary>
    /// Most members log an error but still proceed when used before loading; Save and
    /// SaveToPlaytomic refuse instead.
    /// </summary>
    public class WalletInstance
    {
        UncleBillContext _cntx;

        public WalletInstance(UncleBillContext cntx)
        {
            // automatically fetch consumable inventory items.
            _cntx = cntx;
            _loaded = false;

            // The _items initializer runs before this body, so the list already exists here. Each
            // consumable in the catalog is seeded with its template's starting count.
            foreach (InventoryItem item in _cntx.inventoryItems)
                if (item.consumable)
                    _items.Add(new InventoryItem(item.id));
        }

#region variables

        /// <summary>
        /// Kept in insertion order; lookups return the first entry with a matching id.
        /// </summary>
        List<InventoryItem> _items = new List<InventoryItem>();
        int _balance;
        /// <summary>
        /// Set only by Load; it gates Save and the error logs in the accessors.
        /// </summary>
        bool _loaded;

#endregion



#region properties

        public bool loaded
        {
            get { return _loaded; }
        }

        public List<InventoryItem> inventory
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");
                return _items;
            }
        }

        public int balance
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");
                return _balance;
            }
        }

        public string balanceString
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");
                // Formats with group separators and no decimals in the current culture, so 12345
                // becomes 12,345 in an English culture.
                return string.Format("{0:N0}", balance);
            }
        }

        /// <summary>
        /// Expects newInventory as alternating id and count entries, so its length must be even.
        /// Saved counts overwrite whatever the constructor seeded, and ids missing from _cntx are
        /// skipped with a warning.
        /// </summary>
        void loadInternal(int newBalance, System.Collections.ArrayList newInventory)
        {
            _balance = newBalance;

            if (newInventory != null)
            {
                for (int i = 0; i < newInventory.Count; i += 2)
                {
                    string itemId = newInventory[i] as string;
                    int itemCount = Convert.ToInt32(newInventory[i + 1]);

                    // When called from Load, _loaded is already true, so this lookup does not log.
                    InventoryItem item = Get(itemId);

                    if (item == null)
                    {
                        InventoryItem template = _cntx.GetInventoryItemByID(itemId);

                        if (template != null)
                        {
                            item = new InventoryItem(itemId);
                            _items.Add(item);
                        }
                        else
                        {
                            Debug.LogWarning("Wallet.Load ItemID Not Found : " + itemId);
                            continue;
                        }
                    }

                    // load count of the item from saved data....
                    item.count = itemCount;
                    // Passes the loaded total, not a change.
                    Wallet.FireItemChangedEvent(item, itemCount);
                }
            }
            else
                Debug.LogWarning("Error loading wallet_inventory");

            // Fires whether or not inventory data was read.
            Wallet.FireLoadingDoneEvent();
        }

#endregion


#region methods

        public bool Load()
        {
            // Set before loadInternal so that its Get calls do not report an unloaded wallet.
            // Nothing resets it, so this method always returns true.
            _loaded = true;

            // Missing keys give a zero balance and an empty string.
            int newBalance = PlayerPrefs.GetInt("wallet_balance");
            string newInventoryJSon = PlayerPrefs.GetString("wallet_inventory");

            System.Collections.ArrayList newInventory = newInventoryJSon.arrayListFromJson();

            loadInternal(newBalance, newInventory);

            return _loaded;
        }

        public void LoadFromPlaytomic()
        {
            // The cloud data must already be fetched. This path leaves the loaded flag as it is,
            // so on a wallet that never ran Load its lookups log errors and Save still refuses.
            Debugger.Assert(PlaytomicCloud.IsLoaded);

            int newBalance = PlaytomicCloud.IntForKey("wallet_balance");
            System.Collections.ArrayList newInventory = PlaytomicCloud.ObjectForKey("wallet_inventory") as System.Collections.ArrayList;

            loadInternal(newBalance, newInventory);
        }

        public void SaveToPlaytomic()
        {
            Debugger.Assert(PlaytomicCloud.IsLoaded);
            Debugger.Assert(_loaded);

            if (!_loaded)
            {
                Debug.LogError("Can't Save non initialized Wallet");
                return;
            }

            // Uses the same flat id and count layout that loadInternal reads back.
            System.Collections.ArrayList temp = new System.Collections.ArrayList();

            foreach (InventoryItem item in _items)
            {
                temp.Add(item.id);
                temp.Add(item.count);
            }
            PlaytomicCloud.SetInt("wallet_balance", _balance);
            PlaytomicCloud.SetObject("wallet_inventory", temp);
        }

        public bool Save()
        {
            if (!_loaded)
            {
                Debug.LogError("Can't Save non initialized Wallet");
                return false;
            }

            System.Collections.ArrayList temp = new System.Collections.ArrayList();

            foreach (InventoryItem item in _items)
            {
                temp.Add(item.id);
                temp.Add(item.count);
            }
            PlayerPrefs.SetInt("wallet_balance", _balance);
            // MiniJSON writes the list as a JSON array, and PlayerPrefs.Save then writes the
            // preferences to storage.
            string newInventoryJSon = MiniJSON.jsonEncode(temp);
            PlayerPrefs.SetString("wallet_inventory", newInventoryJSon);
            PlayerPrefs.Save();

            return true;
        }

        public InventoryItem Get(string id)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            // Linear search that returns null when the id is absent.
            return _items.Find(item => item.id == id);
        }

        public int GetItemCount(string id)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            InventoryItem item = _items.Find(i => i.id == id);

            if (item == null)
                return 0;

            return item.count;
        }

        public void GainGameMoney(int earned, string where)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            // Earned may be negative, and the balance is not clamped here, unlike in Refund.
            _balance += earned;

            Wallet.FireCoinEvent(earned);

            // Positive iap amounts go to logItemBuy, restore skips logging, and other positive
            // amounts go to logItemEarn. Negative amounts go to logItemUse as a positive quantity,
            // and zero logs nothing; the coin event above fires in every case.
            if (earned > 0)
            {
                if (where == "iap")
                    DWATTHelper.logItemBuy("coin", earned, _balance, where);
                else if (where == "restore")
                    return;

                else
                    DWATTHelper.logItemEarn("coin", earned, _balance, where);

            }
            else if (earned < 0)
                DWATTHelper.logItemUse("coin", -earned, _balance, where);
        }

        public void Gain(ShopItem newItem, string where)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            Debug.Log("wallet.Gain : " + newItem.id);

            InventoryItem item = null;

            // Each reward package is either coins or an item; packages are applied in order and
            // each one fires its own event.
            foreach (var package in newItem.rewards)
            {
                if (!package.IsCoin)
                {
                    item = package.GetItem();

                    if (item == null)
                    {
                        item = new InventoryItem(package.itemId);
                        _items.Add(item);
                    }

                    // An unlimited package replaces the count with its own value. A limited one
                    // adds only if the item is not already unlimited, so a count of 3 plus a
                    // package of 5 gives 8.
                    if (package.IsInfinite)
                        item.count = package.count;
                    else if (!item.IsInfinite)
                        item.count += package.count;

                    Wallet.FireItemChangedEvent(item, package.count);

                    // Restores still apply and announce the change; only the analytics call is
                    // skipped.
                    if (where == "iap")
                        DWATTHelper.logItemBuy(item.id, package.count, item.count, where);
                    else if (where == "restore")
                        continue;

                    else
                        DWATTHelper.logItemEarn(item.id, package.count, item.count, where);

                }
                else	// in this time, do not count a bool. always count 'int'
                {
                    _balance += package.count;
                    Wallet.FireCoinEvent(package.count);

                    // Checked after the balance change, so a non-positive coin package has already
                    // been applied.
                    Debugger.Assert(package.count > 0);

                    if (where == "iap")
                        DWATTHelper.logItemBuy("coin", package.count, _balance, where);
                    else if (where == "restore")
                        continue;
                    else
                        DWATTHelper.logItemEarn("coin", package.count, _balance, where);
                }
            }
        }

        /// <summary>
        /// Reverses Gain for a shop item without any analytics. Items the wallet lacks are skipped,
        /// and counts and balance never go below zero: a balance of 30 refunding 50 leaves 0.
        /// </summary>
        public void Refund(ShopItem newItem)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            Debug.Log("wallet.Refund : " + newItem.id);

            InventoryItem item = null;

            foreach (var package in newItem.rewards)
            {
                if (!package.IsCoin)
                {
                    item = package.GetItem();

                    if (item == null)
                    {
                        continue;
                    }

                    if (package.IsInfinite)
                    {
                        // Refunding an unlimited package restores the starting count from _cntx;
                        // if that catalog has no entry, the count is left as it is.
                        InventoryItem temp = _cntx.GetInventoryItemByID(package.itemId);

                        if (temp != null)
                            item.count = temp.count;
                    }
                    else if (!item.IsInfinite)
                        item.count = Mathf.Max(item.count - package.count, 0);

                    // The event carries the full package amount even when clamping removed less.
                    Wallet.FireItemChangedEvent(item, -package.count);
                }
                else
                {
                    _balance = Mathf.Max(_balance - package.count, 0);
                    Wallet.FireCoinEvent(-package.count);
                }
            }
        }

        /// <summary>
        /// Unlike the ShopItem overload, count is always added and never replaces the total.
        /// Unlimited items keep their count but still fire the event and log.
        /// </summary>
        public void Gain(string inventoryItemId, int count, string where)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            Debug.Log("wallet.Gain : " + inventoryItemId + "  count:" + count);

            InventoryItem item = Get(inventoryItemId);

            if (item == null)
            {
                item = new InventoryItem(inventoryItemId);
                _items.Add(item);
            }

            if (!item.IsInfinite)
                item.count += count;

            Wallet.FireItemChangedEvent(item, count);

            if (where == "iap")
                DWATTHelper.logItemBuy(item.id, count, item.count, where);
            else if (where == "restore")
                return;

            else
                DWATTHelper.logItemEarn(item.id, count, item.count, where);
        }

        public bool Use(string id, int count, string where)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            InventoryItem item = Get(id);

            if (item == null)
            {
                Debug.LogError("Wallet Error : Use of non-existing item [" + id + "]");
                return false;
            }

            // An empty item fails without firing an event.
            if (item.count == 0)
                return false;

            // Unlimited items succeed without being decremented, announced or logged.
            if (item.IsInfinite)
                return true;

            // Succeeds even when fewer than count remain, clamping at zero. With 2 in stock, using
            // 3 leaves 0 and returns true, while the event and log still report 3.
            item.count -= count;
            item.count = Mathf.Max(0, item.count);

            Wallet.FireItemChangedEvent(item, -count);

            DWATTHelper.logItemUse(item.id, count, item.count, where);

            return true;
        }

        /// <summary>
        /// Counts an item only if it is non-consumable and its count is positive, so int.MaxValue
        /// counts but a negative unlimited marker does not. It skips the loaded check.
        /// </summary>
        public bool hasNonConsumable
        {
            get
            {
                foreach (InventoryItem item in _items)
                {
                    if (!item.consumable && item.count > 0)
                        return true;
                }

                return false;
            }
        }

#endregion
    }

#endregion	// class WalletInstance
}
