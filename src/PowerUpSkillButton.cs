/*
 * Button that opens the UpgradeSkillMenu for the power-up info assigned to it. The info is cleared
 * when the button is disabled, so it must be assigned again before Refresh or a click after the
 * button is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpSkillButton : MonoBehaviour {

    public CardPowerUpInfo cardPowerUpInfo;

    Button _button;
    public Button button {
        get {
            if(_button==null) {
                _button = GetComponent<Button>();
            }
            return _button;
        }
    }

    Image _image;
    public Image image {
        get {
            if(_image==null) {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    void Awake() {
        button.onClick.AddListener(OnClick);
    }

    public void Refresh() {
        image.sprite = ResHelper.GetSprite(cardPowerUpInfo.buttonImage);
    }

    void OnDisable() {
        cardPowerUpInfo = null;
    }

    void OnClick() {
        var menu= Menus.NewMenu<UpgradeSkillMenu>();
        menu.cardPowerUpInfo = cardPowerUpInfo;
        Menus.Show(menu);
    }
}
