/*
 * Tests the tutorial guides in two ways. GuideTests plays separate processes through Play.Run and
 * checks each printed screen after splitting the output with Screens, tapping each guide's dialogs
 * and pointers in order; a second run on the same save checks that a finished guide does not come
 * back. GuideRuleTests builds a GuideManager, guides and GuidePoints by hand in this process. It
 * covers how saved states 0, 1 and 2 make a guide listen, restart or never run, and which guide a
 * GuidePoint hands its step to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// J14 tutorials: the first-play run from the start, the guides that start on their triggers, the
/// saved-state rules and how a point picks the guide whose step runs.
/// </summary>
public class GuideTests
{
    /// <summary>
    /// Unlike Play.Screens, this keeps the text before the first show as element 0, so screens[n]
    /// holds the output that follows the nth show, up to the next one.
    /// </summary>
    static string[] Screens(string output)
    {
        return output.Split(new[] { "> show\n" }, StringSplitOptions.None);
    }

    /// <summary>
    /// Leads from the main menu into stage 1's battle and ends with a show; Play.Run trims every
    /// line, so the indentation has no effect. Appended to a script, it adds one screen.
    /// </summary>
    const string ToFirstBattle = @"click Menus/MainMenu/Content/PlayButton
        wait 3
        click Menus/LevelsMenu2/Content/Map/Grid/Node(Clone)[1]
        wait 1
        click Menus/PrepareMenu/Content/StartButton
        wait 10
        show";

    [Fact]
    public void NewGameAndFirstBattleGuidesLeadANewPlayerOnce()
    {
        var save = Play.NewSave();
        const string guides = "GuideManager/NewGameGuide/", battle = "Menus/Game/GameGuides/FirstBattleGuide/";
        // The taps follow the guides' steps in order, each dialog or pointer tap moving a step on;
        // the waits give menus time to open and the battle time to play.
        var screens = Screens(Play.Run(save, @"click GameStart
            wait 2
            show
            click GuideManager/NewGameGuide/MainMenu/Step1/Dialog
            click GuideManager/NewGameGuide/MainMenu/Step1/Dialog
            click GuideManager/NewGameGuide/MainMenu/Step2/Pointer
            wait 3
            click Menus/LevelsMenu2/Content/Map/Grid/Node(Clone)[1]
            wait 1
            show
            click GuideManager/NewGameGuide/Prepare/Step1/Dialog
            click GuideManager/NewGameGuide/Prepare/Step2/Pointer
            wait 10
            show
            click Menus/Game/GameGuides/FirstBattleGuide/Intro1/Step1/Dialog
            click Menus/Game/GameGuides/FirstBattleGuide/Intro1/Step2/Pointer
            click Menus/Game/GameGuides/FirstBattleGuide/Intro1/Step3/Pointer
            click Menus/Game/GameGuides/FirstBattleGuide/Intro1/Step4/Pointer
            click Menus/Game/GameGuides/FirstBattleGuide/Intro1/Step5/Pointer
            wait 1
            click Menus/Game/GameGuides/FirstBattleGuide/Intro2/Step1/Dialog
            wait 15
            click Menus/Game/GameGuides/FirstBattleGuide/Intro3/Step1/Dialog
            click Menus/Game/GameGuides/FirstBattleGuide/Intro3/Step2/Pointer
            click Menus/Game/GameGuides/FirstBattleGuide/Intro3/Step3/Pointer
            wait 15
            show
            click Menus/Game/GameGuides/FirstBattleGuide/Intro4/Step1/Dialog
            show"));
        Assert.Contains(guides + "MainMenu/Step1/Dialog/Text \"Welcome, hero!", screens[1]);
        // The pointer passed the tap to Play, the level map opened, a node led to the prepare menu.
        Assert.Contains("Menus/PrepareMenu/Content/Title \"Stage 1\"", screens[2]);
        Assert.Contains(guides + "Prepare/Step1/Dialog/Text", screens[2]);
        Assert.Contains(battle + "Intro1/Step1/Dialog/Text \"Choose three cards.", screens[3]);
        // The settings button is absent while the first battle guide holds the screen.
        Assert.DoesNotContain("SettingButton", screens[3]);
        Assert.Contains(battle + "Intro4/Step1/Dialog/Text", screens[4]);
        Assert.DoesNotContain("SettingButton", screens[4]);
        // After Intro4's last dialog, the battle guide is gone and the settings button is back.
        Assert.Contains("Menus/Game/Anchor_Up/SettingButton", screens[5]);
        Assert.DoesNotContain("FirstBattleGuide", screens[5]);

        // Second run on the same save: the guides finished in the first run are saved as done, so
        // no guide shows on the menu or in the battle.
        screens = Screens(Play.Run(save, "click GameStart\nwait 2\nshow\n" + ToFirstBattle));
        Assert.DoesNotContain("GuideManager/", screens[1]);
        Assert.DoesNotContain("FirstBattleGuide", screens[2]);
        Assert.Contains("Menus/Game/Anchor_Up/SettingButton", screens[2]);
    }

    [Fact]
    public void ATapGoesToWhatLiesInFrontOfTheNamedObject()
    {
        const string play = "click Menus/MainMenu/Content/PlayButton\n";
        // On a new save GameStart has not yet been tapped, so the first tap aimed at Play lands on
        // the title in front of it.
        var output = Play.Run(Play.NewSave(), "wait 1\n" + play + "wait 2\n" + play + "wait 3\nshow");
        // The title takes the first tap; the welcome page's box, the second.
        Assert.Contains("[click] the tap at Menus/MainMenu/Content/PlayButton went to GameStart\n", output);
        Assert.Contains("went to GuideManager/NewGameGuide/MainMenu/Step1/Dialog\n", output);
        Assert.Contains("GuideManager/NewGameGuide/MainMenu/Step1/Dialog/Text \"Tap Play to enter the dungeon.", Play.Screen(output));
        // Neither tap reached the Play button, so the level map never opened.
        Assert.DoesNotContain("LevelsMenu2", output);
    }

    [Fact]
    public void TheFeatureGuidePointsAtAnUnlockedHeroHead()
    {
        var save = TitleAndMenusTests.Seeded(j =>
        {
            // FeatureGuide is set to state 0, which waits for its trigger, and the first hero is
            // put at level 3.
            j["guides"]["FeatureGuide"] = 0;
            j["heroMgr"]["heroDatas"][0]["level"] = 3;
        });
        const string hero2 = "click Menus/MainMenu/Content/Heros/Hero2\n";
        // The first tap on Hero2 lands on the guide's pointer, the second on the head itself, and
        // escape then opens the exit dialog.
        var screens = Screens(Play.Run(save, "click GameStart\nwait 2\n" + hero2 + hero2 + "wait 1\nkey escape\nwait 1\nshow"));
        // screens[0] is the text before the first show, which holds the click log lines.
        Assert.Contains("the tap at Menus/MainMenu/Content/Heros/Hero2 went to GuideManager/FeatureGuide/MainMenu/Step2/Pointer\n", screens[0]);
        Assert.Contains("Menus/MainMenu/Content/Heros/Hero2/Checkmark", screens[1]);
        // The Hunter bone and Hero2's checkmark show that the head was chosen.
        Assert.Contains("BonePos/Hunter bone Hunter", screens[1]);
        Assert.DoesNotContain("GuideManager/", screens[1]);
        Assert.Contains("Menus/NormalDialog/Content/Description \"Do you want to EXIT?\"", screens[1]);
    }

    [Fact]
    public void MenuGuidesStartWhenTheirFeaturesOpen()
    {
        // A level-2 hero who owns a rune; the battle's own tutorials are done.
        var save = Play.NewSave();
        // A run that only quits writes the first save, so the edits below have a file to change.
        Play.Run(save, "quit");
        // Plain text replacements on the saved JSON: the first hero goes to level 2, one rune 302
        // goes into the items, and the two battle guides are marked 2. Each relies on the exact
        // serialised text; a Replace that finds nothing leaves the save as it was.
        Play.EditSave(save, json => json.Replace("\"id\":1,\"level\":1", "\"id\":1,\"level\":2")
            .Replace("\"items\":{}", "\"items\":{\"302\":1}")
            .Replace("\"guides\":{}", "\"guides\":{\"ComboGuide\":2,\"UseItemGuide\":2}"));
        var screens = Screens(Play.Run(save, @"click GameStart
            wait 2
            show
            click GuideManager/UnlockSkillsGuide/MainMenu/Step1/Dialog
            click GuideManager/UnlockSkillsGuide/MainMenu/Step2/Pointer
            wait 1
            click GuideManager/UnlockSkillsGuide/SkillsMenu1/Step1/Pointer
            wait 1
            click GuideManager/UnlockSkillsGuide/SkillsMenu1/Step2/Dialog
            click Menus/UpgradeSkillMenu/Content/CloseButton
            wait 1
            click Menus/SkillsMenu/Content/BackButton
            wait 1
            show
            click GuideManager/UnlockRumeGuide/MainMenu/Step1/Dialog
            click GuideManager/UnlockRumeGuide/MainMenu/Step2/Pointer
            wait 1
            show
            click GuideManager/UnlockRumeGuide/RumeMenu/Step1/Pointer
            click Menus/RuneMenu/Content/BackButton
            wait 1
            show
            click GuideManager/FeatureGuide/MainMenu/Step1/Dialog
            click GuideManager/FeatureGuide/MainMenu/Step2/Pointer
            " + ToFirstBattle + @"
            send Game OpenShop
            wait 1
            show"));
        Assert.Contains("GuideManager/UnlockSkillsGuide/MainMenu/Step1/Dialog/Text \"Skills are open!", screens[1]);
        // Its reward: 200 coins when the first page closes, 300 when the guide ends.
        Assert.Contains("Menus/MainMenu/Content/Coins \"9364136\"", screens[2]);
        Assert.Contains("GuideManager/UnlockRumeGuide/MainMenu/Step1/Dialog/Text", screens[2]);
        Assert.Contains("GuideManager/UnlockRumeGuide/RumeMenu/Step1/Pointer", screens[3]);
        // The pointer's tap equipped the rune; the Shop feature opened on this focus.
        Assert.Contains("Menus/MainMenu/Content/Atk \"ATK 16\"", screens[4]);
        Assert.Contains("GuideManager/FeatureGuide/MainMenu/Step1/Dialog/Text", screens[4]);
        // The merchant's round opens the shop as Game does there.
        Assert.Contains("Menus/BattleShopMenu/Content/BuyButton", screens[6]);
        Assert.Contains("GuideManager/UnlockShopGuide/ShopMenu/Step1/Dialog/Text", screens[6]);
    }
}

/// <summary>
/// Builds guide objects directly in this process, so it joins the engine collection that runs one
/// test at a time.
/// </summary>
[Collection("engine")]
public class GuideRuleTests
{
    /// <summary>
    /// Makes a named GameObject with a BoxCollider and the guide component; SetParent with false
    /// keeps its local transform, and a null parent leaves it at the root.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Guide
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

    [Fact]
    public void SavedStateMakesAGuideListenRestartOrNeverRun()
    {
        var save = World.Start();
        Engine.Reset();
        var states = UserData.Instance.guides;
        states["Unfinished"] = 1;
        states["Done"] = 2;
        var point = new GuidePoint();
        // The assertion right after EndBuild checks that the saved states have already been
        // applied by then.
        Engine.BeginBuild();
        var manager = new GameObject("GuideManager").AddComponent<GuideManager>();
        var guides = new List<Guide>();
        foreach (var name in new[] { "Waiting", "Unfinished", "Done", "Locked" })
        {
            var guide = Add<EnterSkillGuide>(name, manager.transform);
            guide.AddNode(point, () => { });
            guides.Add(guide);
        }
        Engine.EndBuild();
        Guide waiting = guides[0], unfinished = guides[1], locked = guides[3];
        // 1 restarts at once: its first step waits at its point.
        Assert.Equal(new[] { unfinished }, point.guides);

        // "Done" keeps its 2 and joins no point; "Locked", which had no saved state, becomes 1 and
        // joins the point after unfinished.
        manager.UnlockGuide("Done");
        manager.UnlockGuide("Locked");
        Assert.Equal(2, states["Done"]);
        Assert.Equal(1, states["Locked"]);
        Assert.Equal(new[] { unfinished, locked }, point.guides);

        // 0 listens for its trigger (a level-up for this guide); 2 does not.
        GuideDefines.onHeroLevelUp(null);
        // The listening guide is appended last.
        Assert.Equal(new[] { unfinished, locked, waiting }, point.guides);

        // Applying the point starts the first guide waiting there, unfinished, as the manager's
        // guiding guide.
        point.Apply(manager.gameObject);
        Assert.Same(unfinished, manager.guiding);
        // Its only node is finished, so the guide ends: guiding is cleared and state 2 is written
        // to userdata.bin.
        unfinished.NextGuideNode();
        Assert.Null(manager.guiding);
        Assert.Equal(2, states["Unfinished"]);
        Assert.Contains("\"Unfinished\":2", File.ReadAllText(Path.Combine(save, "userdata.bin")));
    }

    [Fact]
    public void APointerLiesOverItsTargetUnderAMovedParent()
    {
        World.Start();
        // Moves the guide manager's root off the origin, z included, so the pointer must still lie
        // over the Play button under a moved parent.
        Program.Find("GuideManager").transform.position = new Vector3(3, -2, -800);
        Program.Run("click GameStart");
        Program.Run("wait 2");
        Program.Run("click GuideManager/NewGameGuide/MainMenu/Step1/Dialog");
        Program.Run("click GuideManager/NewGameGuide/MainMenu/Step1/Dialog");
        // The third tap lands on the guide's pointer, which passes it on, so the level map opens.
        Assert.Equal("[click] the tap at Menus/MainMenu/Content/PlayButton went to GuideManager/NewGameGuide/MainMenu/Step2/Pointer\n",
            Program.Run("click Menus/MainMenu/Content/PlayButton"));
        Program.Run("wait 3");
        Assert.Contains("Menus/LevelsMenu2/Content/Map/Grid/Node(Clone)", Program.Show());
    }

    [Fact]
    public void APointRunsTheGuideInProgressElseTheFirstWaiting()
    {
        Engine.Reset();
        var manager = new GameObject("GuideManager").AddComponent<GuideManager>();
        // other is a root object, outside the manager.
        Guide a = Add<Guide>("A", manager.transform), b = Add<Guide>("B", manager.transform), other = Add<Guide>("Other", null);
        var ran = new List<string>();
        var point = new GuidePoint();
        point.Add(() => ran.Add("A"), a);
        point.Add(() => ran.Add("B"), b);
        var menu = new GameObject("Menu");

        // A guiding guide with no step at this point blocks it, and nothing runs.
        manager.guiding = other;
        point.Apply(menu);
        Assert.Empty(ran);

        // With b guiding, b's step runs even though a's was added first.
        manager.guiding = b;
        point.Apply(menu);
        Assert.Equal(new[] { "B" }, ran);

        manager.guiding = null;
        // With nothing guiding, the first waiting guide, a, runs and becomes guiding; the point
        // records the menu as its gameObject and empties its guides list.
        point.Apply(menu);
        Assert.Equal(new[] { "B", "A" }, ran);
        Assert.Same(a, manager.guiding);
        Assert.Same(menu, point.gameObject);
        Assert.Empty(point.guides);
    }
}
