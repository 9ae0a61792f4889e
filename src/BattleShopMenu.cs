using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The merchant's round: the goods as rows with their prices; tapped rows join the selection
/// (shown in selectedItemsWindow, the totals below). Buy (selectedIndex 1) takes the selection
/// when coins and gems cover it and ends the round; Fight (selectedIndex 0) starts a board
/// against the merchant. Game reads the choice when the menu closes.
/// </summary>
public class BattleShopMenu : Menu {
	public List<ItemInfo> items = new List<ItemInfo>();
	public List<ItemInfo> selectedItemInfos = new List<ItemInfo>();
	public UIGridWindow itemsWindow;
	public UIGridWindow selectedItemsWindow;
	public NumberLabel moneyLabel;
	public NumberLabel diamondLabel;
	public int selectedIndex;

	void Awake() {
		itemsWindow.onUpdate += (row, index, window) => {
			var item = row.GetComponent<PrepareItem>();
			item.itemInfo = items[index];
			item.selected = selectedItemInfos.Contains(items[index]);
			item.showQuantity = false;
			item.Refresh();
		};
		itemsWindow.onTap += (row, index, window) => {
			if (!selectedItemInfos.Remove(items[index])) {
				selectedItemInfos.Add(items[index]);
			}
			Refresh();
		};
		selectedItemsWindow.onUpdate += (item, index, window) => {
			item.GetComponent<Image>().sprite = ResHelper.GetSprite(selectedItemInfos[index].image);
		};
	}

	public new void Clear() {
		base.Clear();
		selectedItemInfos.Clear();
		selectedIndex = 0;
	}

	protected override void OnEnter() {
		base.OnEnter();
		Refresh();
	}

	public void OnFocus() {
		GuideDefines.pEnterShopMenu.Apply(gameObject);
	}

	int money { get { int n = 0; selectedItemInfos.ForEach(i => n += i.money); return n; } }
	int diamond { get { int n = 0; selectedItemInfos.ForEach(i => n += i.diamond); return n; } }

	void Refresh() {
		itemsWindow.volume = items.Count;
		itemsWindow.Refresh();
		selectedItemsWindow.volume = selectedItemInfos.Count;
		selectedItemsWindow.Refresh();
		moneyLabel.Number = money;
		diamondLabel.Number = diamond;
	}

	public void OnClickBuy() {
		if (money > UserData.Instance.money || diamond > UserData.Instance.diamond) {
			Tips.Instance.Show(Languege.GetString(money > UserData.Instance.money ? "Not enough coins" : "Not enough gems"));
			return;
		}
		selectedIndex = 1;
		Back();
	}

	public void OnClickFight() {
		selectedIndex = 0;
		Back();
	}
}
