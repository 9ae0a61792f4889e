/*
 * Runs one guide page as a series of steps. Each direct child containing a ForceClick is a step
 * and starts hidden. Enabling the page shows the first step and fires onBegin. A click first pages
 * through that step's dialog lines, then shows the next step. After the last step the page hides
 * itself, which fires onEnd, and asks its guide for the next node.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuidePage : MonoBehaviour {
    [NonSerialized]
    public Guide guide;
    public List<Transform> items = new List<Transform>();

    public Action onBegin = () => {};
    public Action onEnd = () => {};

    void Awake() {
        foreach (Transform child in transform) {
            var forceClicks = child.GetComponentsInChildren<ForceClick>(true);
            if (forceClicks.Length == 0) {
                continue;
            }
            items.Add(child);
            foreach (var forceClick in forceClicks) {
                forceClick.onClick += OnClick;
                // parent tells OnClick which step a click came from.
                forceClick.parent = child;
            }
            child.gameObject.SetActive(false);
        }
    }

    void OnEnable() {
        // Needs at least one child with a ForceClick to have a first step.
        items[0].gameObject.SetActive(true);
        onBegin();
    }

    void OnDisable() {
        onEnd();
    }

    void OnClick(ForceClick click) {
        var node = click.parent;
        var dialog = click.GetComponent<GuideDialog>();
        if (dialog != null && !dialog.IsEnd()) {
            dialog.NextDialog();
            return;
        }
        node.gameObject.SetActive(false);

        int index = items.IndexOf(node);
        // The last step closes the page; any other step opens the step after it.
        if (index == items.Count - 1) {
            gameObject.SetActive(false);
            if (guide != null) {
                guide.NextGuideNode();
            }
        } else {
            items[index + 1].gameObject.SetActive(true);
        }
    }
}
