/*
 * Base class for a guide: a queue of nodes, each pairing a GuidePoint with an action. Register
 * reads the saved state: 0 listens for an unlock, 1 runs at once, and anything else does nothing.
 * Ready calls Attach, where a subclass adds nodes and then calls base.Attach. That stops listening
 * and hands the first node to its point. Each node calls NextGuideNode when done, and an empty
 * queue ends in Finish, which saves state 2 and clears GuideManager.guiding.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GuideNode {
    public GuidePoint point;
    public string name;
    public Action action;
}

public class Guide : MonoBehaviour
{
    GuidePage _guidePage;
    public List<GuideNode> nodes = new List<GuideNode>();

    public GuidePage guidePage {
        get {
            if (_guidePage == null) {
                _guidePage = GetComponent<GuidePage>();
            }
            return _guidePage;
        }
    }

    /// <summary>
    /// Hides every child page and the guide's own page, and keeps the guide's collider off until
    /// the first node's action turns it on.
    /// </summary>
    void Awake() {
        foreach (Transform child in transform) {
            var page = child.GetComponent<GuidePage>();
            if (page != null) {
                page.gameObject.SetActive(false);
            }
        }
        if (guidePage != null) {
            guidePage.gameObject.SetActive(false);
        }
        collider.enabled = false;
    }

    public virtual void Register() {
        int state = 0;
        // A guide with no saved entry keeps state 0.
        Singleton<GuideManager>.Instance.guideData.TryGetValue(name, out state);
        switch(state) {
        case 0:
            Listen();
            break;
        case 1:
            Ready();
            break;
        default:
            break;
        }
    }

    public virtual void Listen() {

    }

    public virtual void DeListen() {

    }

    public virtual void Attach() {
        DeListen();
        NextGuideNode();
    }

    public virtual void Detach() {

    }

    public virtual void Finish() {
        DeListen();
        Detach();
        gameObject.SetActive(false);
        Singleton<GuideManager>.Instance.FinishGuide(name);
        Singleton<GuideManager>.Instance.guiding = null;
    }

    public virtual void Unlock() {
        Singleton<GuideManager>.Instance.UnlockGuide(name);
    }

    public virtual void Ready() {
        Attach();
        gameObject.SetActive(true);
    }

    public virtual void NextGuideNode() {
        if (nodes.Count <= 0) {
            Finish();
            return;
        }

        var node = nodes[0];
        // Only one node is registered with a point at a time; the point runs its action later in
        // Apply.
        node.point.Add(node.action, this);
        nodes.RemoveAt(0);
    }

    public virtual void AddNode(GuidePoint point, Action action) {
        var node = new GuideNode() {point = point};
        // Only a node added to an empty queue, in practice the first one in Attach, also turns the
        // guide's collider on.
        if (nodes.Count == 0) {
            node.action += () => {
                collider.enabled = true;
            };
        }

        node.action += action;
        nodes.Add(node);
    }

    public virtual void AddNode(GuidePoint point, Component comp) {
        // Giving the page its guide lets the page's last click call NextGuideNode.
        var page = comp.GetComponent<GuidePage>();
        if (page != null) {
            page.guide = this;
        }
        AddNode(point, () => {
            comp.gameObject.SetActive(true);
        });
    }

    public virtual void AddNode(GuidePoint point, string nodeName, Action onBegin = null, Action onEnd = null) {
        // Looks up a direct child by name, such as "Intro1".
        var node = transform.Find(nodeName);
        if (node == null) {
            Debug.LogError(nodeName);
        }
        var page = node.GetComponent<GuidePage>();
        if (page != null) {
            // Adding a null onBegin or onEnd leaves the page's delegate unchanged.
            page.onBegin += onBegin;
            page.onEnd += onEnd;
        }
        AddNode(point, node);
    }

    /// <summary>
    /// Returns the shared point for a name, creating and storing it on first use, so
    /// GuideManager.Update can apply it when a GuidePointComponent with that name is enabled.
    /// </summary>
    public GuidePoint DyPoint(string pointName) {
        GuidePoint point = null;
        if (!GuideDefines.dynamicGuidePoints.TryGetValue(pointName, out point)) {
            point = new GuidePoint();
            GuideDefines.dynamicGuidePoints[pointName] = point;
        }
        return point;
    }

    /// <summary>
    /// Subclasses override this to let a point skip the guide until conditions hold.
    /// </summary>
    public virtual bool ShouldApply() {
        return true;
    }
}
