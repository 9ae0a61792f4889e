/*
 * Player save data, kept in a FastSecurityFile named userdata.bin and reached through the static
 * Instance property, which loads the file on first access, rebuilds it through Initialize when the
 * stored version differs from VERSION, and hooks store events with InitStore. Currencies are not
 * fields here: ticket, money and diamond read balances from Soomla's StoreInventory, and the Add
 * and Consume methods give or take those items. Several mutators take a flag that decides whether
 * Save writes the file at once, so batched changes such as ClearScenes are written a single time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lanroro;
using Model;
using Soomla.Store;

[Serializable]
public class UserData
{
    public const bool ISDEBUG_MODE = false;
    const int VERSION = 1;
    /// <summary>
    /// This stays null until Instance is first read, so Save and the Instance setter depend on that
    /// read having happened.
    /// </summary>
    static FastSecurityFile<UserData> file;
    public bool initialized;
    public int version;
    public static UserData Instance
    {
        get 
        {
            if (file == null)
            {
                // This is assigned before Initialize runs, because Initialize and NewFile read and
                // write Instance; with file already set, those calls use file.content instead of
                // re-entering this branch. Example: a stored version of 0 against VERSION 1
                // triggers a rebuild.
                file = new FastSecurityFile<UserData>("userdata.bin");
                if (file.content.version != VERSION)
                {
                    Initialize();
                }
                // This runs after any rebuild, so the store handlers are attached to the object
                // that is actually stored.
                file.content.InitStore();
            }
            return file.content; 
        }
        // The setter only replaces the content; nothing is written until Save.
        set
        {
            file.content = value;
        }
    }
    public static void Save()
    {
        file.Save();
    }
    /// <summary>
    /// Passing false skips the write, which leaves the changes in memory until a later Save.
    /// </summary>
    public static void Save(bool needSave)
    {
        if (needSave)
        {
            file.Save();
        }
    }

    /// <summary>
    /// Saving here writes the new version, so the next launch passes the version check instead of
    /// resetting again.
    /// </summary>
    public static void Initialize()
    {
        Debug.LogWarning("UserData Initialize!");
        NewFile();
        Instance.initialized = true;
        Instance.version = VERSION;
        Save();
    }

    public void InitStore()
    {
        if (!SoomlaStore.Initialized)
        {
            SoomlaStore.Initialize(new IAPAssets());
        }
        // Handlers are added with +=, so each call attaches another pair; the static
        // onMoneysUpdate is null-checked because listeners may not have subscribed yet.
        StoreEvents.OnCurrencyBalanceChanged += (story, balanceBefore, balanceAfter) =>
        {
            if (onMoneysUpdate != null)
            {
                onMoneysUpdate();
            }
        };
        StoreEvents.OnMarketPurchase += (item, payload, extra) =>
        {
            // The purchased item id is stored as a key with an empty value, so repeat purchases
            // overwrite the same entry.
            receipts[item.ItemId] = string.Empty;
            Save();
            if (item.ItemId == "cardwar.dailygems2")
            {
                timeMgr.FillGems(30, true);
            }
        };
    }
    /// <summary>
    /// The store is initialized first because the currency grants below go through StoreInventory.
    /// Those balances live in the store, not in this object, so replacing Instance does not zero
    /// them; the amounts are added to whatever balance the store already has.
    /// </summary>
    static void NewFile()
    {
        SoomlaStore.Initialize(new IAPAssets());
        Instance = new UserData();
        
        foreach (var scene in GameData.data.sceneCsvs.Values)
        {
            if (scene.unlock)
            {
                Instance.sceneDatas.Add(new SceneData()
                {
                    id = scene.Id,
                    cleared1 = true,
                    cleared2 = true,
                });
            }
        }

        Instance.heroMgr.AddHero(1, true);
        Instance.heroMgr.AddHero(2, false);
        Instance.heroMgr.AddHero(3, false);



        Instance.AddMoney(9363636, true);
        Instance.AddDiamond(363636, true);
        Instance.AddTicket(5);
    }
    /// <summary>
    /// Read live from the device on each access and never stored, so Languege follows the current
    /// system setting.
    /// </summary>
    public static SystemLanguage LANGUEGE
    {
        get
        {
            return Application.systemLanguage;
        }
    }

    public const string F_Skill = "Skill";
    public const string F_Rune = "Rune";
    public const string F_Shop = "Shop";
    public const string F_Pvp = "Pvp";
    public const string F_Hero2 = "Hero2";
    public const string F_Hero3 = "Hero3";
    public Dictionary<string, int> guides = new Dictionary<string, int>();
    public Dictionary<string, bool> features = new Dictionary<string, bool>();
    public Dictionary<string, string> receipts = new Dictionary<string, string>();
    /// <summary>
    /// A missing key leaves value false, so unknown feature names read as locked.
    /// </summary>
    public bool CheckFeature(string feature)
    {
        bool value = false;
        features.TryGetValue(feature, out value);
        return value;
    }
    /// <summary>
    /// A feature that is already unlocked returns before saving. Example: UnlockFeature(F_Shop,
    /// false) sets the flag but leaves the write to a later Save.
    /// </summary>
    public void UnlockFeature(string feature, bool save = true)
    {
        if (CheckFeature(feature))
        {
            return;
        }
        features[feature] = true;
        Save(save);
    }
    public bool isMusicOn = true;
    public bool isSoundOn = true;
    public int currentDifficulty = 1;
    
    public int ticket { get { return StoreInventory.GetItemBalance("currency_tickets"); } }
    public int money { get { return StoreInventory.GetItemBalance("currency_coins"); } }
    public int diamond { get { return StoreInventory.GetItemBalance("currency_gems"); } }

    /// <summary>
    /// The balance is checked before TakeItem, so a failed call changes nothing. Example: with 3
    /// tickets, ConsumeTicket(5) returns false, and ConsumeTicket(2) returns true and leaves 1.
    /// </summary>
    public bool ConsumeTicket(int value)
    {
        if (ticket < value)
        {
            return false;
        }
        StoreInventory.TakeItem("currency_tickets", value);
        return true;
    }
    public void AddTicket(int value)
    {
        StoreInventory.GiveItem("currency_tickets", value);
    }
    public bool ConsumeMoney(int value, bool save = true)
    {
        if (money < value)
        {
            return false;
        }
        StoreInventory.TakeItem("currency_coins", value);
        return true;
    }
    public void AddMoney(int value, bool save = true)
    {
        StoreInventory.GiveItem("currency_coins", value);
    }
    /// <summary>
    /// Uses the same check-then-take pattern as ConsumeTicket, against the gems balance.
    /// </summary>
    public bool ConsumeDiamond(int value, bool save = true)
    {
        if (diamond < value)
        {
            return false;
        }
        StoreInventory.TakeItem("currency_gems", value);
        return true;
    }
    /// <summary>
    /// Among the currency methods, only this one calls Save.
    /// </summary>
    public void AddDiamond(int value, bool save = true)
    {
        StoreInventory.GiveItem("currency_gems", value);
        Save(save);
    }
    
    public HeroManager heroMgr = new HeroManager();
    public ItemManager itemMgr = new ItemManager();

    /// <summary>
    /// These are static, so listeners subscribe on the type and are not part of the saved object.
    /// </summary>
    public static Action onMoneysUpdate;
    public static Action onSoundsUpdate;

    public TimeManager timeMgr = new TimeManager();



    /// <summary>
    /// The save happens before the notification, so with save true, listeners run after the state
    /// has been written.
    /// </summary>
    public void UpdateSounds(bool save = true)
    {
        Save(save);
        if (onSoundsUpdate != null)
        {
            onSoundsUpdate();
        }
    }
    public TimeSpan timeOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
    public List<SceneData> sceneDatas = new List<SceneData>();

    /// <summary>
    /// This finds the scene record by id, or adds one, and sets cleared1; unlike ClearScene it has
    /// no id limit.
    /// </summary>
    public void UnlockScene(int id, bool needSave = true)
    {
        var data = sceneDatas.Find(delegate(SceneData i)
        {
            return i.id == id;
        });
        if (data == null)
        {
            sceneDatas.Add(new SceneData() { id = id, cleared1 = true });
        }
        else
        {
            data.cleared1 = true;
        }
        Save(needSave);
    }
    /// <summary>
    /// Example: id 2005 gives bossId 3005 and startId 3001, so scenes 3001 to 3005 are cleared with
    /// one save at the end. For id 0, startId 1001 exceeds bossId 1000, so the loop does not run.
    /// </summary>
    public void ClearScenes(int id, bool needSave = true)
    {
        var bossId = id + 1000;
        var startId = bossId - bossId % 1000 + 1;
        for (int r = startId; r <= bossId; r++)
        {
            Debug.Log("clear id:" + r);
            ClearScene(r, false);
        }
        Save(needSave);
    }
    /// <summary>
    /// This sets cleared2, but a missing record is created only for ids below 4000; a higher id
    /// without a record changes nothing apart from the save.
    /// </summary>
    public void ClearScene(int id, bool needSave = true)
    {
        var data = sceneDatas.Find(delegate(SceneData i)
        {
            return i.id == id;
        });
        if (data == null)
        {
            if (id < 4000)
            {
                sceneDatas.Add(new SceneData() { id = id, cleared2 = true });
            }
        }
        else
        {
            data.cleared2 = true;
        }
        Save(needSave);
    }
    /// <summary>
    /// Follows the same find-or-add rule as ClearScene, including the below-4000 limit, but for the
    /// firstReward flag.
    /// </summary>
    public void GetSceneFirstReward(int id, bool needSave = true)
    {
        var data = sceneDatas.Find(delegate(SceneData i)
        {
            return i.id == id;
        });
        if (data == null)
        {
            if (id < 4000)
            {
                sceneDatas.Add(new SceneData() { id = id, firstReward = true });
            }
        }
        else
        {
            data.firstReward = true;
        }
        Save(needSave);
    }
    public bool CanGetSceneReward(int id)
    {
        var data = sceneDatas.Find(delegate(SceneData i)
        {
            return i.id == id;
        });
        // True when there is no record or its firstReward flag is still false.
        return data == null || !data.firstReward;
    }

    public void WaitInit()
    {

    }

    public string lastReviewVersion;
    public bool reviewing;

    public static DateTime AllowReviewTime = new DateTime(2015, 4, 16);

    /// <summary>
    /// When reviewing is set, this clears it, stores the current bundle version from
    /// TrackedBundleVersion in lastReviewVersion, grants 100 diamonds with a save, and returns
    /// true; otherwise it returns false and changes nothing.
    /// </summary>
    public bool AutoRewardReview()
    {
        if (reviewing)
        {
            reviewing = false;

            var tracker = new TrackedBundleVersion();
            lastReviewVersion = tracker.current.version;

            AddDiamond(100, true);
            return true;
        }
        return false;
    }
}

/// <summary>
/// Serializable holder of one bool flag; the constructor leaves it at its default of false.
/// </summary>
[Serializable]
public class EventManager
{
    public bool unlockHero2;



    public EventManager()
    {
    }

}
