using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows Number through format on a UI Text (text) or a TextMesh (testMesh). Number is a property
/// so HOTween can tween it by name.
/// </summary>
public class NumberLabel : MonoBehaviour {
    public string format = "{0:0}";
    public Text text;
    public TextMesh testMesh;
    float number;

    public float Number {
        get { return number; }
        set {
            number = value;
            Refresh();
        }
    }

    public void Refresh() {
        if (text == null && testMesh == null) {
            text = GetComponent<Text>();
            testMesh = GetComponent<TextMesh>();
        }
        string s = string.Format(format, number);
        if (text != null) text.text = s;
        if (testMesh != null) testMesh.text = s;
    }
}
