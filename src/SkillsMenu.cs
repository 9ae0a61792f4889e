using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the current hero's cards, one SkillButton each, with the coins to spend on them.
/// </summary>
public class SkillsMenu : MonoBehaviour {
    public UIGridWindow window;
    public NumberLabel coinsLabel;

    List<CardInfo> cardInfos { get { return UserData.Instance.heroMgr.currentHeroInfo.cardinfos; } }

    void Awake() {
        window.onUpdate += OnWindowUpdate;
    }

    void OnEnter() {
        Refresh();
    }

    public void Refresh() {
        coinsLabel.Number = UserData.Instance.money;
        window.volume = cardInfos.Count;
        window.Refresh();
    }

    void OnWindowUpdate(Transform trans, int index, UIGridWindow window) {
        var button = trans.GetComponent<SkillButton>();
        button.cardInfo = cardInfos[index];
        button.Refresh();
    }

    /// <summary>
    /// The grid is filled in OnEnter, before the guides look at its buttons here.
    /// </summary>
    public void OnFocus() {
        GuideDefines.pEnterSkillMenu.Apply(gameObject);
    }
}
