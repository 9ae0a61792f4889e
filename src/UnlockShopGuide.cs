/*
 * Checks on every feature-unlock event, whatever feature it names, and shows a single "ShopMenu"
 * page at the shop-menu point.
 */
using UnityEngine;

public class UnlockShopGuide : Guide {
    public override void Listen() {
        base.Listen();
        GuideDefines.onFeatureUnlock += OnFeatureUnlock;
    }

    public override void DeListen() {
        base.DeListen();
        GuideDefines.onFeatureUnlock -= OnFeatureUnlock;
    }

    void OnFeatureUnlock(string feature, GameObject target) {
        // 必须先通关一次
        if (UserData.Instance.CheckFeature("Shop") && UserData.Instance.heroMgr.currentHeroInfo.level == 2) {
            Unlock();
        }
    }

    public override void Attach() {
        AddNode(GuideDefines.pEnterShopMenu, "ShopMenu");
        base.Attach();
    }
}
