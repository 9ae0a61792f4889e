using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Model;

/// <summary>
/// One stage of the level map. Ids are difficulty * 1000 + number, so the next stage is id + 1.
/// </summary>
public class SceneInfo {
    // The merchant's row in the hero table; a round of it is a shop.
    public const int ShopId = 99;

    public int id;

    SceneDesc _desc;
    public SceneDesc desc {
        get {
            if (_desc == null && !GameData.data.sceneCsvs.TryGetValue(id, out _desc))
                Debug.LogWarning("Invalid Scene Id: " + id);
            return _desc;
        }
    }

    SceneData data {
        get { return UserData.Instance.sceneDatas.Find(d => d.id == id); }
    }
    public bool unlocked { get { return data != null && data.cleared1; } }
    public bool cleared { get { return data != null && data.cleared2; } }
    public int ticket { get { return desc.ticket; } }

    public static SceneInfo CreateInfo(int id) {
        return new SceneInfo { id = id };
    }

    /// <summary>
    /// The stages of one difficulty in map order.
    /// </summary>
    public static List<SceneInfo> GetScenes(int difficulty) {
        return GameData.data.sceneCsvs.Values.Where(s => s.difficulty == difficulty).OrderBy(s => s.no)
            .Select(s => CreateInfo(s.Id)).ToList();
    }

    public TerrainInfo GetTerrainInfo() {
        return TerrainInfo.CreateInfo(desc.terrain);
    }

    /// <summary>
    /// MonNum monsters picked from the scene's list, a merchant before the boss with chance
    /// treasure, and the boss last. Monsters drop an item with chance dropRate; the boss always
    /// drops one, a rune when the scene has any; any drop may be a ticket instead, with chance
    /// dropTicket.
    /// </summary>
    public List<HeroInfo> GetRoundsHero() {
        var rounds = new List<HeroInfo>();
        for (int i = 0; i < desc.MonNum; i++) {
            var monster = HeroInfo.CreateHeroInfo(Utils.Random(desc.monsters), desc.level, false, desc.MonBonus);
            monster.item = Drop(false);
            rounds.Add(monster);
        }
        if (Random.value < desc.treasure) {
            var shop = HeroInfo.CreateHeroInfo(ShopId, desc.level, false);
            shop.isShop = true;
            rounds.Add(shop);
        }
        var boss = HeroInfo.CreateHeroInfo(desc.boss, desc.level, true, desc.bossBonus);
        boss.item = Drop(true);
        rounds.Add(boss);
        return rounds;
    }

    ItemInfo Drop(bool boss) {
        if (Random.value < desc.dropTicket)
            return ItemInfo.CreateItem(3, 1, 1);
        var pool = boss && desc.runeItem.Length > 0 ? desc.runeItem : desc.items.Concat(desc.essence).ToArray();
        if (pool.Length == 0 || !boss && Random.value >= desc.dropRate)
            return null;
        return ItemInfo.CreateItem(Utils.Random(pool), 1, 1);
    }

    /// <summary>
    /// The merchant's goods: one of every usable battle item that the scene's level has unlocked.
    /// </summary>
    public List<ItemInfo> GetGoodsList() {
        return GameData.data.itemCsvs.Values.Where(i => i.useEffect != EffectType.Nothing && i.unlockLvl <= desc.level)
            .Select(i => ItemInfo.CreateItem(i.Id, 1, 1)).ToList();
    }

    /// <summary>
    /// After a win: this stage counts as cleared, the next one opens, the first win also gives
    /// firstReward gems, and the hero's progress in this difficulty moves on.
    /// </summary>
    public void UnlockNext() {
        var user = UserData.Instance;
        user.ClearScene(id, false);
        if (GameData.data.sceneCsvs.ContainsKey(id + 1))
            user.UnlockScene(id + 1, false);
        if (user.CanGetSceneReward(id)) {
            user.AddDiamond(desc.firstReward, false);
            user.GetSceneFirstReward(id, false);
        }
        var progress = user.heroMgr.currentHeroInfo.progress;
        progress[desc.difficulty - 1] = Mathf.Max(progress[desc.difficulty - 1], desc.no);
        UserData.Save();
    }
}
