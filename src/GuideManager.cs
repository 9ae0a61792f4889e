/*
 * Owns every guide and its saved state, where 0 means listening, 1 means unlocked and 2 means
 * finished, read from UserData. It also tracks guiding, the guide currently running. Awake
 * registers its child guides, and AddGameGuides does the same for guides under "GameGuides".
 * Update, after a GuidePointComponent is enabled or disabled, applies the dynamic point named by
 * the component with the lowest z.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideManager : Singleton<GuideManager> {
    public List<Guide> guides;
    public Guide guiding;

    public Dictionary<string, int> guideData {
        get {
            return UserData.Instance.guides;
        }
    }

    void Awake() {
        guides = new List<Guide>(GetComponentsInChildren<Guide>(true));
        foreach (var guide in guides) {
            guide.gameObject.SetActive(false);
            // Deactivated before Register, because Register may call Ready, which activates the
            // guide again.
            guide.Register();
        }
    }

    public void AddGameGuides() {
        Transform gameGuides = GameObject.Find("GameGuides").transform;
        var gameGuideObjects = gameGuides.GetComponentsInChildren<Guide>(true);
        guides.AddRange(gameGuideObjects);
        foreach (var guide in gameGuideObjects) {
            guide.gameObject.SetActive(false);
            guide.Register();
        }
    }

    void Start() {
    }

    public void UnlockGuide(string guideName, bool save = true) {
        int state = 0;
        // Only a state of 0 moves to 1; guides already at 1 or 2 keep their state.
        guideData.TryGetValue(guideName, out state);
        if (state == 0) {
            SaveState(guideName, 1, save);
        }

        // 只有当解锁时强制显示
        if (guideData[guideName] != 1) {
            // A finished guide (state 2) is not shown again.
            return;
        }

        foreach (var guide in guides) {
            // Matches guides by GameObject name, and every guide with that name is made ready.
            if (guide.name == guideName) {
                guide.Ready();
            }
        }
    }
    
    public void FinishGuide(string guideName, bool save = true) {
        int state = 0;
        guideData.TryGetValue(guideName, out state);
        // Skips the write when the guide is already finished.
        if (state != 2) {
            SaveState(guideName, 2, save);
        }
    }

    public void SaveState(string guideName, int state, bool save = true) {
        guideData[guideName] = state;
        UserData.Save(save);
    }

    /// <summary>
    /// Static flag set by GuidePointComponent on enable and disable, and handled at most once per
    /// frame in Update.
    /// </summary>
    public static bool pointsChanged = false;
    void Update() {
        if (pointsChanged) {
            pointsChanged = false;
            GuidePointComponent[] points = FindObjectsOfType<GuidePointComponent>();
            if (points.Length == 0) {
                return;
            }

            GuidePointComponent zeroPoint = points[0];
            // Keeps the point with the smallest z: z values 5, -2 and 0 pick -2. On a tie, the
            // earlier point in the array stays.
            foreach(var point in points) {
                if (zeroPoint.transform.position.z > point.transform.position.z) {
                    zeroPoint = point;
                }
            }

            if (string.IsNullOrEmpty(zeroPoint.pointName)) {
                return;
            }

            GuidePoint guidePoint = null;
            // Only names already created through DyPoint are applied; other names are ignored.
            if (GuideDefines.dynamicGuidePoints.TryGetValue(zeroPoint.pointName, out guidePoint)) {
                guidePoint.Apply(zeroPoint.gameObject);
            }
        }
    }
}
