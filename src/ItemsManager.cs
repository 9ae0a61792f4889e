using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The battle's item slots. A carried item sits in the first free slot; tapping its slot while a
/// board runs uses it on the hero (its use effect against the target), one piece at a time.
/// </summary>
public class ItemsManager : Singleton<ItemsManager> {
	public Transform[] slots;
	GameItem[] items;
	bool busy;

	void Awake() {
		items = new GameItem[slots.Length];
		for (int i = 0; i < slots.Length; i++) {
			int index = i;
			slots[i].GetComponent<tk2dUIItem>().OnClickUIItem += item => UseItem(index);
		}
	}

	public void Init() {
		for (int i = 0; i < items.Length; i++) {
			if (items[i] != null) {
				Destroy(items[i].gameObject);
			}
			items[i] = null;
		}
		busy = false;
	}

	/// <summary>
	/// Returns the item shown in its slot, or null when every slot is taken.
	/// </summary>
	public GameItem AddItem(ItemInfo info) {
		int index = GetEmptyItemSlotIndex();
		if (index < 0) {
			return null;
		}
		var item = GameItem.Create(info);
		item.showBg = false;
		item.transform.parent = slots[index];
		item.transform.localPosition = new Vector3(0, 0, -0.1f);
		item.transform.localScale = Vector3.one;
		item.Refresh();
		items[index] = item;
		var game = Singleton<Game>.Instance;
		item.onAdd(game.hero, game.target.body);
		return item;
	}

	public int GetEmptyItemSlotIndex() {
		return System.Array.FindIndex(items, item => item == null);
	}

	/// <summary>
	/// The items not used up, to be given back after a win.
	/// </summary>
	public List<ItemInfo> GetLeftItems() {
		var list = new List<ItemInfo>();
		foreach (var item in items) {
			if (item != null) {
				list.Add(item.info);
			}
		}
		return list;
	}

	public void UseItem(int index) {
		var board = Singleton<Board>.Instance;
		if (items[index] == null || busy || board == null || !board.playing || Singleton<Game>.Instance.hero.dead) {
			return;
		}
		StartCoroutine(DoUseItem(index));
	}

	IEnumerator DoUseItem(int index) {
		busy = true;
		var item = items[index];
		var game = Singleton<Game>.Instance;
		GuideDefines.pUseItem.Apply(item.gameObject);
		AudioManager.Play(item.info.desc.pickupSound);
		yield return StartCoroutine(item.Present());
		item.onUse(game.hero, game.target.body);
		item.transform.localScale = Vector3.one;
		if (--item.info.quantity <= 0) {
			items[index] = null;
			item.onRemove(game.hero, game.target.body);
			yield return StartCoroutine(item.BeDefeated());
			Destroy(item.gameObject);
		}
		busy = false;
		// The done point waits for a guide page that the use opened to be closed.
		while (FindObjectsOfType<GuidePage>().Length > 0) {
			yield return null;
		}
		GuideDefines.pUseItemDone.Apply(gameObject);
	}
}
