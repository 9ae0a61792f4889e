/*
 * Routes every read and change by the item's table type: coins, gems and tickets go to the
 * UserData balances, and any other item goes to the items map. A missing key reads as zero, so
 * nothing has to be created before an item is counted, and Consume removes a key once its count
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using Model;

/// <summary>
/// The player's bag: item id to count. Coins, gems and tickets go to the store balances instead.
/// </summary>
[Serializable]
public class ItemManager {
    public Dictionary<int, int> items = new Dictionary<int, int>();

    public int GetCount(int id) {
        switch (GameData.data.itemCsvs[id].type) {
        case ItemType.money:
            return UserData.Instance.money;
        case ItemType.gem:
            return UserData.Instance.diamond;
        case ItemType.ticket:
            return UserData.Instance.ticket;
        }
        int count;
        // TryGetValue leaves count at 0 for an id that was never added.
        items.TryGetValue(id, out count);
        return count;
    }

    public void AddItem(int id, int quantity, bool save = true) {
        switch (GameData.data.itemCsvs[id].type) {
        case ItemType.money:
            UserData.Instance.AddMoney(quantity);
            break;
        case ItemType.gem:
            UserData.Instance.AddDiamond(quantity);
            break;
        case ItemType.ticket:
            UserData.Instance.AddTicket(quantity);
            break;
        default:
            // GetCount gives 0 for a new id, so the first add creates the entry: 0 + 3 stores 3.
            items[id] = GetCount(id) + quantity;
            break;
        }
        UserData.Save(save);
    }

    /// <summary>
    /// Takes quantity of the item, or nothing and false when the player has fewer.
    /// </summary>
    public bool Consume(int id, int quantity, bool save = true) {
        bool done;
        switch (GameData.data.itemCsvs[id].type) {
        case ItemType.money:
            done = UserData.Instance.ConsumeMoney(quantity);
            break;
        case ItemType.gem:
            done = UserData.Instance.ConsumeDiamond(quantity);
            break;
        case ItemType.ticket:
            done = UserData.Instance.ConsumeTicket(quantity);
            break;
        default:
            done = GetCount(id) >= quantity;
            // Writes only when enough is owned: with 5 owned, consuming 5 stores 0 and removes the
            // key, while consuming 6 short-circuits, changes nothing and returns false.
            if (done && (items[id] = GetCount(id) - quantity) == 0)
                items.Remove(id);
            break;
        }
        // Passes false to Save when nothing was taken.
        UserData.Save(save && done);
        return done;
    }

    /// <summary>
    /// One stack per owned rune, in id order.
    /// </summary>
    public List<ItemInfo> GetRuneItems() {
        var list = new List<ItemInfo>();
        foreach (var pair in items)
            if (GameData.data.itemCsvs[pair.Key].type == ItemType.rune)
                list.Add(ItemInfo.CreateItem(pair.Key, pair.Value, 1));
        // Dictionary enumeration order is not defined, so the list is sorted to keep the order
        // stable.
        list.Sort((a, b) => a.id.CompareTo(b.id));
        return list;
    }
}
