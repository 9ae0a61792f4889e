using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows each message it is given for duration seconds of real time, one after the other, then
/// hides. Makes its own Text when none is set.
/// </summary>
public class Tips : SingletonAuto<Tips> {
    public Text text;
    public float duration = 2;
    float left;
    Queue<string> waiting = new Queue<string>();

    public void Show(string message) {
        if (text == null) {
            text = new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
            text.transform.SetParent(transform, false);
        }
        if (left > 0) {
            waiting.Enqueue(message);
            return;
        }
        text.text = message;
        text.gameObject.SetActive(true);
        left = duration;
    }

    void Update() {
        if (left > 0 && (left -= Time.unscaledDeltaTime) <= 0) {
            if (waiting.Count > 0) {
                Show(waiting.Dequeue());
            } else {
                text.gameObject.SetActive(false);
            }
        }
    }
}
