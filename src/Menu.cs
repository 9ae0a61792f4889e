/*
 * Base component for screens that Menus shows and hides. Enabling the object triggers OnEnter,
 * which resets the content transform and plays the show animation once. Dismissing calls
 * onDismiss, plays the dismiss animation, deactivates the object and then calls onClose.
 * Animations are stored as enumerators that can run only once, so each one is set to null after it
 * plays. Clear wipes callbacks, animations and prevMenu before a menu is handed out again.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Menu : MonoBehaviour {
    /// <summary>
    /// Unity calls OnEnable before Start on first activation. This flag makes that first OnEnable
    /// do nothing and lets Start run it instead.
    /// </summary>
    bool mStarted = false;
    public float depth;
    public Menu prevMenu;
    public IEnumerator showAnim;
    public IEnumerator dismissAnim;
    public System.Action<Menu> onDismiss;
    public System.Action<Menu> onClose;
    public Transform content;
    protected virtual void Start() {
        mStarted = true;
        OnEnable();
    }

    void OnEnable() {
        if(!mStarted) 
            return;
        // OnEnter is sent with SendMessage so that every component on this object can react, such
        // as a screen script sitting beside the Menu.
        SendMessage("OnEnter");
        // Both enabling and disabling ask Menus to recompute the front canvas group on its next
        // Update.
        Menus.UpdateCanvasGroup();
    }

    void OnDisable() {
        Menus.UpdateCanvasGroup();
    }

    protected virtual void OnEnter() {
        TidyContent();
        StartCoroutine(PlayShowAnim());
    }

    IEnumerator PlayShowAnim() {
        if (showAnim != null)
        {
            yield return StartCoroutine(showAnim);
            showAnim = null;
        }
    }

    public void Show() {
        Menus.Show(this);
    }

    public void Next(Menu menu) {
        Menus.Transit(this, menu);
    }

    public void Back() {
        // Passing false keeps the target's own prevMenu, so going back does not form a loop with
        // the menu being left.
        Menus.Transit(this, prevMenu,false);
    }

    public Menu SetAnim(IEnumerator showAnim, IEnumerator dismissAnim) {
        this.showAnim = showAnim;
        this.dismissAnim = dismissAnim;
        return this;
    }

    /// <summary>
    /// Each call builds a new enumerator bound to content. A none type gives null, which means no
    /// animation.
    /// </summary>
    public IEnumerator ResolveAnim(MenuAnimType type) {
        switch(type) {
            case MenuAnimType.none: return null;
            case MenuAnimType.scaleIn: return ScaleIn(content);
            case MenuAnimType.scaleOut: return ScaleOut(content);
            case MenuAnimType.moveIn: return MoveIn(content);
            case MenuAnimType.moveOut: return MoveOut(content);
        }
        return null;
    }
    public Menu SetAnim(MenuAnimType showType, MenuAnimType dismissType) {
        this.showAnim = ResolveAnim(showType);
        this.dismissAnim = ResolveAnim(dismissType);
        return this;
    }

    public void Clear() {
        onDismiss = null;
        onClose = null;
        showAnim = null;
        dismissAnim = null;
        prevMenu = null;
    }

    public IEnumerator ScaleIn(Transform content) {
        content.localScale = Vector3.zero;
        // Each tween uses time-scale independent updates, so menus still animate while the game's
        // time scale is 0.
        yield return StartCoroutine(HOTween.To(content,0.2f,new TweenParms().Prop("localScale",new Vector3(1.0f,1.0f,1.0f)).Ease(EaseType.EaseInSine).UpdateType(UpdateType.TimeScaleIndependentUpdate)).WaitForCompletion());
    }

    public IEnumerator ScaleOut(Transform content) {
        yield return StartCoroutine(HOTween.To(content,0.2f,new TweenParms().Prop("localScale",new Vector3(0.0f,0.0f,1)).Ease(EaseType.EaseOutSine).UpdateType(UpdateType.TimeScaleIndependentUpdate)).WaitForCompletion());
    }

    public IEnumerator MoveIn(Transform content) {
        // The start height is divided by the world y scale. With lossyScale.y at 0.01, the local
        // offset is 1200.
        content.localPosition = new Vector3(0,12.0f/content.lossyScale.y,0);
        yield return StartCoroutine(HOTween.To(content,0.2f,new TweenParms().Prop("localPosition",Vector3.zero).Ease(EaseType.EaseInSine).UpdateType(UpdateType.TimeScaleIndependentUpdate)).WaitForCompletion());
    }

    public IEnumerator MoveOut(Transform content) {
        // Moving out takes 0.5 seconds, compared with 0.2 seconds for each of the other three
        // animations.
        yield return StartCoroutine(HOTween.To(content,0.5f,new TweenParms().Prop("localPosition",new Vector3(0,12.0f/content.lossyScale.y,0)).Ease(EaseType.EaseOutSine).UpdateType(UpdateType.TimeScaleIndependentUpdate)).WaitForCompletion());
    }

    public void Dimiss() {
        StartCoroutine(DoDismiss());
    }

    public IEnumerator DoDismiss() {
        if (onDismiss != null) {
            onDismiss(this);
        }

        if (dismissAnim != null) {
            yield return StartCoroutine(dismissAnim);
            dismissAnim = null;
        }

        // The object is deactivated only after the animation finishes, so the front group is
        // recomputed after the menu has visibly left.
        gameObject.SetActive(false);

        if (onClose != null) {
            onClose(this);
        }
    }

    public void TidyContent() {
        if(content!=null) {
            // Content is reset here because a previous scale or move animation may have left it
            // shrunk to zero or moved off screen.
            content.localScale = Vector3.one;
            content.localPosition = Vector3.zero;
            content.localEulerAngles = Vector3.zero;
        }
    }
}
