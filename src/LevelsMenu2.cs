using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The level map: one node per scene of the current difficulty, shown locked, open or cleared as
/// the save says. Tapping an open node opens the prepare menu for that scene.
/// </summary>
public class LevelsMenu2 : Menu {
	public UIGridWindow nodesWindow;
	public List<SceneInfo> scenes = new List<SceneInfo>();

	void Awake() {
		nodesWindow.onUpdate += OnUpdateNode;
		nodesWindow.onTap += OnTapNode;
	}

	protected override void OnEnter() {
		base.OnEnter();
		scenes = SceneInfo.GetScenes(UserData.Instance.currentDifficulty);
		nodesWindow.volume = scenes.Count;
		nodesWindow.Refresh();
	}

	public void OnFocus() {
		GuideDefines.pEnterLevelMap.Apply(gameObject);
	}

	void OnUpdateNode(Transform node, int index, UIGridWindow window) {
		var scene = scenes[index];
		node.GetComponent<Image>().sprite = ResHelper.GetSprite(!scene.unlocked ? "map-node-locked" : scene.cleared ? "map-node-cleared" : scene.desc.image);
		node.GetComponentInChildren<Text>().text = scene.desc.no.ToString();
	}

	void OnTapNode(Transform node, int index, UIGridWindow window) {
		if (!scenes[index].unlocked) {
			return;
		}
		var prepare = Menus.NewMenu<PrepareMenu>("PrepareMenu");
		prepare.sceneInfo = scenes[index];
		Next(prepare);
	}

	/// <summary>
	/// Scrolls the map so that node sits at the map's origin.
	/// </summary>
	public void MoveToNodeIndex(int index) {
		var grid = nodesWindow.grid.transform;
		grid.localPosition = new Vector3(-index * nodesWindow.grid.cellWidth, grid.localPosition.y, grid.localPosition.z);
	}

	public void OnClickBack() {
		Back();
		Menu dark;
		if (Menus.Instance.menus.TryGetValue("DarkMenu", out dark) && dark.gameObject.activeSelf) {
			dark.Back();
		}
	}
}
