/*
 * Dialog that takes a title, a description and two button labels, and calls HideButton with false
 * for button 0 and button 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class NormalDialog : Dialog {
    public Text titleText;
    public Text descriptionText;
    public Text button1Text;
    public Text button2Text;

    public void Set(string title, string desc, string button1, string button2) {
        titleText.text = title;
        descriptionText.text = desc;
        button1Text.text = button1;
        button2Text.text = button2;
        HideButton(0,false);
        HideButton(1,false);
    }
}
