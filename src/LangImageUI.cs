/*
 * Same as the sprite version but for a UI Image: at Start it replaces the image's sprite with the
 * one named keyword plus Languege.imageSuffix, defaulting the keyword to the current sprite name.
 */
using UnityEngine;

public class LangImageUI : MonoBehaviour
{
    public string keyword;

    UnityEngine.UI.Image _sr;

    UnityEngine.UI.Image sr
    {
        get {
            if (_sr == null) {
                _sr = GetComponent<UnityEngine.UI.Image> ();
            }
            return _sr;
        }
    }

    void Start ()
    {
        ChangeImage ();
    }

    void ChangeImage ()
    {
        if (string.IsNullOrEmpty (keyword)) {
            keyword = sr.sprite.name;
        }
        if (string.IsNullOrEmpty (keyword)) {
            return;
        }
        // The field is changed in place, e.g. "title" with suffix "_en" looks up "title_en"; a
        // missing sprite only logs a warning.
        keyword += Languege.imageSuffix;
        Sprite newSprite = ResHelper.GetSprite (keyword);
        if (newSprite != null) {
            sr.sprite = newSprite;
        } else {
            Debug.LogWarning ("Invalid Languege Image: " + keyword);
        }
    }

}
