/*
 * Unlocks when the main menu opens with the "Skill" feature available and the hero at level 2.
 * Item 1 ×200 is granted when the "MainMenu" page closes. The "SkillsMenu1" page grants item 201
 * and aims three colliders at the first button of skill rows 0 and 1. Finishing shows a reward tip
 * and grants item 201 and item 1 ×300.
 */
using UnityEngine;

public class UnlockSkillsGuide : Guide {
    public AutoGuideCollider firstSkillButton1;
    public AutoGuideCollider firstSkillButton2;
    public AutoGuideCollider secondSkillButton1;

    public override void Listen() {
        base.Listen();
        GuideDefines.onEnterMenu += OnEnterMenu;
    }

    public override void DeListen() {
        base.DeListen();
        GuideDefines.onEnterMenu -= OnEnterMenu;
    }

    void OnEnterMenu(GameObject menu) {
        if (!(menu.name == "MainMenu")) {
            return;
        }

        // 必须开启了技能功能且通关过
        if (UserData.Instance.CheckFeature("Skill") && UserData.Instance.heroMgr.currentHeroInfo.level == 2) {
            Unlock();
        }
    }

    public override void Attach() {
        // With no onBegin, the grant runs in onEnd, when the page is disabled.
        AddNode(GuideDefines.pEnterMainMenu, "MainMenu", null, () => {
            UserData.Instance.itemMgr.AddItem(1, 200, true);
        });
        AddNode(GuideDefines.pEnterSkillMenu, "SkillsMenu1", () => {
            UserData.Instance.itemMgr.AddItem(201, 1, true);
            var skillMenu = GuideDefines.pEnterSkillMenu.gameObject.GetComponent<SkillsMenu>();
            // Row 1 and row 0 are read through the SkillsMenu on the object pEnterSkillMenu was
            // applied with.
            secondSkillButton1.SetTarget(skillMenu.window.grid.GetItem<SkillButton>(1).buttonsGrid.items[0].gameObject);
            firstSkillButton1.SetTarget(skillMenu.window.grid.GetItem<SkillButton>(0).buttonsGrid.items[0].gameObject);
            // Both first-skill colliders get the same target.
            firstSkillButton2.SetTarget(skillMenu.window.grid.GetItem<SkillButton>(0).buttonsGrid.items[0].gameObject);
        });

        base.Attach();
    }

    public override void Finish() {
        base.Finish();
        // Runs after base.Finish has saved the finished state and cleared guiding.
        SingletonAuto<Tips>.Instance.Show(string.Format(Languege.GetString("Get reward {0} x{1:0}"), ItemInfo.CreateItem(201, 1, 1).name, 1));
        UserData.Instance.itemMgr.AddItem(201, 1, false);
        UserData.Instance.itemMgr.AddItem(1, 300, true);
    }
}
