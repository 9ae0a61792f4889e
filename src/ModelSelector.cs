using UnityEngine;

/// <summary>
/// Two-way switch of the card mode: a tap flips selected between 0 (green, attack) and 1 (blue,
/// mode cards), shows the matching option and raises onToggle.
/// </summary>
public class ModelSelector : MonoBehaviour {
	public int selected;
	public GameObject[] options;
	public System.Action onToggle;

	void Awake() {
		GetComponent<tk2dUIItem>().OnClickUIItem += item => Toggle();
		Refresh();
	}

	public void Toggle() {
		selected = 1 - selected;
		Refresh();
		if (onToggle != null) {
			onToggle();
		}
	}

	public void Clear() {
		selected = 0;
		Refresh();
	}

	void Refresh() {
		for (int i = 0; i < options.Length; i++) {
			options[i].SetActive(i == selected);
		}
	}
}
