/*
 * Runs this guide straight away through Ready when the hero levels up. Attach adds no nodes of its
 * own before the base step.
 */
using UnityEngine;

public class EnterSkillGuide : Guide {
    void Start() {
    }

    public override void Listen() {
        base.Listen();
        GuideDefines.onHeroLevelUp += OnHeroLevelUp;
    }

    public override void DeListen() {
        base.DeListen();
        GuideDefines.onHeroLevelUp -= OnHeroLevelUp;
    }

    public override void Attach() {
        base.Attach();
    }

    void OnHeroLevelUp(HeroInfo heroInfo) {
        Ready();
    }
}
