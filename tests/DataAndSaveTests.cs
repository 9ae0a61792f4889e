/*
 * Checks the player's data in two ways. DataAndSaveTests starts the game as a separate process
 * through Play.Run, feeds it scripted commands and reads the printed screen or the save folder.
 * DataRulesTests calls the model directly in this process after World.Start. Several tests run the
 * game twice on one save folder, so a value seen in the second run must have been written to disk
 * by the first. DataRulesTests re-reads the save through Restart, and it joins the "engine"
 * collection because it shares static game state with the other in-process tests.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Model;
using Xunit;

public class DataAndSaveTests
{
    [Fact]
    public void TheFirstStartMakesANewSave()
    {
        // NewSave returns an empty temporary folder, so this run is the player's very first start.
        var save = Play.NewSave();
        // The new game's guide covers the menu: two taps read its welcome, the third its pointer passes on.
        var screen = Play.Screen(Play.Run(save, "click GameStart\nwait 1\n" + string.Concat(Enumerable.Repeat("click Menus/MainMenu/Content/PlayButton\n", 3))
            + "wait 3\nshow"));
        // Balances are matched as the exact label text the screen prints, quotes included.
        Assert.Contains("Menus/MainMenu/Content/Coins \"9363636\"", screen);
        Assert.Contains("Menus/MainMenu/Content/Diamonds \"363636\"", screen);
        // At the start only Hero1's head has the plain sprite; the other two carry the disabled
        // one.
        Assert.Contains("Heros/Hero1 [head-1]", screen);
        Assert.Contains("Heros/Hero2 [head-2-disabled]", screen);
        Assert.Contains("Heros/Hero3 [head-3-disabled]", screen);
        // The scenes unlocked in the data come cleared; the next is locked.
        Assert.Contains("Grid/Node(Clone)[1] [map-node-cleared]", screen);
        Assert.Contains("Grid/Node(Clone)[2] [map-node-cleared]", screen);
        Assert.Contains("Grid/Node(Clone)[3] [map-node-locked]", screen);
        // The ticket balance is read from store.json in the save folder, not from the screen; 5 is
        // also the ticket count BalancesRefuseWhatIsShortAndTellTheMenus sees on a fresh save.
        Assert.Contains("\"currency_tickets\":5", File.ReadAllText(Path.Combine(save, "store.json")));
    }

    [Fact]
    public void CoinsSpentOnACardAreStillSpentAfterARestart()
    {
        // Seeded edits the saved JSON before the run, opening the Skill feature and putting the
        // first hero at level 2.
        var save = TitleAndMenusTests.Seeded(j =>
        {
            j["features"]["Skill"] = true;
            j["heroMgr"]["heroDatas"][0]["level"] = 2;
        });
        // This first process makes the purchase and exits; only the save it leaves behind is used.
        Play.Run(save, "click GameStart\nwait 1\nclick Menus/MainMenu/Content/SkillsButton\nwait 1\n"
            + "click Menus/SkillsMenu/Content/Cards/SkillButton/Buttons/PowerUpSkillButton\nwait 1\nclick Menus/UpgradeSkillMenu/Content/ConfirmButton\nwait 1");
        var output = Play.Run(save, "click GameStart\nwait 1\nshow\nclick Menus/MainMenu/Content/SkillsButton\nwait 1\nshow");
        // 9363636 - 100 = 9363536: the 100 coins paid for card level 2 stay spent in the second
        // process.
        Assert.Contains("Menus/MainMenu/Content/Coins \"9363536\"", output);
        Assert.Contains("Cards/SkillButton/Name \"Sunder Lv 2\"", Play.Screen(output));
    }

    [Fact]
    public void ChineseSystemLanguageTakesTheChineseColumns()
    {
        var save = TitleAndMenusTests.Seeded(j =>
        {
            j["features"]["Skill"] = true;
            j["heroMgr"]["heroDatas"][0]["level"] = 2;
        });
        // The last argument sets GAME_LANGUAGE, which Play.Run otherwise sets to English; the
        // first show comes before GameStart so the title's sprite is captured, and tapping the
        // locked Hero2 raises the tip checked on the final screen.
        var output = Play.Run(save, "show\nclick GameStart\nwait 1\nclick Menus/MainMenu/Content/Heros/Hero2\n"
            + "click Menus/MainMenu/Content/SkillsButton\nwait 1\nshow", "Chinese");
        // These three are checked against the whole output, because the title and loading sprites
        // appear before the final screen.
        Assert.Contains("GameStart/TapStart [tap-start-cn]", output);
        Assert.Contains("Menus/LoadingMenu/Content/Loading [loading-cn]", output);
        Assert.Contains("Menus/MainMenu/Content/PlayButton/Text \"开始\"", output);
        var screen = Play.Screen(output);
        Assert.Contains("Tips/Text \"战士达到3级解锁猎人。\"", screen);
        Assert.Contains("Cards/SkillButton/Name \"破甲斩 1级\"", screen);
        // Only the start of the description is matched, up to its damage value.
        Assert.Contains("Cards/SkillButton/Description \"造成<color=green>18</color>点伤害", screen);
    }
}

/// <summary>
/// The rules of the player's data, on a fresh save in this process.
/// </summary>
[Collection("engine")]
public class DataRulesTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this is the first hero of that test's fresh
    /// world.
    /// </summary>
    readonly HeroInfo hero;
    /// <summary>
    /// A property rather than a field, so it always follows the current UserData.Instance,
    /// including one reloaded by Restart.
    /// </summary>
    ItemManager bag { get { return UserData.Instance.itemMgr; } }

    public DataRulesTests()
    {
        World.Start();
        hero = UserData.Instance.heroMgr.GetHero(1);
    }

    /// <summary>
    /// What a new process sees: the player read again from the save file.
    /// </summary>
    static UserData Restart()
    {
        // Clearing the private static "file" field makes the next Instance read load the player
        // from disk again.
        typeof(UserData).GetField("file", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return UserData.Instance;
    }

    [Fact]
    public void ExpPastTheLevelThresholdRaisesTheLevelKeepsTheRestAndIsSaved()
    {
        // Level 1 needs 25 exp, level 2 needs 75.
        hero.AddExp(30);
        Assert.Equal(2, hero.level);
        // 30 - 25 = 5 exp left over at level 2.
        Assert.Equal(5, hero.heroExp);
        Assert.Equal(14, hero.atk.IntValue);
        hero.AddExp(69);
        Assert.Equal(2, hero.level);
        // 5 + 69 = 74, one short of the 75 level 2 needs, so the level holds.
        Assert.Equal(74, hero.heroExp);
        hero.AddExp(200000);
        // 200000 more exp stops at level 20.
        Assert.Equal(20, hero.level);
        var saved = Restart().heroMgr.GetHero(1);
        Assert.Equal(20, saved.level);
        // The leftover exp is compared with the live hero rather than a fixed number.
        Assert.Equal(hero.heroExp, saved.heroExp);
    }

    [Fact]
    public void CardUpgradesTakeTheirMaterialsOrNothingWhenShortAndAreSaved()
    {
        var sunder = hero.cardinfos[0];
        // Power needs a Power Essence (201); level 2 costs 100 coins.
        Assert.False(sunder.Enhance(EnhanceType.power));
        bag.AddItem(201, 1);
        Assert.True(sunder.Enhance(EnhanceType.power));
        Assert.Equal(0, bag.GetCount(201));
        // Money is cut down to 99, one short of the 100 coins level 2 costs.
        UserData.Instance.ConsumeMoney(UserData.Instance.money - 99);
        Assert.False(sunder.PowerUp());
        Assert.Equal(1, sunder.level);
        // The failed PowerUp leaves both the level and the money as they were.
        Assert.Equal(99, UserData.Instance.money);
        // Coins are item 1 of the bag.
        bag.AddItem(1, 1);
        // One more coin makes 100, which the upgrade spends in full, leaving a count of 0.
        Assert.True(sunder.PowerUp());
        Assert.Equal(0, bag.GetCount(1));
        // Both the level from PowerUp and the power from Enhance survive the reload.
        var saved = Restart().heroMgr.heroDatas[0].cardDatas[0];
        Assert.Equal(2, saved.level);
        Assert.Equal(1, saved.power);
    }

    [Fact]
    public void RunesTakeOneSlotEachAndAPairOfASuitMakesASuit()
    {
        // The runes go into the bag first; equipping one takes it out of the bag.
        foreach (var id in new[] { 301, 302, 303, 305 })
        {
            bag.AddItem(id, 1);
        }
        // Victor runes 301 (slot 0), 302 (slot 1), 303 (slot 2); Glory rune 305 (slot 2).
        hero.EquipRune(ItemInfo.CreateItem(301, 1, 1));
        hero.EquipRune(ItemInfo.CreateItem(305, 1, 1));
        // 301 and 305 belong to different suits, so no suit forms.
        Assert.Empty(hero.runeSuits);
        Assert.Equal(14, hero.atk.IntValue);
        hero.EquipRune(ItemInfo.CreateItem(302, 1, 1));
        // 301 and 302 pair into suit 1 at level 1, and attack rises from 14 to 16.
        Assert.Equal("1:1", string.Join(",", hero.runeSuits.Select(s => s.id + ":" + s.level)));
        Assert.Equal(16, hero.atk.IntValue);
        Assert.Equal(0, bag.GetCount(302));
        hero.EquipRune(ItemInfo.CreateItem(303, 1, 1));
        // 303 takes slot 2 from 305, which goes back to the bag.
        Assert.Equal(1, bag.GetCount(305));
        Assert.Equal(new[] { 301, 302, 303 }, hero.runes.Select(r => r.id).OrderBy(i => i));
        Assert.Single(hero.runeSuits);
        hero.UnEquipRune(ItemInfo.CreateItem(302, 1, 1));
        hero.UnEquipRune(ItemInfo.CreateItem(303, 1, 1));
        // With only 301 left there is no pair, so the suit and its attack bonus are gone, and 302
        // is back in the bag.
        Assert.Empty(hero.runeSuits);
        Assert.Equal(14, hero.atk.IntValue);
        Assert.Equal(1, bag.GetCount(302));
        Assert.Equal(new[] { 301 }, Restart().heroMgr.heroDatas[0].runes);
    }
}
