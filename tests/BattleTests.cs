/*
 * Drives the game end to end. Each test builds a save directory from a fresh one and starts the
 * game as a separate process through Player. It sends text commands (click a scene path, wait some
 * seconds, show), and show answers with a screen dump: one line per object, its path followed by
 * what it shows, such as a frame in brackets or a quoted text. Tests assert on substrings and
 * regex matches in those dumps, and assert on the save's userdata.bin and store.json only after
 * the Player is disposed and the process has exited. Player.PlayUntil takes the turns a test does
 * not care about, choosing cards from the dumped hand until a wanted screen appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The battle as a player goes through it from the start: the level map, the prepare menu, a
/// stage's rounds with a card duel each turn, items, the shop round, settings, and the dialogs at
/// the end. The saves have their tutorials done.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Paths as the show dump prints them; a name that repeats under one parent takes an index such
    /// as [1], which the tests add after Map, Rows and Goods.
    /// </summary>
    const string Map = "Menus/LevelsMenu2/Content/Map/Grid/Node(Clone)", Prep = "Menus/PrepareMenu/Content/";
    const string Rows = Prep + "Items/Grid/PrepareItem(Clone)", Shop = "Menus/BattleShopMenu/Content/";
    const string Goods = Shop + "Goods/Grid/PrepareItem(Clone)", G = "Menus/Game/", Board = G + "Board/", Win = "Menus/WinDialog/Content/";
    const string Up = G + "Anchor_Up/", Slot = G + "Items/Slot", Main = "Menus/MainMenu/Content/", Set = "Menus/GameSetting/Content/";
    /// <summary>
    /// Stage goes from the title to the open level map; Stage1 then opens stage 1's prepare menu,
    /// and Stage3Start opens stage 3's and presses its Start. Each command ends with a newline, so
    /// these strings can be joined directly.
    /// </summary>
    const string Stage = "click GameStart\nwait 2\nclick Menus/MainMenu/Content/PlayButton\nwait 3\n";
    const string Start = "click " + Prep + "StartButton\n", Lose = "Menus/LoseDialog/Content/Buttons/";
    const string Stage1 = Stage + "click " + Map + "[1]\nwait 1\n", Stage3Start = Stage + "click " + Map + "[3]\nwait 1\n" + Start;

    /// <summary>
    /// Runs a fresh save once through the game so that it is written out, then sets every guide in
    /// the list to 2 before applying edit, so edit sees the already rewritten JSON.
    /// </summary>
    static string Save(Func<string, string> edit = null)
    {
        var save = Play.NewSave();
        Play.Run(save, "quit");
        // The guides pattern stops at the first closing brace, so it expects that object to hold
        // no nested one.
        Play.EditSave(save, json => (edit ?? (j => j))(Regex.Replace(json, "\"guides\":\\{[^}]*\\}",
            "\"guides\":{\"NewGameGuide\":2,\"FirstBattleGuide\":2,\"ComboGuide\":2,\"UseItemGuide\":2,\"FeatureGuide\":2}")));
        return save;
    }

    /// <summary>
    /// Stage 3 open (it costs a ticket and has a merchant), the hero at that level, hero 2 unlocked.
    /// </summary>
    static string Stage3(int level = 5, string items = "{}")
    {
        // Each Replace needs its exact text in the fresh save, including an empty items object; a
        // pattern that is not found leaves the JSON unchanged without an error. Every occurrence
        // of the unlock pattern is changed, not only the first.
        return Save(json => json.Replace("\"sceneDatas\":[", "\"sceneDatas\":[{\"id\":1003,\"cleared1\":true},").Replace("\"items\":{}", "\"items\":" + items)
            .Replace("{\"id\":1,\"level\":1,", "{\"id\":1,\"level\":" + level + ",").Replace("\"exp\":0,\"unlocked\":false", "\"exp\":0,\"unlocked\":true"));
    }

    /// <summary>
    /// With set, store.json is overwritten before it is read back; callers write only while no
    /// Player is running, so the game reads the new currencies when it starts.
    /// </summary>
    static string Store(string save, string set = null)
    {
        var file = Path.Combine(save, "store.json");
        if (set != null) File.WriteAllText(file, set);
        return File.ReadAllText(file);
    }

    /// <summary>
    /// The items object of userdata.bin, read as text; it maps item ids to counts, as in "101":2.
    /// </summary>
    static string Bag(string save) { return Regex.Match(File.ReadAllText(Path.Combine(save, "userdata.bin")), "\"items\":\\{[^}]*\\}").Value; }

    static void Shows(string screen, params string[] parts) { foreach (var part in parts) Assert.Contains(part, screen); }

    // How many objects of this path (a repeated name takes an index) the screen shows.
    static int Count(string screen, string path)
    {
        // Matches the path at a line start, with an optional [n], only when a / or a space
        // follows, so a longer sibling name is not counted; Distinct folds an object's own line
        // and its children's lines into one. Example: X/Item(Clone)[2] [icon] and
        // X/Item(Clone)[2]/Sprite count once, X/Item(Clone)[3]/Sprite once more, giving 2.
        return Regex.Matches(screen, "^" + Regex.Escape(path) + "(\\[\\d+\\])?(?=[/ ])", RegexOptions.Multiline).Select(m => m.Value).Distinct().Count();
    }

    [Fact]
    public void TheMapOpensAStagesPrepareMenuWhoseStartBuysTheChosenItemsAndStartsTheBattle()
    {
        var save = Save();
        using (var p = new Player(save))
        {
            p.Do(Stage);
            // The hero runs off behind the dark cover and the map opens, its stages as the save has them.
            Shows(p.Show(), Main + "BonePos/Warrior bone Warrior playing run01", "Menus/DarkMenu/Content/Dark",
                Map + "[1] [map-node-cleared]", Map + "[3] [map-node-locked]");
            // Stage 3 is still locked in this save, so clicking it must not open a prepare menu.
            p.Do("click " + Map + "[3]\nwait 1");
            Assert.DoesNotContain(Prep, p.Show());
            p.Do("click Menus/LevelsMenu2/Content/BackButton\nwait 1");
            var screen = p.Show();
            Assert.DoesNotContain("Menus/LevelsMenu2", screen);
            Assert.DoesNotContain("Menus/DarkMenu", screen);

            p.Do("click Menus/MainMenu/Content/PlayButton\nwait 3\nclick " + Map + "[1]\nwait 1\nclick " + Rows + "[1]");
            screen = p.Show();
            Shows(screen, Prep + "Title \"Stage 1\"", Rows + "[1]/Name \"Healing Potion\"", Rows + "[1]/Coins/Text \"100\"", Rows + "[1]/Check [check]");
            Assert.DoesNotContain(Rows + "[2]/Check", screen);
            // Stage 1 costs no ticket, so its prepare menu has no ticket line.
            Assert.DoesNotContain(Prep + "Ticket", screen);

            // Start buys the ticked potion, which appears in item slot 0 once the battle has
            // begun.
            p.Do(Start + "wait 1");
            screen = p.Show();
            Assert.DoesNotContain(Prep, screen);
            Shows(screen, Up + "Round \"1\"", Up + "HeadGrids/Head(Clone)[4] [battle-ico-boss]",
                G + "Hero/BonePos/Warrior bone Warrior playing run01", G + "Hero/Hud/Hp \"110\"", Slot + "0/GameItem(Clone)/Sprite [icon-potion]");
            Assert.Matches("Target/Content/Body\\(Clone\\)/BonePos/(Goblin|Wolf) bone", screen);
        }
        // Read after the game has exited: the 100-coin potion comes off the fresh save's 9363636
        // coins, the amount the win test implies by reaching 9363706 after 70 coins won.
        Assert.Contains("\"currency_coins\":9363536,", Store(save));
    }

    [Fact]
    public void OwnedItemsComeFromTheBagAndAStageWithATicketCostTakesATicketOrRefuses()
    {
        // Hero at level 5 with two of item 101, which row 1 shows as owned; the store then leaves
        // 50 coins and no tickets.
        var save = Stage3(5, "{\"101\":2}");
        Store(save, "{\"currency_coins\":50,\"currency_gems\":0,\"currency_tickets\":0}");
        // Ticks row 1 on stage 3's prepare menu; only the second run uses it.
        var enter = "click " + Map + "[3]\nwait 1\nclick " + Rows + "[1]";
        using (var p = new Player(save))
        {
            p.Do(Stage);
            // Open but not yet won, the stage shows its own image.
            Assert.Contains(Map + "[3] [map-node-3]", p.Show());
            p.Do(Stage3Start);
            Shows(p.Show(), Prep + "Ticket \"x 1\"", Rows + "[1]/Own/Text \"X 2\"", Rows + "[2]/Name \"Great Potion\"", Rows + "[2]/Diamonds/Text \"5\"");
            // The tip comes after the one about tickets.
            p.Do("click " + Rows + "[4]\n" + Start + "wait 2");
            // Row 4 costs more than the 50 coins in the store, so this Start is refused for coins
            // as well as for the ticket.
            Assert.Contains("Tips/Text \"Not enough coins\"", p.Show());
            // Unticking row 4 leaves only the missing ticket to refuse Start, and the prepare menu
            // stays open.
            p.Do("click " + Rows + "[4]\nwait 3\n" + Start);
            Shows(p.Show(), "Tips/Text \"Not enough tickets\"", Prep + "StartButton");
        }
        // Nothing was bought, so both potions are still in the bag.
        Assert.Contains("\"101\":2", Bag(save));

        // One ticket now; the second run enters with row 1 ticked and starts.
        Store(save, "{\"currency_coins\":50,\"currency_gems\":0,\"currency_tickets\":1}");
        using (var p = new Player(save))
        {
            p.Do(Stage + enter + "\n" + Start + "wait 1");
            Assert.Contains(Slot + "0/GameItem(Clone)/Sprite [icon-potion]", p.Show());
        }
        // The ticket is spent and the potion comes from the bag, so the 50 coins stay: tickets go
        // from 1 to 0 and item 101 from 2 to 1.
        Assert.Contains("{\"currency_coins\":50,\"currency_gems\":0,\"currency_tickets\":0}", Store(save));
        Assert.Contains("\"101\":1", Bag(save));
    }

    [Fact]
    public void AStageIsWonRoundByRoundAndTheWinDialogShowsTheRewardsThenTheMenusReturn()
    {
        var save = Save();
        using (var p = new Player(save))
        {
            p.Do(Stage1 + Start);
            // Plays green cards, PlayUntil's default, until the win dialog's OK button is on
            // screen.
            p.PlayUntil(Win + "OKButton");
            // Distinct keeps the order of first appearance, so the Equal below also checks that
            // the rounds came 1, 2, 3 with none skipped.
            var rounds = p.Screens.Select(s => Play.Line(s, Up + "Round")).Where(l => l != null).Distinct();
            Assert.Equal(new[] { "1", "2", "3" }.Select(n => Up + "Round \"" + n + "\""), rounds);
            Assert.Contains(p.Screens, s => s.Contains(G + "BossComing/Text \"BOSS\"") && s.Contains("Round \"3\""));
            // Each kill heals the hero a little.
            Assert.Contains(p.Screens, s => s.Contains("New Game Object/heal(Clone)"));

            p.Do("wait 1");
            var screen = p.Show();
            // Two monsters (10 coins, 5 exp each) and the boss (50 coins, 15 exp) at level 1.
            Shows(screen, Win + "Coins \"70\"", Up + "Coins \"70\"", Win + "Exp \"25\"", Win + "Level \"1 > 2\"", Win + "Atk \"12 > 14\"",
                Win + "Hp \"110 > 120\"", Win + "Def \"4 > 5\"", Win + "LevelUp [txt-level-up]");
            Assert.Equal(Play.Line(screen, Up + "Drops/Number"), Up + "Drops/Number \"" + Count(screen, Win + "Drops/Grid/Item(Clone)") + "\"");

            p.Do("click " + Win + "OKButton\nwait 1");
            screen = p.Show();
            Assert.DoesNotContain(G, screen);
            Assert.DoesNotContain(Win, screen);
            // The stage's first win also gives its 10 gems.
            Shows(screen, Main + "Level \" Lv 2\"", Main + "Coins \"9363706\"", Main + "Diamonds \"363646\"");
        }
        // Read after exit: stage 1's entry, id 1001, is saved as cleared with its first reward
        // taken.
        Assert.Contains("{\"id\":1001,\"cleared1\":true,\"cleared2\":true,\"firstReward\":true}", File.ReadAllText(Path.Combine(save, "userdata.bin")));
    }

    [Fact]
    public void ALostStageShowsTheLoseDialogWhoseRetryRestartsOrWhoseBackLeaves()
    {
        using (var p = new Player(Save()))
        {
            // The potion ticked in row 1 is carried in; after the retry slot 0 is empty, so a
            // retry does not give it back.
            p.Do(Stage1 + "click " + Rows + "[1]\n" + Start);
            // With defend, each turn turns the selector blue and plays one blue card, until the
            // lose dialog's Back button shows.
            Shows(p.PlayUntil(Lose + "BackButton", defend: true), "Menus/LoseDialog/Content/LostTitle/Text \"Defeat\"", G + "Hero/Hud/Hp \"0\"", Lose + "RetryButton");

            p.Do("wait 3\nclick " + Lose + "RetryButton\nwait 1");
            var screen = p.Show();
            Assert.DoesNotContain("Menus/LoseDialog", screen);
            Assert.DoesNotContain(Slot + "0/GameItem", screen);
            Shows(screen, Up + "Round \"1\"", G + "Hero/Hud/Hp \"110\"", G + "Hero/Shadow");
        }

        // A stage with a ticket cost offers no retry.
        var save = Stage3(1);
        using (var p = new Player(save))
        {
            p.Do(Stage3Start);
            Assert.DoesNotContain("RetryButton", p.PlayUntil(Lose + "BackButton", defend: true));
            p.Do("wait 3\nclick " + Lose + "BackButton\nwait 1");
            var screen = p.Show();
            Assert.DoesNotContain(G, screen);
            Assert.Contains(Main + "PlayButton", screen);
        }
        // Read after exit: the ticket spent to enter is not returned on a loss, leaving 4 of the
        // fresh save's 5.
        Assert.Contains("\"currency_tickets\":4", Store(save));
    }

    [Fact]
    public void EachTurnDealsTheHandsThePlayerPicksWithinTheRulesAndTheFightButtonStartsTheDuel()
    {
        using (var p = new Player(Save()))
        {
            p.Do(Stage1 + Start);
            // Stops at the first turn, when the hand is dealt and the selector is in its green
            // mode.
            var screen = p.PlayUntil(Board + "ModeSelector/Green [mode-green]");
            var hand = Player.Hand(screen);
            Assert.Equal(5, hand.Count);
            Assert.Equal(5, Regex.Matches(screen, "CM2/Center/Card\\(Clone\\)\\[\\d\\]/Back \\[card-back\\]").Count);
            Assert.DoesNotContain(Board + "FightButton", screen);

            // card5 is the green frame; green[1] below needs the dealt hand to hold at least two
            // of them.
            var green = hand.FindAll(c => c.Frame == "card5");
            var others = hand.FindAll(c => c.Frame != "card5");
            p.Do("click " + green[0].Path);
            screen = p.Show();
            Shows(screen, green[0].Path + "/Select [card-selected]", Board + "FightButton [btn-fight]");
            // Once a green card is picked the other frames are masked, and clicking them selects
            // nothing.
            Shows(screen, others.Select(c => c.Path + "/Mask").ToArray());
            Assert.DoesNotContain(green[1].Path + "/Mask", screen);
            others.ForEach(c => p.Do("click " + c.Path));
            Assert.Equal(new[] { green[0].Path }, Regex.Matches(p.Show(), "^(.*)/Select ", RegexOptions.Multiline).Select(m => m.Groups[1].Value));

            // The mode selector turns the standard cards blue (the hero's Defend) and back.
            p.Do("click " + Board + "ModeSelector");
            Shows(p.Show(), Board + "ModeSelector/Blue [mode-blue]", green[1].Path + "/Front/Bg [card4]", green[1].Path + "/Front/Name \"Defend\"");
            p.Do("click " + Board + "ModeSelector");
            Assert.Contains(green[1].Path + "/Front/Name \"Slash\"", p.Show());

            p.Do("click " + green[1].Path + "\nclick " + Board + "FightButton");
            string weight = null;
            // The weight appears only once the duel has begun, so it is polled in 0.1 s steps for
            // up to 40 tries; these polls skip Show and stay out of Screens. Example: picked
            // weights 3 and 4 must give CM1/Weight "7".
            for (int i = 0; i < 40 && weight == null; i++) weight = Play.Line(screen = Play.Screen(p.Do("wait 0.1\nshow")), Board + "CM1/Weight");
            Assert.Equal(Board + "CM1/Weight \"" + (green[0].Weight + green[1].Weight) + "\"", weight);
            Assert.Equal(2, Count(screen, Board + "CM1/Field/Card(Clone)"));
            // Two cards went to the field, so 5 − 2 = 3 stay in the hand.
            Assert.Equal(3, Player.Hand(screen).Count);
            Assert.DoesNotContain(Board + "ModeSelector", screen);

            // The next turn fills the hand again.
            p.Do("wait 6");
            screen = p.PlayUntil(Board + "ModeSelector/Green");
            Assert.Equal(5, Player.Hand(screen).Count);
            Assert.DoesNotContain(Board + "CM1/Field", screen);
        }
    }

    [Fact]
    public void ACarriedItemIsUsedFromItsSlotAndAnUnusedOneGoesBackToTheBagAfterAWin()
    {
        var save = Save();
        using (var p = new Player(save))
        {
            // Ticks rows 1 and 2, so slot 0 holds the potion and slot 1 the item with the eye
            // icon.
            p.Do(Stage1 + "click " + Rows + "[1]\nclick " + Rows + "[2]\n" + Start + "wait 1");
            // Before the first turn no item can be used.
            p.Do("click " + Slot + "1\nwait 1");
            Assert.Contains(Slot + "1/GameItem(Clone)/Sprite [icon-eye]", p.Show());

            p.PlayUntil(Board + "ModeSelector/Green");
            // After the first turn the click uses the item: it moves to Present and, two seconds
            // later, leaves slot 1, while the potion in slot 0 stays.
            p.Do("click " + Slot + "1\nwait 0.2");
            Assert.Contains(Slot + "1/GameItem(Clone)/Present [icon-eye]", p.Show());
            p.Do("wait 2");
            var screen = p.Show();
            Assert.DoesNotContain(Slot + "1/GameItem", screen);
            Assert.Contains(Slot + "0/GameItem(Clone)/Sprite [icon-potion]", screen);

            // The Eye of Truth shows the enemy's cards dealt from then on.
            p.PlayUntil(Win + "OKButton");
            Assert.Contains(p.Screens, s => Regex.IsMatch(s, "CM2/Center/Card\\(Clone\\)(\\[\\d\\])?/Front/Weight"));
            p.Do("wait 1");
            screen = p.Show();
            var potions = Regex.Matches(screen, "Drops/Grid/Item\\(Clone\\)(\\[\\d+\\])? \\[icon-potion\\]").Count;
            // The carried but unused potion returns to the bag together with every potion dropped:
            // with 2 dropped the bag must hold "101":3, and no item 104 is in it.
            Assert.Contains("\"101\":" + (1 + potions), Bag(save));
            Assert.DoesNotContain("\"104\"", Bag(save));
        }
    }

    [Fact]
    public void TheMerchantsRoundSellsTheSelectionForCoinsAndGemsOrIsFought()
    {
        // Default level 5, an empty bag, and the store as the fresh save has it.
        var save = Stage3();
        using (var p = new Player(save))
        {
            p.Do(Stage3Start);
            p.PlayUntil(Shop + "BuyButton");
            // The menu's first entry comes with its Start, in the next frame.
            p.Do("wait 0.1");
            var screen = p.Show();
            Shows(screen, Up + "Round \"3\"", "Body(Clone)/BonePos/Merchant bone Merchant", Goods + "[1]/Coins/Text \"100\"",
                Goods + "[2]/Name \"Great Potion\"", Goods + "[2]/Diamonds/Text \"5\"");
            Assert.DoesNotContain(Board + "ModeSelector", screen);
            // The drop count before buying, to check that the two goods join it.
            var drops = int.Parse(Regex.Match(screen, "Drops/Number \"(\\d+)\"").Groups[1].Value);

            p.Do("click " + Goods + "[1]\nclick " + Goods + "[2]");
            // Good 1 costs 100 coins and good 2 costs 5 gems, so the totals read 100 and 5.
            Shows(p.Show(), Goods + "[2]/Check [check]", Shop + "Selected/Grid/Item(Clone)[2] [icon-potion2]", Shop + "Money \"100\"", Shop + "Diamond \"5\"");
            p.Do("click " + Shop + "BuyButton\nwait 0.3");
            // The goods fly to the drops.
            Assert.Matches("\nGameItem\\(Clone\\)(\\[\\d\\])?/Sprite \\[icon-potion2\\]", p.Show());
            p.Do("wait 3");
            screen = p.Show();
            Assert.DoesNotContain(Shop, screen);
            // The bought goods raise the drop count by two, and the battle moves on to round 4.
            Shows(screen, Up + "Drops/Number \"" + (drops + 2) + "\"", Up + "Round \"4\"");
        }
        // Read after exit: 100 coins and 5 gems are spent from 9363636 and 363636, and one of the
        // 5 tickets for the stage.
        Assert.Contains("{\"currency_coins\":9363536,\"currency_gems\":363631,\"currency_tickets\":4}", Store(save));

        // Without gems the selection is refused; attacking the merchant starts a board.
        Store(save, "{\"currency_coins\":9363536,\"currency_gems\":0,\"currency_tickets\":4}");
        using (var p = new Player(save))
        {
            p.Do(Stage3Start);
            p.PlayUntil(Shop + "FightButton");
            // Only good 2, which costs gems, is ticked.
            p.Do("wait 0.1\nclick " + Goods + "[2]\nclick " + Shop + "BuyButton");
            Shows(p.Show(), "Tips/Text \"Not enough gems\"", Shop + "Diamond \"5\"");
            p.Do("click " + Shop + "FightButton\nwait 1");
            Shows(p.PlayUntil(Board + "ModeSelector/Green"), Up + "Round \"3\"", "bone Merchant");
        }
        // Refused and then fought, the shop spent nothing: coins stay at 9363536 and gems at 0.
        Assert.Contains("{\"currency_coins\":9363536,\"currency_gems\":0,", Store(save));
    }

    [Fact]
    public void SettingsPauseTheBattleResumeItOrLeaveItAfterAskingWhetherTo()
    {
        using (var p = new Player(Save()))
        {
            p.Do(Stage1 + Start + "wait 1\nclick " + Up + "SettingButton\nwait 10");
            var screen = p.Show();
            // Time stands still: the hero is still running to the first enemy.
            Shows(screen, Set + "ResumeButton", G + "Hero/BonePos/Warrior bone Warrior playing run01");
            Assert.DoesNotContain(Board + "CM1/Center", screen);

            // Once resumed, ten seconds reach the first turn.
            p.Do("click Menus/GameSetting/Content/ResumeButton\nwait 10");
            screen = p.Show();
            Assert.DoesNotContain("Menus/GameSetting", screen);
            Assert.Contains(Board + "ModeSelector/Green", screen);

            p.Do("click " + Up + "SettingButton\nwait 1\nclick Menus/GameSetting/Content/LeaveButton\nwait 1");
            Assert.Contains("Menus/NormalDialog/Content/Description \"Leave the dungeon? This stage's rewards will be lost.\"", p.Show());
            // Button2 cancels and leaves the settings open; Button1 below confirms leaving.
            p.Do("click Menus/NormalDialog/Content/Button2\nwait 1");
            screen = p.Show();
            Assert.DoesNotContain("Menus/NormalDialog", screen);
            Assert.Contains(Set + "LeaveButton", screen);

            p.Do("click Menus/GameSetting/Content/LeaveButton\nwait 1\nclick Menus/NormalDialog/Content/Button1\nwait 1");
            screen = p.Show();
            Assert.DoesNotContain("Menus/Game", screen);
            Assert.Contains(Main + "PlayButton", screen);
            p.Do("click Menus/MainMenu/Content/PlayButton\nwait 3");
            Assert.Contains(Map + "[1]", p.Show());
            // The selector left up mid-choice is gone while the hero runs in to the next battle.
            p.Do("click " + Map + "[1]\nwait 1\n" + Start + "wait 1");
            Assert.DoesNotContain(Board + "ModeSelector", p.Show());
        }
    }

    [Fact]
    public void TheBossWarningIsInTheSystemLanguage()
    {
        // The second argument reaches the game as GAME_LANGUAGE.
        using (var p = new Player(Save(json => json.Replace("{\"id\":1,\"level\":1,", "{\"id\":1,\"level\":20,")), "Chinese"))
        {
            p.Do(Stage1 + Start);
            Assert.Contains(G + "BossComing/Text \"首领\"", p.PlayUntil(G + "BossComing/Text"));
        }
    }

    [Fact]
    public void AWonDuelPlaysItsAnimationShakesTheCameraAndShowsTheDamageDone()
    {
        // A level-20 hero outlives the turns it may take to win a duel with a green card.
        using (var p = new Player(Save(json => json.Replace("{\"id\":1,\"level\":1,", "{\"id\":1,\"level\":20,"))))
        {
            p.Do(Stage1 + Start);
            // The enemy's hp is the text between the first pair of quotes on its Hud line: Hp "40"
            // gives 40.
            Func<string, int> hp = s => int.Parse(Play.Line(s, G + "Target/Content/Body(Clone)/Hud/Hp").Split('"')[1]);
            var screen = p.PlayUntil(Board + "ModeSelector/Green");
            int before, drop;
            do
            {
                before = hp(screen);
                // Short steps put many screens into Screens, which the animation checks below
                // search, and only the heaviest green card is played each turn.
                screen = p.PlayUntil(s => hp(s) != before, step: "wait 0.034", most: 1);
                // A drop counts only when it is positive and a physic or critical number with the
                // same amount is on screen: hp going from 40 to 28 needs "12".
                drop = before - hp(screen);
                // A special card's effect (no green card in hand) is not the duel's blow: play on.
            } while (drop <= 0 || !Regex.IsMatch(screen, "New Game Object/(physic|critical)\\(Clone\\) \"" + drop + "\""));
            Assert.Contains(p.Screens, s => s.Contains("attack01(Clone)/bone_attack01/Effect [fx-bone_attack01]"));
            Assert.Contains(p.Screens, s => s.Contains("attack01(Clone)/hit_shake/Effect [fx-hit_shake]"));
            Assert.Contains(p.Screens, s => s.Contains(G + "Hero/BonePos/Warrior bone Warrior playing attack01"));
            // The shake is checked in the log the game prints, which every Do gathers into Output.
            Assert.Contains("[log] Shake Camera", p.Output.ToString());
        }
    }
}

/// <summary>
/// The start in a process of its own, played as a player looks at the screen: each command's
/// answer is read before the next one is chosen.
/// </summary>
sealed class Player : IDisposable
{
    /// <summary>
    /// The game process; its standard input takes commands and its standard output gives their
    /// answers.
    /// </summary>
    readonly Process process;
    /// <summary>
    /// Every answer Do has read, in order.
    /// </summary>
    public readonly StringBuilder Output = new StringBuilder();
    /// <summary>
    /// Every screen Show has taken, for checks on what appeared at any time during play.
    /// </summary>
    public readonly List<string> Screens = new List<string>();

    public Player(string save, string language = "English")
    {
        // Runs the game's own assembly under dotnet with the save directory as its working
        // directory; the three variables point the game at the save, set its language, and give it
        // Play.NoTimeServer as its time server.
        var start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = save,
        };
        start.Environment["GAME_SAVE_DIR"] = save;
        start.Environment["GAME_LANGUAGE"] = language;
        start.Environment["GAME_TIME_SERVER"] = Play.NoTimeServer;
        process = Process.Start(start);
        // Standard error is read to its end in the background so that a full pipe cannot stall the
        // game; its text is not used.
        process.StandardError.ReadToEndAsync();
    }

    public string Do(string commands)
    {
        // The trailing wait 0 is a marker: its echo "> wait 0" ends the read, so the answer holds
        // everything the commands printed. Commands that held their own wait 0 line would end the
        // read early and leave the rest for the next Do.
        process.StandardInput.Write(commands + "\nwait 0\n");
        process.StandardInput.Flush();
        var answer = new StringBuilder();
        // A null line means the game's output has ended, which also stops the read.
        for (var line = process.StandardOutput.ReadLine(); line != null && line != "> wait 0"; line = process.StandardOutput.ReadLine()) answer.Append(line).Append('\n');
        Output.Append(answer);
        return answer.ToString();
    }

    public string Show()
    {
        // Play.Screen picks the screen dump out of the answer to show.
        var screen = Play.Screen(Do("show"));
        Screens.Add(screen);
        return screen;
    }

    /// <summary>
    /// The hero's hand as the screen shows it.
    /// </summary>
    public static List<(string Path, string Frame, int Weight)> Hand(string screen)
    {
        // Each card in CM1/Center is found by its Bg frame (card4, card5 and so on); its weight is
        // a one-digit numbers_d frame looked up under the same path, and a card without one gets
        // 0, because "0" + "" parses as 0.
        return Regex.Matches(screen, @"^(Menus/Game/Board/CM1/Center/Card\(Clone\)(?:\[\d\])?)/Front/Bg \[(card\d)\]", RegexOptions.Multiline)
            .Select(m => (m.Groups[1].Value, m.Groups[2].Value,
                int.Parse("0" + Regex.Match(screen, Regex.Escape(m.Groups[1].Value) + @"/Front/Weight \[numbers_(\d)\]").Groups[1].Value))).ToList();
    }

    public string PlayUntil(string waitFor, bool defend = false)
    {
        return PlayUntil(s => s.Contains(waitFor), defend);
    }

    /// <summary>
    /// Plays turns until the screen shows what is waited for. At each choice the player taps the
    /// heaviest green cards, `most` of them (a special card when there is no green one) or,
    /// defending, turns the mode selector to blue and taps one blue card; then the fight button.
    /// </summary>
    public string PlayUntil(Func<string, bool> done, bool defend = false, string step = "wait 0.5", int most = 3)
    {
        // At most 2000 screens: with the default 0.5 s step that is about 1000 s of game time
        // before it gives up.
        for (int i = 0; i < 2000; i++)
        {
            var screen = Show();
            // done is checked before any move, so a screen that already matches ends the play
            // without one.
            if (done(screen))
            {
                return screen;
            }
            // Moves are made only on screens that show the mode selector.
            if (screen.Contains("Menus/Game/Board/ModeSelector/"))
            {
                // Switching to blue needs a fresh screen, since the cards' frames change to card4.
                if (defend && screen.Contains("ModeSelector/Green"))
                {
                    Do("click Menus/Game/Board/ModeSelector");
                    screen = Show();
                }
                var hand = Hand(screen);
                // Defending takes the first card4 card, or none if there is none, so that only
                // Fight is clicked. Attacking takes up to most card5 cards, heaviest first, or
                // else the first card of the hand. Example: green weights 2, 5 and 3 with most 3
                // click 5, 3, 2.
                var chosen = defend ? hand.Where(c => c.Frame == "card4").Take(1)
                    : hand.Any(c => c.Frame == "card5") ? hand.Where(c => c.Frame == "card5").OrderByDescending(c => c.Weight).Take(most) : hand.Take(1);
                Do(string.Concat(chosen.Select(c => "click " + c.Path + "\n")) + "click Menus/Game/Board/FightButton");
            }
            // The step runs after every screen, with a move or without one, so game time always
            // advances.
            Do(step);
        }
        throw new Exception("never shown");
    }

    public void Dispose()
    {
        // Closing input ends the game's commands; the rest of its output is read so that it cannot
        // block on a full pipe before exiting, and the wait lets the save files be read by the
        // checks that follow.
        process.StandardInput.Close();
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        process.Dispose();
    }
}
