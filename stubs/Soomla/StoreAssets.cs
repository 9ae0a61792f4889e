// Stand-in for the Soomla store's asset model (Soomla.Store): items, purchase types, market items.

namespace Soomla.Store {
    /// <summary>
    /// Items keep only their id here, and MarketItem keeps only its price; Soomla's classes also
    /// keep names, descriptions, purchase types, product ids and pack amounts.
    /// </summary>
    public interface IStoreAssets {
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
    }

    public abstract class VirtualItem {
        public string ItemId;
        protected VirtualItem(string name, string description, string itemId) { ItemId = itemId; }
    }

    public class VirtualCurrency : VirtualItem {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public abstract class PurchasableVirtualItem : VirtualItem {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class SingleUseVG : VirtualGood {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem {
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }


    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType {
        public PurchaseWithMarket(string productId, double price) { }
    }

    public class MarketItem {
        public string MarketPriceAndCurrency;
        public double Price;
        public MarketItem(string productId, double price) { Price = price; }
    }
}
