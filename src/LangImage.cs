/*
 * At Start, swaps a SpriteRenderer's sprite for its language variant, looked up by keyword plus
 * Languege.imageSuffix; an empty keyword defaults to the current sprite's name.
 */
using UnityEngine;

public class LangImage : MonoBehaviour
{
    public string keyword;

    SpriteRenderer _sr;

    /// <summary>
    /// Fetches the component on first use and caches it.
    /// </summary>
    SpriteRenderer sr
    {
        get {
            if (_sr == null) {
                _sr = GetComponent<SpriteRenderer> ();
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
        // The suffix is appended to the keyword field itself, e.g. keyword "logo" with suffix
        // "_en" becomes "logo_en" before the lookup.
        keyword += Languege.imageSuffix;
        Sprite newSprite = ResHelper.GetSprite (keyword);
        if (newSprite != null) {
            sr.sprite = newSprite;
        } else {
            Debug.LogWarning ("Invalid Languege Image: " + keyword);
        }
    }

}
