using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The current hero's runes: the bag's runes in window (a tap equips one in its slot, replacing the
/// rune there) and one MenuIcon per slot for the equipped ones (a tap takes it off), with the
/// hero's stats and rune suits.
/// </summary>
public class RuneMenu : MonoBehaviour {
    public UIGridWindow window;
    public Transform[] slots;
    public NumberLabel atkLabel;
    public NumberLabel defLabel;
    public NumberLabel hpLabel;
    public Text suitsText;

    List<MenuIcon> slotIcons = new List<MenuIcon>();
    List<ItemInfo> bagRunes;
    HeroInfo heroInfo { get { return UserData.Instance.heroMgr.currentHeroInfo; } }

    void Awake() {
        window.onUpdate += OnWindowUpdate;
        foreach(var slot in slots) {
            var icon = MenuIcon.Create(null);
            icon.transform.SetParent(slot, false);
            icon.showBack = true;
            icon.button.onClick.AddListener(() => {
                if(icon.itemInfo != null) {
                    heroInfo.UnEquipRune(icon.itemInfo);
                    Refresh();
                }
            });
            slotIcons.Add(icon);
        }
    }

    void OnEnter() {
        Refresh();
    }

    public void Refresh() {
        bagRunes = UserData.Instance.itemMgr.GetRuneItems();
        window.volume = bagRunes.Count;
        window.Refresh();
        for(int i = 0; i < slotIcons.Count; i++) {
            // Slot icons are indexed by the rune's slot; an empty slot has no info.
            slotIcons[i].itemInfo = heroInfo.runes.Find(r => r.slot == i);
            slotIcons[i].interactable = slotIcons[i].itemInfo != null;
            slotIcons[i].Refresh();
        }
        atkLabel.Number = heroInfo.atk.IntValue;
        defLabel.Number = heroInfo.def.IntValue;
        hpLabel.Number = heroInfo.hp.IntValue;
        suitsText.text = string.Join("\n", heroInfo.runeSuits.ConvertAll(s => s.name + ": " + s.description).ToArray());
    }

    void OnWindowUpdate(Transform trans, int index, UIGridWindow window) {
        var icon = trans.GetComponent<MenuIcon>();
        icon.itemInfo = bagRunes[index];
        icon.interactable = true;
        icon.Refresh();
        icon.button.onClick.RemoveAllListeners();
        icon.button.onClick.AddListener(() => {
            heroInfo.EquipRune(icon.itemInfo);
            Refresh();
        });
    }

    public void OnFocus() {
        GuideDefines.pEnterRumeMenu.Apply(gameObject);
    }
}
