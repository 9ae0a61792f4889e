/*
 * On a feature-unlock event, aims featureButton at the target it is given and runs one "MainMenu"
 * page at the main-menu point. Register always listens, whatever the saved state.
 */
using UnityEngine;

public class FeatureGuide : Guide {
    public AutoGuideCollider featureButton;

    public override void Listen() {
        base.Listen();
        GuideDefines.onFeatureUnlock += OnFeatureUnlock;
    }

    public override void DeListen() {
        base.DeListen();
        GuideDefines.onFeatureUnlock -= OnFeatureUnlock;
    }

    void OnFeatureUnlock(string feature, UnityEngine.GameObject target) {
        featureButton.SetTarget(target);
        Ready();
    }

    public virtual void Register() {
        Listen();
    }

    /// <summary>
    /// Does not call FinishGuide, so no finished state is saved. Listening again lets the guide run
    /// for every later unlock.
    /// </summary>
    public override void Finish() {
        Detach();
        gameObject.SetActive(false);
        Listen();
        Singleton<GuideManager>.Instance.guiding = null;
    }

    public override void Attach() {
        AddNode(GuideDefines.pEnterMainMenu, "MainMenu");
        base.Attach();
    }
}
