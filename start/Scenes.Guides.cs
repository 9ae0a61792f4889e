using UnityEngine;

/// <summary>
/// The tutorials: GuideManager with the menus' guides, and GameGuides, inside the battle, with the
/// battle's guides. A page holds steps; a step is a click overlay (ForceClick) that either shows
/// dialog lines or points at a target and passes the tap through to it.
/// </summary>
public static partial class Scenes
{
    public static void BuildGuides()
    {
        // In front of every menu (Menus puts each 50 deeper than the one before), behind the title.
        var manager = Build.Add<GuideManager>("GuideManager", null, 0, 0, -800).transform;
        var guide = Guide<NewGameGuide>("NewGameGuide", manager);
        Page(guide, "MainMenu", Talk("guide_welcome1", "guide_welcome2"), Point(Target("Menus/MainMenu/Content/PlayButton")));
        Page(guide, "Prepare", Talk("guide_prepare"), Point(Target("Menus/PrepareMenu/Content/StartButton")));
        var skills = Guide<UnlockSkillsGuide>("UnlockSkillsGuide", manager);
        Page(skills, "MainMenu", Talk("guide_skills"), Point(Target("Menus/MainMenu/Content/SkillsButton")));
        Page(skills, "SkillsMenu1", Point(skills.firstSkillButton1 = Pointer()), Talk("guide_skills_learn"));
        skills.firstSkillButton2 = skills.firstSkillButton1;
        skills.secondSkillButton1 = skills.firstSkillButton1;
        var rume = Guide<UnlockRumeGuide>("UnlockRumeGuide", manager);
        Page(rume, "MainMenu", Talk("guide_rune"), Point(Target("Menus/MainMenu/Content/RuneButton")));
        Page(rume, "RumeMenu", Point(rume.firstRumeButton = Pointer()));
        Page(Guide<UnlockShopGuide>("UnlockShopGuide", manager), "ShopMenu", Talk("guide_shop"));
        var feature = Guide<FeatureGuide>("FeatureGuide", manager);
        Page(feature, "MainMenu", Talk("guide_feature"), Point(feature.featureButton = Pointer()));
        Guide<EnterSkillGuide>("EnterSkillGuide", manager);

        var game = Program.Find("Menus/Game").GetComponent<Game>();
        var gameGuides = Build.Obj("GameGuides", game.transform, 0, 0, -200).transform;
        var first = Guide<FirstBattleGuide>("FirstBattleGuide", gameGuides);
        first.bigCards = new[] { Pointer(), Pointer(), Pointer() };
        Page(first, "Intro1", Talk("guide_battle1"), Point(first.bigCards[0]), Point(first.bigCards[1]), Point(first.bigCards[2]),
            Point(Target("Menus/Game/Board/FightButton")));
        Page(first, "Intro2", Talk("guide_battle2"));
        Page(first, "Intro3", Talk("guide_battle3"), Point(first.autoRedCard = Pointer()), Point(Target("Menus/Game/Board/FightButton")));
        Page(first, "Intro4", Talk("guide_battle4"));
        var combo = Guide<ComboGuide>("ComboGuide", gameGuides);
        Page(combo, "Intro1", Talk("guide_combo"), Point(combo.autoCard1 = Pointer()), Point(combo.autoCard2 = Pointer()),
            Point(combo.autoCard3 = Pointer()), Point(Target("Menus/Game/Board/FightButton")));
        var item = Guide<UseItemGuide>("UseItemGuide", gameGuides);
        Page(item, "Intro1", Talk("guide_item1"), Point(item.autoPotion = Pointer()));
        Page(item, "Intro2", Talk("guide_item2"));
    }

    static T Guide<T>(string name, Transform parent) where T : Guide
    {
        var guide = Build.Add<T>(name, parent);
        Build.Box(guide.gameObject, 20, 20);
        return guide;
    }

    static AutoGuideCollider Target(string path)
    {
        var pointer = Pointer();
        pointer.target = Program.Find(path);
        if (pointer.target == null)
        {
            Debug.LogError("guide target missing: " + path);
        }
        return pointer;
    }

    /// <summary>
    /// A pointer step, kept aside until Page puts it in place; its target is set now or by the guide.
    /// </summary>
    static AutoGuideCollider Pointer()
    {
        var go = Build.Sprite("Pointer", null, "guide-frame").gameObject;
        Build.Box(go);
        go.AddComponent<ForceClick>();
        Build.Sprite("Arrow", go.transform, "guide-arrow");
        Build.Sprite("Cursor", go.transform, "guide-cursor");
        return go.AddComponent<AutoGuideCollider>();
    }

    static GameObject Point(AutoGuideCollider pointer)
    {
        return pointer.gameObject;
    }

    static GameObject Talk(params string[] lines)
    {
        var go = Build.Obj("Dialog", null, 0, -3);
        Build.Box(go, 20, 20);
        go.AddComponent<ForceClick>().entity = true;
        go.AddComponent<GuideDialog>().dialogs = lines;
        Build.UIText("Text", go.transform);
        return go;
    }

    /// <summary>
    /// A page of steps, one child each, shown in order, each in front of the guide's box.
    /// </summary>
    static void Page(Guide guide, string name, params GameObject[] steps)
    {
        var page = Build.Add<GuidePage>(name, guide.transform).transform;
        for (int i = 0; i < steps.Length; ++i)
        {
            var step = Build.Obj("Step" + (i + 1), page, 0, 0, -1 - i);
            steps[i].transform.SetParent(step.transform, false);
        }
    }
}
