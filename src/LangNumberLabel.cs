/*
 * Localizes the format string of a NumberLabel on the same GameObject once, at Start, by looking
 * up the keyword in Languege.STRINGS; an empty keyword falls back to the label's current format,
 * which then serves as the key.
 */
using UnityEngine;
using Model;

public class LangNumberLabel : MonoBehaviour
{
    public string keyword;
    private NumberLabel _nl;
    public NumberLabel nl
    {
        get
        {
            if (_nl == null)
            {
                _nl = GetComponent<NumberLabel>();
            }
            return _nl;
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
            keyword = nl.format;
        }
        if (string.IsNullOrEmpty(keyword))
        {
            return;
        }
        string test;
        if (Languege.STRINGS.TryGetValue(keyword, out test))
        {
            nl.format = test;
            nl.Refresh();
        }
        else
        {
            Debug.LogWarning("Invalid Languege keyword string:" + keyword);
        }
    }
}
