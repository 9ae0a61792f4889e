/*
 * Draws an item icon. For rune items it adds a rotated rune frame and shows the icon at half size.
 * It also draws a quality frame when the item has stars and the bag count when above one. Create
 * clones a prefab loaded once from Resources and cached in a static field. A null itemInfo hides
 * the content but still applies the interactable flag to the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuIcon : MonoBehaviour {
    /// <summary>
    /// itemInfo is not serialized, so each instance gets its item from Create or from direct
    /// assignment.
    /// </summary>
    [System.NonSerialized]
    public ItemInfo itemInfo;
    public Image rune;
    public Image sprite;
    public Image qualitySprite;
    public Text quantityText;
    public bool showQuantity = true;
    public bool showBack;
    public bool interactable;

    public GameObject content;
    public Image backImage;


    static MenuIcon prefab = null;
    public static MenuIcon Create(ItemInfo info) {
        if(prefab==null) {
            prefab = Resources.Load<MenuIcon>("MenuIcon");
        }
        MenuIcon obj = Instantiate(prefab) as MenuIcon;
        obj.itemInfo = info;
        return obj;
    }

    Button _button;
    public Button button {
        get {
            if(_button==null) {
                _button = GetComponent<Button>();
            }
            return _button;
        }
    }

    public void Refresh() {
        backImage.enabled = showBack;
        if(itemInfo!=null) {
            content.SetActive(true);

            if(itemInfo.isRune) {
                rune.gameObject.SetActive(true);
                // Each slot turns the rune frame by 60 degrees clockwise, so slot 2 gives -120
                // degrees and six slots cover a full turn.
                var angle = -itemInfo.slot * 60;
                rune.transform.localEulerAngles = new Vector3(0,0,angle);
                rune.sprite = ResHelper.GetSprite(itemInfo.desc.rune==1 ? "rune" : "rune2");
            } else {
                rune.gameObject.SetActive(false);
            }

            sprite.sprite = ResHelper.GetSprite(itemInfo.image);
            sprite.transform.localScale = Vector3.one / (itemInfo.isRune ? 2 : 1);
            if(itemInfo.desc.star==0) {
                qualitySprite.gameObject.SetActive(false);
            } else {
                qualitySprite.sprite = ResHelper.GetSprite(itemInfo.qualityImage);
                qualitySprite.gameObject.SetActive(true);
            }

            sprite.SetNativeSize();
            qualitySprite.SetNativeSize();


            // The count is shown only when showQuantity is set and the bag holds more than one
            // item.
            quantityText.gameObject.SetActive(showQuantity && itemInfo.bagQuantity>1);
            quantityText.text = itemInfo.bagQuantity.ToString();
            button.interactable = interactable;

        } else {
            content.SetActive(false);
            button.interactable = interactable;
        }
    }
}
