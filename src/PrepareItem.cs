/*
 * Draws one selectable item row. It shows a quality frame for starred items, a rotated rune frame
 * with a half-size icon for runes, a check mark, the name, the description and a quantity label
 * above one. When the bag holds the item and showQuantity is set, it shows the owned count,
 * otherwise a price in diamonds or coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrepareItem : MonoBehaviour {
    public ItemInfo itemInfo;

    public Image qualityImage;
    public Image iconImage;
    public GameObject checkGo;
    public Text nameText;
    public Text descText;

    public GameObject ownGo;
    public Text ownText;

    public GameObject diamondsGo;
    public Text diamondsText;
    public GameObject coinsGo;
    public Text coinsText;
    public bool selected;
    public NumberLabel quantityLabel;
    public Image runeImage;
    public bool showQuantity = true;

    public void Refresh() {
        if(itemInfo.desc.star == 0) {
            qualityImage.gameObject.SetActive(false);
        } else {
            qualityImage.sprite = ResHelper.GetSprite(itemInfo.qualityImage);
            qualityImage.gameObject.SetActive(true);
        }
        if(itemInfo.isRune) {
            runeImage.gameObject.SetActive(true);
            // A negative angle turns the frame clockwise by 60 degrees per slot, so slot 3 gives
            // -180 degrees.
            var angle = -itemInfo.slot * 60;
            runeImage.transform.localEulerAngles = new Vector3(0,0,angle);
            runeImage.sprite = ResHelper.GetSprite(itemInfo.desc.rune==1 ? "rune" : "rune2");
            iconImage.transform.localScale = Vector3.one / 2;
        } else {
            runeImage.gameObject.SetActive(false);
            iconImage.transform.localScale = Vector3.one;
        }

        iconImage.sprite = ResHelper.GetSprite(itemInfo.image);
        qualityImage.SetNativeSize();
        iconImage.SetNativeSize();
        checkGo.SetActive(selected);
        nameText.text = itemInfo.name;
        descText.text = itemInfo.description;
        // The label is updated only when the count is above 1, since it is hidden otherwise.
        if(itemInfo.quantity > 1) {
            quantityLabel.Number = itemInfo.quantity;
        }
        quantityLabel.gameObject.SetActive(itemInfo.quantity > 1);
        if(itemInfo.bagQuantity >0 && showQuantity) {
            diamondsGo.SetActive(false);
            coinsGo.SetActive(false);
            ownGo.SetActive(true);
            ownText.text = "X "+itemInfo.bagQuantity;
        } else {
            ownGo.SetActive(false);
            // byDiamond picks which price is visible. Both price texts are filled anyway.
            diamondsGo.SetActive(itemInfo.byDiamond);
            coinsGo.SetActive(!itemInfo.byDiamond);
            diamondsText.text = itemInfo.diamond.ToString();
            coinsText.text = itemInfo.money.ToString();
        }
    }
}
