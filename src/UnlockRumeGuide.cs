/*
 * Unlocks when the main menu opens with the "Rune" feature available. It shows the "MainMenu"
 * page, then the "RumeMenu" page with firstRumeButton aimed at the first grid item of the
 * RuneMenu.
 */
using UnityEngine;

public class UnlockRumeGuide : Guide {
    public AutoGuideCollider firstRumeButton;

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

        if (UserData.Instance.CheckFeature("Rune")) {
            Unlock();
        }
    }

    public override void Attach() {
        AddNode(GuideDefines.pEnterMainMenu, "MainMenu");
        AddNode(GuideDefines.pEnterRumeMenu, "RumeMenu", () => {
            // Apply stores the menu object before running the action that opens this page, so
            // gameObject is set when onBegin runs.
            var rumeMenu = GuideDefines.pEnterRumeMenu.gameObject.GetComponent<RuneMenu>();
            firstRumeButton.SetTarget(rumeMenu.window.grid.GetItem(0).gameObject);
        });
        base.Attach();
    }
}
