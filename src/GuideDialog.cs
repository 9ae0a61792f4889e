/*
 * Shows a sequence of localized dialog lines in the child Text, and restarts at the first line
 * each time the object is enabled.
 */
using UnityEngine;
using System;

public class GuideDialog : MonoBehaviour {
    public string[] dialogs;
    public int index;

    [NonSerialized]
    UnityEngine.UI.Text _dialogText;
    UnityEngine.UI.Text dialogText {
        get {
            if (_dialogText == null) {
                _dialogText = GetComponentInChildren<UnityEngine.UI.Text>();
            }
            return _dialogText;
        }
    }

    void OnEnable() {
        index = 0;
        ShowDialog();
    }

    public void ShowDialog() {
        dialogText.text = Languege.GetString(dialogs[index]);
    }

    public bool IsEnd() {
        // Returns true once the last line is shown: with 3 lines, from index 2 on. An empty array
        // also counts as ended.
        if (index >= dialogs.Length - 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Has no bound check of its own; GuidePage calls it only while IsEnd is false.
    /// </summary>
    public void NextDialog() {
        ++index;
        ShowDialog();
    }
}
