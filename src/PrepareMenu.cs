using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Before a scene: rows (PrepareItem) of the battle items the hero's level allows, each showing
/// how many are owned or its price. Up to one item per battle slot can be chosen; Start takes the
/// owned ones from the bag, buys the others with coins or gems, takes the scene's ticket cost and
/// starts the battle. It also ends battles: back to the menus, or a free retry.
/// </summary>
public class PrepareMenu : Menu {
	public SceneInfo sceneInfo;
	public Game game;
	public UIGridWindow itemsWindow;
	public Text titleText;
	public Text ticketText;
	public NumberLabel coinsLabel;
	public NumberLabel diamondsLabel;
	public List<ItemInfo> itemInfos = new List<ItemInfo>();
	public List<ItemInfo> selected = new List<ItemInfo>();
	bool guidesAdded;

	void Awake() {
		itemsWindow.onUpdate += OnUpdateItem;
		itemsWindow.onTap += OnTapItem;
	}

	protected override void OnEnter() {
		base.OnEnter();
		int level = UserData.Instance.heroMgr.currentHeroInfo.level;
		itemInfos.Clear();
		selected.Clear();
		foreach (var desc in GameData.data.itemCsvs.Values) {
			if (desc.type == Model.ItemType.item && desc.useEffect != Model.EffectType.Nothing && desc.unlockLvl <= level) {
				itemInfos.Add(ItemInfo.CreateItem(desc.Id, 1, 1));
			}
		}
		titleText.text = string.Format(Languege.GetString("Stage {0}"), sceneInfo.desc.no);
		ticketText.gameObject.SetActive(sceneInfo.ticket > 0);
		ticketText.text = "x " + sceneInfo.ticket;
		Refresh();
	}

	public void OnFocus() {
		GuideDefines.pEnterPrepareMenu.Apply(gameObject);
	}

	void Refresh() {
		coinsLabel.Number = UserData.Instance.money;
		diamondsLabel.Number = UserData.Instance.diamond;
		itemsWindow.volume = itemInfos.Count;
		itemsWindow.Refresh();
	}

	void OnUpdateItem(Transform row, int index, UIGridWindow window) {
		var item = row.GetComponent<PrepareItem>();
		item.itemInfo = itemInfos[index];
		item.selected = selected.Contains(itemInfos[index]);
		item.Refresh();
	}

	void OnTapItem(Transform row, int index, UIGridWindow window) {
		var info = itemInfos[index];
		if (!selected.Remove(info) && selected.Count < game.itemsManager.slots.Length) {
			selected.Add(info);
		}
		Refresh();
	}

	public void OnClickStart() {
		var user = UserData.Instance;
		int money = 0, gems = 0;
		foreach (var info in selected) {
			if (info.bagQuantity == 0) {
				money += info.money;
				gems += info.diamond;
			}
		}
		string refuse = money > user.money ? "Not enough coins" : gems > user.diamond ? "Not enough gems"
			: sceneInfo.ticket > 0 && !user.ConsumeTicket(sceneInfo.ticket) ? "Not enough tickets" : null;
		if (refuse != null) {
			Tips.Instance.Show(Languege.GetString(refuse));
			return;
		}
		foreach (var info in selected) {
			if (info.bagQuantity > 0) {
				user.itemMgr.Consume(info.id, 1, false);
			}
		}
		user.ConsumeMoney(money);
		user.ConsumeDiamond(gems);
		UserData.Save();
		StartBattle(sceneInfo, selected.ToArray());
	}

	static void HideMenus() {
		foreach (var menu in Menus.Instance.menus.Values) {
			menu.gameObject.SetActive(false);
		}
	}

	public void StartBattle(SceneInfo scene, ItemInfo[] items) {
		HideMenus();
		game.sceneInfo = scene;
		game.heroInfo = UserData.Instance.heroMgr.currentHeroInfo;
		game.items = items;
		game.gameObject.SetActive(true);
		// The battle's guides join the guide manager once, before the game's first guide point.
		if (!guidesAdded && Singleton<GuideManager>.Instance != null) {
			guidesAdded = true;
			Singleton<GuideManager>.Instance.AddGameGuides();
		}
		game.StartCoroutine(game.GameStart());
	}

	/// <summary>
	/// Clears the battle; a retry plays the same scene again without items, otherwise the main
	/// menu comes back.
	/// </summary>
	public void EndBattle(bool retry) {
		Time.timeScale = 1;
		game.StopAllCoroutines();
		game.ClearResources();
		if (retry) {
			StartBattle(game.sceneInfo, new ItemInfo[0]);
			return;
		}
		game.gameObject.SetActive(false);
		HideMenus();
		Menus.Show(Menus.Instance.menus["MainMenu"]);
	}
}
