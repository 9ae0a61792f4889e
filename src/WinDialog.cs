using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// The victory dialog: the stage's coins, exp and drops, and the hero's level, atk, hp and def
/// before and after the rewards. OK goes back to the menus.
/// </summary>
public class WinDialog : Menu {
	public List<ItemInfo> itemInfos = new List<ItemInfo>();
	public int coins;
	public int exp;
	public int oldLevel, newLevel;
	public float oldExp, newExp;
	public int oldAtk, newAtk;
	public int oldHp, newHp;
	public int oldDef, newDef;

	public NumberLabel coinsLabel;
	public NumberLabel expLabel;
	public Text levelText;
	public Text atkText;
	public Text hpText;
	public Text defText;
	public Slider expSlider;
	public GameObject levelUpGo;
	public UIGridWindow itemsWindow;

	void Awake() {
		itemsWindow.onUpdate += (item, index, window) => {
			item.GetComponent<Image>().sprite = ResHelper.GetSprite(itemInfos[index].image);
			item.GetComponentInChildren<Text>().text = "x" + itemInfos[index].quantity;
		};
	}

	protected override void OnEnter() {
		base.OnEnter();
		coinsLabel.Number = 0;
		expLabel.Number = 0;
		HOTween.To(coinsLabel, 0.5f, "Number", coins);
		HOTween.To(expLabel, 0.5f, "Number", exp);
		levelText.text = Change(oldLevel, newLevel);
		atkText.text = Change(oldAtk, newAtk);
		hpText.text = Change(oldHp, newHp);
		defText.text = Change(oldDef, newDef);
		levelUpGo.SetActive(newLevel != oldLevel);
		// A level up fills the bar first, so the new progress starts from empty.
		expSlider.value = newLevel != oldLevel ? 0 : oldExp;
		HOTween.To(expSlider, 0.5f, "value", newExp);
		itemsWindow.volume = itemInfos.Count;
		itemsWindow.Refresh();
	}

	static string Change(int oldValue, int newValue) {
		return oldValue == newValue ? oldValue.ToString() : oldValue + " > " + newValue;
	}

	public void OnClickOK() {
		Menus.GetPrevMenu<PrepareMenu>().EndBattle(false);
	}
}
