using System;
using System.Collections.Generic;
using Model;

/// <summary>
/// An item stack: a row of the item table with a quantity. Coins (1), gems (2) and tickets (3)
/// are items too; their bag count is the store balance.
/// </summary>
[Serializable]
public class ItemInfo {
    public int id;
    public int quantity;
    public int level;

    [NonSerialized]
    ItemDesc _desc;
    public ItemDesc desc {
        get {
            if (_desc == null && !GameData.data.itemCsvs.TryGetValue(id, out _desc))
                UnityEngine.Debug.LogWarning("Invalid Item Id: " + id);
            return _desc;
        }
    }

    public string name { get { return desc.name; } }
    public string description { get { return desc.description; } }
    public string image { get { return desc.image; } }
    public string qualityImage { get { return "quality" + desc.star; } }
    public bool isRune { get { return desc.type == ItemType.rune; } }
    public int slot { get { return desc.slot; } }
    public bool byDiamond { get { return desc.byDiamond; } }
    // Prices are per piece, so a stack costs quantity times the table price.
    public int money { get { return desc.money * quantity; } }
    public int diamond { get { return desc.diamond * quantity; } }

    /// <summary>
    /// How many the player owns.
    /// </summary>
    public int bagQuantity { get { return UserData.Instance.itemMgr.GetCount(id); } }

    // Rune stats: property holds hp, atk, def at level 1 and LvlProperty what each further level
    // adds.
    public float runeHp { get { return RuneProperty(0); } }
    public float runeAtk { get { return RuneProperty(1); } }
    public float runeDef { get { return RuneProperty(2); } }
    float RuneProperty(int i) {
        return desc.property == null ? 0 : desc.property[i] + (desc.LvlProperty == null ? 0 : desc.LvlProperty[i] * (level - 1));
    }

    /// <summary>
    /// What using the item in battle does (b1 the user, b2 the opponent).
    /// </summary>
    public Func<Body, Body, HitResult> onUse {
        get { return EffectManager.CreateEffect(desc.useEffect, desc.useValue); }
    }
    // No item acts just by being carried: adding and removing it change nothing.
    public Func<Body, Body, HitResult> onAdd {
        get { return (b1, b2) => HitResult.hit; }
    }
    public Action<Body, Body> onRemove {
        get { return (b1, b2) => { }; }
    }

    public static ItemInfo CreateItem(int id, int quantity, int level) {
        return new ItemInfo { id = id, quantity = quantity, level = level };
    }

    public static ItemInfo CreateMoney(int value) {
        return CreateItem(1, value, 1);
    }

    public static bool CheckConsumeItems(List<ItemInfo> items) {
        return items.TrueForAll(i => i.bagQuantity >= i.quantity);
    }

    /// <summary>
    /// Takes all the items or, when any is short, none of them.
    /// </summary>
    public static bool ConsumeItems(List<ItemInfo> items, bool save = true) {
        if (!CheckConsumeItems(items))
            return false;
        foreach (var item in items)
            UserData.Instance.itemMgr.Consume(item.id, item.quantity, false);
        UserData.Save(save);
        return true;
    }
}
