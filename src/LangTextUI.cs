/*
 * Does the same keyword lookup as LangText, but for a UI Text: at Start the keyword, or the
 * current text when the keyword is empty, is looked up in Languege.STRINGS and assigned as stored,
 * without the escaped-newline conversion that Languege.GetString applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangTextUI : MonoBehaviour
{
    public string keyword;
    private Text _tm;
    private Text tm
    {
        get
        {
            if (_tm == null)
            {
                _tm = GetComponent<Text>();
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
        string test = string.Empty;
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
