/*
 * Replaces a TextMesh's text once at Start with its translation from Languege.STRINGS, using the
 * keyword field or, when that is empty, the mesh's current text as the key; an unknown key logs a
 * warning and leaves the text unchanged.
 */
using UnityEngine;

public class LangText : MonoBehaviour
{
    public string keyword;
    private TextMesh _tm;
    private TextMesh tm
    {
        get
        {
            if (_tm == null)
            {
                _tm = GetComponent<TextMesh>();
            }
            return _tm;
        }
    }
    void Start()
    {
        ChangeText();
    }
    void ChangeText()
    {
        if (string.IsNullOrEmpty(keyword))
        {
            keyword = tm.text;
        }
        if (string.IsNullOrEmpty(keyword))
        {
            return;
        }
        string test;
        if (Languege.STRINGS.TryGetValue(keyword, out test))
        {
            tm.text = test;
        }
        else
        {
            Debug.LogWarning("Invalid Languege keyword string:" + keyword);
        }
    }
}
