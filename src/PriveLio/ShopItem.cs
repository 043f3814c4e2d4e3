namespace PriveLio
{
    /// <summary>
    /// A catalogue offer. priceType is "coin" (price is a coin amount) or "cash" (sold by the
    /// store under productId, price is its label).
    /// </summary>
    public class ShopItem
    {
        public string id;
        public string name;
        public string productId;
        public string priceType;
        public string price;
        public bool consumable;
        public Reward[] rewards = new Reward[0];

        /// <summary>
        /// One granted item; itemId "coin" adds to the balance, a negative count is infinite.
        /// </summary>
        public class Reward
        {
            public string itemId;
            public int count;

            public bool IsCoin
            {
                get { return itemId == "coin"; }
            }

            public bool IsInfinite
            {
                get { return count < 0; }
            }

            public InventoryItem GetItem()
            {
                return Wallet.Get(itemId);
            }
        }

        public bool IsSellable
        {
            get { return rewards.Length > 0 && (IsCoinPrice() || IsCashPrice()); }
        }

        public bool IsCoinPrice()
        {
            return priceType == "coin";
        }

        public bool IsCashPrice()
        {
            return priceType == "cash" && !string.IsNullOrEmpty(productId);
        }

        public string GetPriceID()
        {
            return productId;
        }

        public string GetPrice()
        {
            return price;
        }
    }
}
