using UnityEngine.UI;

/// <summary>
/// Menu with buttons: a tapped button sets selectedIndex to its index and dismisses the dialog,
/// so onDismiss and onClose can read the choice. selectedIndex is -1 while nothing is chosen.
/// </summary>
public class Dialog : Menu {
    public Button[] buttons;
    public int selectedIndex = -1;

    protected virtual void Awake() {
        for (int i = 0; i < buttons.Length; i++) {
            int index = i;
            buttons[i].onClick.AddListener(() => OnClickButton(index));
        }
    }

    protected override void OnEnter() {
        selectedIndex = -1;
        base.OnEnter();
    }

    public void HideButton(int index, bool hide) {
        buttons[index].gameObject.SetActive(!hide);
    }

    public void OnClickButton(int index) {
        selectedIndex = index;
        Dimiss();
    }
}
