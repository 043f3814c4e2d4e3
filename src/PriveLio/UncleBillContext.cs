/*
 * Holds the catalogue that PlatformContext.Read builds from the "Catalogue" text asset. Items are
 * looked up by id or by store price id with a linear search.
 */
using System.Collections.Generic;

namespace PriveLio
{
    /// <summary>
    /// The catalogue: inventory items, shop items and the store type, read from Resources "Catalogue".
    /// </summary>
    public class UncleBillContext
    {
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
        public List<ShopItem> shopItems = new List<ShopItem>();
        public PlatformContext.StoreType storeType;

        public static UncleBillContext Load()
        {
            return PlatformContext.Read<UncleBillContext>("Catalogue");
        }

        public InventoryItem GetInventoryItemByID(string id)
        {
            // Find returns the first match or null, so a duplicate id resolves to its earliest
            // entry.
            return inventoryItems.Find(i => i.id == id);
        }

        public ShopItem GetShopItemByID(string id)
        {
            return shopItems.Find(i => i.id == id);
        }

        public ShopItem GetShopItemByPriceID(string priceId)
        {
            // An item whose productId is null matches a null priceId.
            return shopItems.Find(i => i.GetPriceID() == priceId);
        }
    }
}
