/*
 * Drives the game by script on a save edited into a level-2 hero, then checks the text of each
 * `show` snapshot and, in places, the saved userdata file. LevelTwoHero starts a new save once,
 * quits, and rewrites its JSON by plain text replacement. ToSkills and ToRunes are script prefixes
 * that the tests' own commands follow. Each test indexes Play.Screens by the order of its `show`
 * commands.
 */
using System.IO;
using Xunit;

/// <summary>
/// J11 skills and upgrades, J12 runes, from the start on a saved level-2 hero (the main menu
/// shows the skills button on its first focus, the rune button on a later one).
/// </summary>
public class SkillsAndRunesTests
{
    const string ToSkills = "click GameStart\nwait 2\nclick Menus/MainMenu/Content/SkillsButton\nwait 1\n";
    /// <summary>
    /// ToRunes builds on ToSkills instead of clicking RuneButton straight after GameStart, because
    /// the trip into the skills menu and back is what brings the main menu its later focus.
    /// </summary>
    const string ToRunes = ToSkills + "click Menus/SkillsMenu/Content/BackButton\nwait 1\nclick Menus/MainMenu/Content/RuneButton\nwait 1\n";

    /// <summary>
    /// A level-2 hero with these items in the bag, the skill and rune tutorials done.
    /// </summary>
    static string LevelTwoHero(string items)
    {
        var save = Play.NewSave();
        // The single run that quits at once is what writes the first save, which the edits below
        // then rewrite.
        Play.Run(save, "quit");
        // Each Replace matches exact compact JSON text, so if the save's spacing or field order
        // differs, nothing changes and the hero silently stays level 1; items must itself be JSON
        // object text, "{}" for an empty bag.
        Play.EditSave(save, json => json.Replace("\"id\":1,\"level\":1", "\"id\":1,\"level\":2")
            .Replace("\"items\":{}", "\"items\":" + items)
            .Replace("\"guides\":{}", "\"guides\":{\"UnlockSkillsGuide\":2,\"UnlockRumeGuide\":2}"));
        return save;
    }

    [Fact]
    public void UpgradingACardTakesItsCoinsAndRaisesItsLevel()
    {
        // The first `show` comes while the upgrade menu is open over the skills menu, so
        // screens[0] holds both the coins and the upgrade's cost.
        var output = Play.Run(LevelTwoHero("{}"), ToSkills + @"
            click Menus/SkillsMenu/Content/Cards/SkillButton/Buttons/PowerUpSkillButton
            wait 1
            show
            click Menus/UpgradeSkillMenu/Content/ConfirmButton
            wait 1
            show");
        var menu = Play.Screens(output)[0];
        Assert.Contains("Menus/SkillsMenu/Content/Coins \"9363636\"", menu);
        Assert.Contains("Menus/UpgradeSkillMenu/Content/Name \"Sunder Lv 1\"", menu);
        Assert.Contains("Menus/UpgradeSkillMenu/Content/Materials/MaterialIcon/Quantity \"100\"", menu);
        Assert.Contains("Menus/UpgradeSkillMenu/Content/ConfirmButton/Text \"Upgrade\"", menu);
        var screen = Play.Screens(output)[1];
        // 9363636 − 100 = 9363536: the coins drop by exactly the 100 shown as the material
        // quantity.
        Assert.Contains("Menus/SkillsMenu/Content/Coins \"9363536\"", screen);
        Assert.Contains("Menus/SkillsMenu/Content/Cards/SkillButton/Name \"Sunder Lv 2\"", screen);
        // No further level-up below the hero's level: the menu closes.
        Assert.DoesNotContain("UpgradeSkillMenu", screen);
    }

    [Fact]
    public void AnEnhanceTakesItsEssenceAndNothingWhenTheEssenceIsShort()
    {
        // One essence of item 201; the first enhance uses it up, which is why the saved bag below
        // is empty.
        var save = LevelTwoHero("{\"201\":1}");
        var output = Play.Run(save, ToSkills + @"
            click Menus/SkillsMenu/Content/Cards/SkillButton/Buttons/PowerUpSkillButton(Clone)[1]
            wait 1
            show
            click Menus/UpgradeSkillMenu/Content/ConfirmButton
            wait 1
            click Menus/SkillsMenu/Content/Cards/SkillButton/Buttons/PowerUpSkillButton(Clone)[1]
            wait 1
            click Menus/UpgradeSkillMenu/Content/ConfirmButton
            wait 1
            show");
        var power = Play.Screens(output)[0];
        Assert.Contains("Materials/MaterialIcon/Sprite [icon-essence-power]", power);
        // The trailing newline makes the line end at "1/1", so a "(red)" marker after it would
        // fail the check.
        Assert.Contains("Materials/MaterialIcon/Quantity \"1/1\"\n", power);
        var screen = Play.Screens(output)[1];
        Assert.Contains("SkillButton/Description \"Deal <color=green>20</color> damage", screen);
        // Power is at its cap for this level: its button (btn-up-5) gives way to the next.
        Assert.Contains("Cards/SkillButton/Buttons/PowerUpSkillButton(Clone)[1] [btn-up-3]", screen);
        Assert.Contains("\"items\":{}", File.ReadAllText(Path.Combine(save, "userdata.bin")));
        // The draw-rate enhance wants an essence the bag lacks: it stays offered, nothing is taken.
        Assert.Contains("Materials/MaterialIcon/Sprite [icon-essence-luck]", screen);
        Assert.Contains("Materials/MaterialIcon/Quantity \"0/1\" (red)", screen);
        // The coins equal the starting amount, so neither enhance, the one done or the one
        // refused, took any coins.
        Assert.Contains("Menus/SkillsMenu/Content/Coins \"9363636\"", screen);
    }

    [Fact]
    public void ABagRuneEquipsAndAnEquippedOneComesOff()
    {
        // ToRunes ends with "wait 1\n", so the first `show` follows it directly.
        var output = Play.Run(LevelTwoHero("{\"302\":1}"), ToRunes + @"show
            click Menus/RuneMenu/Content/Bag/MenuIcon(Clone)
            wait 1
            show
            click Menus/RuneMenu/Content/Slots/Slot1/MenuIcon(Clone)
            wait 1
            show");
        var bag = Play.Screens(output)[0];
        Assert.Contains("Menus/RuneMenu/Content/Atk \"ATK 14\"", bag);
        Assert.Contains("Menus/RuneMenu/Content/Hp \"HP 120\"", bag);
        Assert.Contains("Menus/RuneMenu/Content/Bag/MenuIcon(Clone)/Content/Sprite [icon-rune-302]", bag);
        var worn = Play.Screens(output)[1];
        // Wearing rune 302 raises ATK from 14 to 16 and HP from 120 to 125; taking it off in the
        // third screen restores both.
        Assert.Contains("Menus/RuneMenu/Content/Atk \"ATK 16\"", worn);
        Assert.Contains("Menus/RuneMenu/Content/Hp \"HP 125\"", worn);
        Assert.Contains("Menus/RuneMenu/Content/Slots/Slot1/MenuIcon(Clone)/Content/Sprite [icon-rune-302]", worn);
        Assert.DoesNotContain("Bag/MenuIcon", worn);
        var off = Play.Screens(output)[2];
        Assert.Contains("Menus/RuneMenu/Content/Atk \"ATK 14\"", off);
        Assert.Contains("Menus/RuneMenu/Content/Hp \"HP 120\"", off);
        Assert.Contains("Menus/RuneMenu/Content/Bag/MenuIcon(Clone)/Content/Sprite [icon-rune-302]", off);
        // The check targets the Content child, so only the rune's contents must be gone from
        // Slot1.
        Assert.DoesNotContain("Slot1/MenuIcon(Clone)/Content", off);
    }

    [Fact]
    public void ARuneReplacesTheOneInItsSlotAndTwoOfASuitMakeASuit()
    {
        var save = LevelTwoHero("{\"301\":1,\"302\":1,\"303\":1,\"305\":1}");
        // The bag lists 301, 302, 303, 305; each tap on the first equips it.
        var output = Play.Run(save, ToRunes + @"click Menus/RuneMenu/Content/Bag/MenuIcon(Clone)[1]
            click Menus/RuneMenu/Content/Bag/MenuIcon(Clone)[1]
            click Menus/RuneMenu/Content/Bag/MenuIcon(Clone)[1]
            show
            click Menus/RuneMenu/Content/Bag/MenuIcon(Clone)[1]
            wait 1
            show");
        var three = Play.Screens(output)[0];
        Assert.Contains("Menus/RuneMenu/Content/Suits \"Victor: Critical rate +10%\"", three);
        Assert.Contains("Slot2/MenuIcon(Clone)/Content/Sprite [icon-rune-303]", three);
        // With 301, 302 and 303 worn, ATK is 21; after 305 replaces 303 it is 18.
        Assert.Contains("Menus/RuneMenu/Content/Atk \"ATK 21\"", three);
        // 305 (Glory, slot 2) sends 303 back to the bag.
        var swapped = Play.Screens(output)[1];
        Assert.Contains("Slot2/MenuIcon(Clone)/Content/Sprite [icon-rune-305]", swapped);
        Assert.Contains("Menus/RuneMenu/Content/Bag/MenuIcon(Clone)[1]/Content/Sprite [icon-rune-303]", swapped);
        Assert.Contains("Menus/RuneMenu/Content/Atk \"ATK 18\"", swapped);
        Assert.Contains("Menus/RuneMenu/Content/Hp \"HP 135\"", swapped);
        var saved = File.ReadAllText(Path.Combine(save, "userdata.bin"));
        // The saved file records the swap: 305 sits in the worn list and 303 is back in the bag
        // with a count of 1.
        Assert.Contains("\"runes\":[301,302,305]", saved);
        Assert.Contains("\"items\":{\"303\":1}", saved);
    }
}
