/*
 * Button that moves from the Menu enclosing it to another menu. It uses the assigned nextMenu, or
 * else the registered menu named nextMenuName. Setting forward to false skips recording the return
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextMenuButton : MonoBehaviour {
    public string nextMenuName;
    public Menu nextMenu;
    public bool forward = true;

    Button _button;
    public Button button {
        get {
            if(_button==null) {
                _button = GetComponent<Button>();
            }
            return _button;
        }
    }

    void Start() {
        button.onClick.AddListener(OnClick);
    }

    public void OnClick() {
        Menu m = nextMenu;
        if(m==null) {
            m = Menus.NewMenu(nextMenuName);
        }
        Menus.Transit(GetComponentInParent<Menu>(), m, forward);
    }
}
