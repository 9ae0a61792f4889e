/*
 * Marks GuideManager's point flag whenever this marker is enabled or disabled, so the point named
 * here can be applied.
 */
using UnityEngine;

public class GuidePointComponent : MonoBehaviour {
    public string pointName;

    void OnEnable() {
        GuideManager.pointsChanged = true;
    }

    void OnDisable() {
        GuideManager.pointsChanged = true;
    }
}
