using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one power-up of a card with the materials it takes (owned/needed) and runs it on confirm.
/// </summary>
public class UpgradeSkillMenu : MonoBehaviour {
    public CardPowerUpInfo cardPowerUpInfo;

    public Image titleImage;
    public Text nameText;
    public Text descriptionText;
    public UIGrid materialsGrid;
    public Text confirmText;
    public Button confirmButton;
    public Button closeButton;

    void Awake() {
        confirmButton.onClick.AddListener(OnConfirm);
        closeButton.onClick.AddListener(GetComponent<Menu>().Dimiss);
    }

    void OnEnter() {
        Refresh();
    }

    public void Refresh() {
        var info = cardPowerUpInfo;
        // Learning a card has no title image.
        titleImage.gameObject.SetActive(info.title != null);
        if(info.title != null) {
            titleImage.sprite = ResHelper.GetSprite(info.title);
        }
        nameText.text = info.cardInfo.name;
        descriptionText.text = info.description;
        confirmText.text = Languege.GetString(info.txt);
        materialsGrid.Enlarge(info.materials.Count);
        for(int i = 0; i < info.materials.Count; i++) {
            var icon = materialsGrid.GetItem<MaterialIcon>(i);
            icon.itemInfo = info.materials[i];
            icon.Refresh();
        }
    }

    /// <summary>
    /// The action takes nothing when a material is short. After a success the skills menu and this
    /// menu show the card's next power-up of the same kind; the menu closes when there is none.
    /// </summary>
    void OnConfirm() {
        if(!cardPowerUpInfo.action()) {
            return;
        }
        var card = cardPowerUpInfo.cardInfo;
        var type = cardPowerUpInfo.type;
        Menus.GetPrevMenu<SkillsMenu>().Refresh();
        cardPowerUpInfo = card.GetPowerUps(card.hostinfo.level).Find(up => up.type == type);
        if(cardPowerUpInfo == null) {
            GetComponent<Menu>().Dimiss();
        } else {
            Refresh();
        }
    }
}
