/*
 * Unlocks when the main menu opens while the current hero is at level 1. It shows the "MainMenu"
 * page, moves the level map to node 0, and shows the "Prepare" page. Finishing unlocks
 * FirstBattleGuide.
 */
using UnityEngine;
using Model;

public class NewGameGuide : Guide {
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

        if (UserData.Instance.heroMgr.currentHeroInfo.level == 1) {
            Unlock();
        }
    }

    public override void Attach() {
        AddNode(GuideDefines.pEnterMainMenu, "MainMenu");
        AddNode(GuideDefines.pEnterLevelMap, () => {
            // gameObject is the object pEnterLevelMap was last applied with.
            GuideDefines.pEnterLevelMap.gameObject.SendMessage("MoveToNodeIndex", 0);
            // 第一回合
            NextGuideNode();
        });
        AddNode(GuideDefines.pEnterPrepareMenu, "Prepare");

        base.Attach();
    }

    public override void Finish() {
        base.Finish();
        // Runs after base.Finish has cleared guiding, so FirstBattleGuide can start.
        Singleton<GuideManager>.Instance.UnlockGuide("FirstBattleGuide");
    }
}
