using Soomla.Store;

/// <summary>
/// The store's items: three currencies and the daily gems product sold on the market.
/// </summary>
public class IAPAssets : IStoreAssets {
    public const string DAILY_GEMS_ID = "cardwar.dailygems2";

    public VirtualCurrency[] GetCurrencies() {
        return new[] {
            new VirtualCurrency("Coins", "", "currency_coins"),
            new VirtualCurrency("Gems", "", "currency_gems"),
            new VirtualCurrency("Tickets", "", "currency_tickets"),
        };
    }

    public VirtualGood[] GetGoods() {
        return new VirtualGood[] {
            new SingleUseVG("Daily Gems", "30 gems", DAILY_GEMS_ID, new PurchaseWithMarket(DAILY_GEMS_ID, 0.99)),
        };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[0];
    }
}
