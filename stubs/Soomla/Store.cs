// Stand-in for the Soomla store (Soomla.Store): currency balances kept as plain JSON in
// Application.persistentDataPath/store.json; the market (billing) answers unpaid, so no purchase
// event comes unless a test raises one with StoreEvents.RaiseMarketPurchase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Soomla.Store {
    public static class StoreSettings {
        public static bool GPlayBP = true, AmazonBP = false;
    }

    public static class SoomlaStore {
        internal static IStoreAssets assets;
        internal static Dictionary<string, int> balances = new Dictionary<string, int>();
        public static bool Initialized { get; private set; }
        internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, "store.json"); } }

        // Loads the balances from the save folder each time it is called.
        public static bool Initialize(IStoreAssets storeAssets) {
            assets = storeAssets;
            balances = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
            Initialized = true;
            return true;
        }
    }

    public static class StoreInventory {
        public static int GetItemBalance(string itemId) {
            int value;
            SoomlaStore.balances.TryGetValue(itemId, out value);
            return value;
        }
        public static void GiveItem(string itemId, int amount) { Change(itemId, amount); }
        public static void TakeItem(string itemId, int amount) { Change(itemId, -amount); }

        static void Change(string itemId, int amount) {
            int balance = Math.Max(0, GetItemBalance(itemId) + amount);
            SoomlaStore.balances[itemId] = balance;
            File.WriteAllText(SoomlaStore.FilePath, JsonSerializer.Serialize(SoomlaStore.balances));
            var currency = SoomlaStore.assets == null ? null : SoomlaStore.assets.GetCurrencies().FirstOrDefault(c => c.ItemId == itemId);
            if (currency != null && StoreEvents.OnCurrencyBalanceChanged != null)
                StoreEvents.OnCurrencyBalanceChanged(currency, balance, amount);
        }
    }

    public static class StoreEvents {
        public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;

        // For tests: the purchase event the market would send for a good or pack of the store's assets.
        public static void RaiseMarketPurchase(string itemId, string payload = "", Dictionary<string, string> extra = null) {
            var item = SoomlaStore.assets.GetGoods().Concat<PurchasableVirtualItem>(SoomlaStore.assets.GetCurrencyPacks()).First(i => i.ItemId == itemId);
            if (OnMarketPurchase != null)
                OnMarketPurchase(item, payload, extra ?? new Dictionary<string, string>());
        }
    }
}
