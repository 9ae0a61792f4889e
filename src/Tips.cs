using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message for duration seconds of real time, then hides it; a new message replaces
/// the one showing. Makes its own Text when none is set.
/// </summary>
public class Tips : SingletonAuto<Tips> {
    public Text text;
    public float duration = 2;
    float left;

    public void Show(string message) {
        if (text == null) {
            text = new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
            text.transform.SetParent(transform, false);
        }
        text.text = message;
        text.gameObject.SetActive(true);
        left = duration;
    }

    void Update() {
        if (left > 0 && (left -= Time.unscaledDeltaTime) <= 0) {
            text.gameObject.SetActive(false);
        }
    }
}
