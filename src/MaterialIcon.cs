/*
 * Draws one crafting-material slot: the item image, a quality frame when the item has stars, and a
 * quantity text. Item id 1 shows only the required amount, while other items show
 * "owned/required", for example "3/5". The text turns red whenever the bag holds fewer than
 * required, so 3 of 5 is red.
 */
using UnityEngine;
using UnityEngine.UI;


public class MaterialIcon : MonoBehaviour {
    public ItemInfo itemInfo;

    public Image sprite;
    public Image qualitySprite;
    public Text quantityText;

    public void Refresh() {
        sprite.sprite = ResHelper.GetSprite(itemInfo.image);
        if(itemInfo.desc.star==0) {
            qualitySprite.gameObject.SetActive(false);
        } else {
            qualitySprite.sprite = ResHelper.GetSprite(itemInfo.qualityImage);
            qualitySprite.gameObject.SetActive(true);
        }

        // Both images are resized to their sprites' native sizes each time, even when the quality
        // frame is hidden.
        sprite.SetNativeSize();
        qualitySprite.SetNativeSize();

        if(itemInfo.id==1) {
            quantityText.text = string.Format("{0}",itemInfo.quantity);
        } else {
            quantityText.text = string.Format("{0}/{1}",itemInfo.bagQuantity,itemInfo.quantity);
        }
        quantityText.color = itemInfo.bagQuantity>=itemInfo.quantity ? Color.white : Color.red;
    }
}
