using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card of the skills menu: its art, name, description and one PowerUpSkillButton per power-up
/// the card offers now.
/// </summary>
public class SkillButton : MonoBehaviour {
    public CardInfo cardInfo;
    public Image iconImage;
    public Image frameImage;
    public Text nameText;
    public Text descriptionText;
    public UIGrid buttonsGrid;

    public void Refresh() {
        iconImage.sprite = ResHelper.GetSprite(cardInfo.image);
        frameImage.sprite = ResHelper.GetSprite(cardInfo.frame);
        nameText.text = cardInfo.name;
        descriptionText.text = cardInfo.description;
        var ups = cardInfo.GetPowerUps(cardInfo.hostinfo.level);
        // Buttons beyond the count are hidden, which clears their info.
        buttonsGrid.Enlarge(ups.Count);
        for(int i = 0; i < ups.Count; i++) {
            var button = buttonsGrid.GetItem<PowerUpSkillButton>(i);
            button.cardPowerUpInfo = ups[i];
            button.Refresh();
        }
    }
}
