/*
 * Tests the title screen, the main menu's heroes and unlock steps, the quit dialog and which menu
 * takes input, plus two demo scenes. Seeded builds a save by a first start and quit, parses it as
 * JSON, marks the listed guides with 2 and applies an optional edit before writing it back. Most
 * tests run a script through Play.Run and read the snapshots of its `show` commands in order.
 * DemoScenesTests instead resets the engine per test and runs commands in this process through
 * Program.Run, so it reads transforms directly. The "engine" xUnit collection keeps its tests from
 * running in parallel with one another.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SmoothMoves;
using UnityEngine;
using Xunit;

public class TitleAndMenusTests
{
    /// <summary>
    /// A player as earlier play leaves one: the save made by a first start, its tutorials done (a
    /// new save's tutorial lays a collider over the main menu), then the given edits.
    /// </summary>
    public static string Seeded(Action<JObject> edit = null)
    {
        var save = Play.NewSave();
        Play.Run(save, "quit");
        Play.EditSave(save, text =>
        {
            // Parsing with JObject lets edits reach nested paths such as heroMgr.heroDatas[0]
            // without depending on the save's exact text.
            var json = JObject.Parse(text);
            foreach (var guide in new[] { "NewGameGuide", "UnlockSkillsGuide", "UnlockRumeGuide", "UnlockShopGuide", "FeatureGuide",
                "EnterSkillGuide", "FirstBattleGuide", "ComboGuide", "UseItemGuide" })
            {
                // The indexer assumes the first start wrote a "guides" object; if it were missing,
                // json["guides"] would be null and this line would throw.
                json["guides"][guide] = 2;
            }
            // The edit runs after the guides are set, so it can override any of them.
            if (edit != null)
            {
                edit(json);
            }
            return json.ToString();
        });
        return save;
    }


    [Fact]
    public void TitleBlinksThenATapShowsTheMainMenu()
    {
        var save = Play.NewSave();
        var output = Play.Run(save, "show\nwait 1\nshow\nclick GameStart\nshow");
        // The output echoes commands after "> ", so cutting at the first "> wait" leaves only the
        // first snapshot.
        var first = output.Substring(0, output.IndexOf("> wait"));
        Assert.Contains("GameStart/TapStart [tap-start]", first);
        // The second snapshot, the last before the click, carries an alpha marker, showing the
        // blink mid-fade.
        Assert.Contains("GameStart/TapStart [tap-start] (alpha", Play.Screen(output.Substring(0, output.IndexOf("> click"))));
        var screen = Play.Screen(output);
        Assert.DoesNotContain("GameStart", screen);
        Assert.Contains("Menus/MainMenu/Content/Coins \"9363636\"", screen);
    }

    [Fact]
    public void MainMenuShowsTheSavedHeroAndALockedHeroTellsHowToUnlockIt()
    {
        // Clicking the locked Hero2 shows the unlock tip but leaves the checkmark on Hero1.
        var screen = Play.Screen(Play.Run(Seeded(), "click GameStart\nwait 1\nclick Menus/MainMenu/Content/Heros/Hero2\nshow"));
        foreach (var line in new[] { "Diamonds \"363636\"", "Level \" Lv 1\"", "Exp value 0", "Atk \"ATK 12\"", "Def \"DEF 4\"", "Hp \"HP 110\"",
            "BonePos/Warrior bone Warrior playing idle01", "Heros/Hero1 [head-1]", "Heros/Hero1/Checkmark", "Heros/Hero2 [head-2-disabled]",
            "Heros/Hero3 [head-3-disabled]" })
        {
            Assert.Contains("Menus/MainMenu/Content/" + line, screen);
        }
        Assert.Null(Play.Line(screen, "Menus/MainMenu/Content/Heros/Hero2/Checkmark"));
        // Without the Skill feature in the save, the main menu shows no skills button.
        Assert.Null(Play.Line(screen, "Menus/MainMenu/Content/SkillsButton"));
        Assert.Contains("Tips/Text \"Reach level 3 with the Warrior to unlock the Hunter.\"", screen);
    }

    [Fact]
    public void EachFocusTakesOneUnlockStepAndAPickedHeroShowsItsOwnStats()
    {
        // Hero 1 at level 3 with a rune on, and runes already unlocked by an earlier play.
        var save = Seeded(j =>
        {
            // heroDatas[0] is the Warrior, hero 1; level 3 with exp 30 shows as Exp value 0.2.
            j["heroMgr"]["heroDatas"][0]["level"] = 3;
            j["heroMgr"]["heroDatas"][0]["exp"] = 30;
            j["heroMgr"]["heroDatas"][0]["runes"] = new JArray(301);
            j["features"]["Rune"] = true;
        });
        // Escape opens the quit dialog and Button2 ("No") closes it, handing the main menu another
        // focus.
        var refocus = "key escape\nwait 1\nclick Menus/NormalDialog/Content/Button2\nwait 1\n";
        var output = Play.Run(save, "click GameStart\nwait 1\nshow\n" + refocus + "show\n" + refocus + "show\n"
            + "click Menus/MainMenu/Content/Heros/Hero2\nwait 1\nshow");
        var screens = Play.Screens(output);
        // First focus: hero 2 unlocks; the rune button comes straight from the saved flag.
        Assert.Contains("Content/Level \" Lv 3\"", screens[0]);
        Assert.Contains("Content/Exp value 0.2", screens[0]);
        Assert.Contains("Content/Atk \"ATK 18\" (green)", screens[0]);
        Assert.Contains("Heros/Hero2 [head-2]", screens[0]);
        Assert.Contains("Content/RuneButton", screens[0]);
        Assert.DoesNotContain("Content/SkillsButton", screens[0]);
        // Next focus: the skills button, then the shop button.
        Assert.Contains("Content/SkillsButton", screens[1]);
        Assert.DoesNotContain("Content/ShopButton", screens[1]);
        Assert.Contains("Content/ShopButton", screens[2]);
        Assert.Contains("Content/Level \" Lv 1\"", screens[3]);
        // The trailing newline rules out any marker after ATK 15, unlike the "(green)" on the
        // Warrior's ATK 18.
        Assert.Contains("Content/Atk \"ATK 15\"\n", screens[3]);
        Assert.Contains("BonePos/Hunter bone Hunter playing idle01", screens[3]);
        Assert.DoesNotContain("Warrior", screens[3]);
        Assert.Contains("Heros/Hero2/Checkmark", screens[3]);
        Assert.DoesNotContain("Heros/Hero1/Checkmark", screens[3]);
    }

    [Fact]
    public void EscapeAsksBeforeQuittingNoStaysYesQuits()
    {
        // Escape is pressed on the title, then on the main menu answered No, then again answered
        // Yes; a `show` follows each.
        var output = Play.Run(Seeded(), "wait 1\nkey escape\nwait 1\nshow\nclick GameStart\nwait 1\nkey escape\nwait 1\nshow\n"
            + "click Menus/NormalDialog/Content/Button2\nwait 1\nshow\nkey escape\nwait 1\nclick Menus/NormalDialog/Content/Button1\nwait 1\nshow");
        var screens = Play.Screens(output);
        // The title lies over the menu: Escape finds it under the ray and asks nothing.
        Assert.DoesNotContain("NormalDialog", screens[0]);
        Assert.Contains("Menus/NormalDialog/Content/Description \"Do you want to EXIT?\"", screens[1]);
        Assert.Contains("Menus/NormalDialog/Content/Button1/Text \"Yes\"", screens[1]);
        Assert.Contains("Menus/NormalDialog/Content/Button2/Text \"No\"", screens[1]);
        Assert.DoesNotContain("NormalDialog", screens[2]);
        Assert.Contains("Menus/MainMenu/Content/PlayButton", screens[2]);
        Assert.EndsWith("[quit]\n", output);
        // Only three snapshots exist because Yes quits before the script's final `show` runs.
        Assert.Equal(3, screens.Length);
    }

    [Fact]
    public void OnlyTheTopMenuTakesTapsAndMenusLeadOnAndBack()
    {
        // With the Skill feature set in the save, the skills button is there on the first focus.
        var save = Seeded(j => j["features"]["Skill"] = true);
        var output = Play.Run(save, "show\nclick GameStart\nwait 1\nshow\nkey escape\nwait 1\nclick Menus/MainMenu/Content/PlayButton\n"
            + "click Menus/NormalDialog/Content/Button2\nshow\nwait 1\nclick Menus/MainMenu/Content/SkillsButton\nwait 1\nshow\n"
            + "click Menus/SkillsMenu/Content/BackButton\nwait 1\nshow");
        var screens = Play.Screens(output);
        // The loading menu stands over the start menu while the hero bones load.
        Assert.Contains("Menus/LoadingMenu/Content/Text \"Loading...\"", screens[0]);
        Assert.Contains("Menus/MainMenu/Content/PlayButton", screens[0]);
        Assert.DoesNotContain("LoadingMenu", screens[1]);
        // The PlayButton click lands while the quit dialog is on top, so it is refused and logged.
        Assert.Contains("[click] Menus/MainMenu/Content/PlayButton takes no input now", output);
        // The dialog moves out before it hides.
        Assert.Contains("Menus/NormalDialog/Content/Frame", screens[2]);
        Assert.Contains("Menus/SkillsMenu/Content/Cards/SkillButton/Name \"Sunder Lv 1\"", screens[3]);
        Assert.DoesNotContain("MainMenu", screens[3]);
        Assert.DoesNotContain("SkillsMenu", screens[4]);
        Assert.Contains("Menus/MainMenu/Content/SkillsButton", screens[4]);
    }
}

/// <summary>
/// The test and demo scenes, loaded by the start's own commands in this process, so that what
/// `show` leaves out (positions, rotation) can be read.
/// </summary>
[Collection("engine")]
public class DemoScenesTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts on a reset engine with the
    /// scenes registered again.
    /// </summary>
    public DemoScenesTests()
    {
        Engine.Reset();
        Scenes.Register();
    }

    [Fact]
    public void TestBonesLaysTheBonesInARowPlayingIdle()
    {
        Program.Run("load TestBones");
        var bones = UnityEngine.Object.FindObjectsOfType<BoneAnimation>();
        Assert.Equal(3, bones.Length);
        Assert.All(bones, b => Assert.True(b.IsPlaying("idle01")));
        // FindObjectsOfType returns no fixed order, so the x positions are sorted before being
        // compared.
        Assert.Equal(new float[] { 0, 90, 180 }, bones.Select(b => b.transform.localPosition.x).OrderBy(x => x));
        Assert.All(bones, b => Assert.Equal(0, b.transform.localPosition.y));
    }

    [Fact]
    public void DemoButtonsSpinTheLogoAndReloadResetsTheScene()
    {
        Program.Run("load tk2dDemo");
        var spinner = GameObject.Find("Spinner").transform;
        // Maps eulerAngles.y from [0, 360) to [-180, 180): 356 gives (536 % 360) − 180 = −4.
        Func<Transform, float> angle = t => (t.eulerAngles.y + 180) % 360 - 180;
        Func<float> turned = () => angle(spinner);
        Program.Run("click SpinLeftButton");
        Program.Run("wait 1");
        Assert.InRange(turned(), 3.5f, 4.5f);
        Program.Run("send Spinner SpinRight");
        Program.Run("wait 2");
        // About +4 after one second left, then two seconds right leaves about −4, consistent with
        // spinning back at the same rate.
        Assert.InRange(turned(), -4.5f, -3.5f);
        Program.Run("click StopButton");
        var stopped = turned();
        Program.Run("wait 1");
        Assert.Equal(stopped, turned());
        Program.Run("click ReloadButton");
        // Unity's overloaded == reports a destroyed object as null, so the old Spinner is gone
        // after the reload.
        Assert.True(spinner == null);
        // The new Spinner's angle must equal 0 to 3 decimal places.
        Assert.Equal(0, angle(GameObject.Find("Spinner").transform), 3);
    }
}
