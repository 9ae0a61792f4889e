/*
 * Plays the defeat screen: the lost title stretches in, then rises, and the button grows in last;
 * closing the dialog ends the battle through the previous PrepareMenu.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class DefeatDialog : MonoBehaviour {
    public GameObject lostTitle;
    public GameObject button;

    IEnumerator OnEnter() {
        // Button 0 retries the scene, button 1 goes back to the menus.
        GetComponent<Dialog>().onClose = menu => Menus.GetPrevMenu<PrepareMenu>().EndBattle(((Dialog)menu).selectedIndex == 0);
        // Title and button start squashed to zero height; the later position tween is relative,
        // lifting the title 127 units.
        lostTitle.transform.localScale = new Vector3(1, 0, 1);
        lostTitle.transform.localPosition = Vector3.zero;

        button.transform.localScale = new Vector3(1, 0, 1);

        HOTween.To(lostTitle.transform, 0.6f, "localScale", new Vector3(1, 1, 1), false, EaseType.EaseOutSine, 0);
        yield return new WaitForSeconds(1);
        HOTween.To(lostTitle.transform, 0.5f, "localPosition", new Vector3(0, 127, 0), true, EaseType.EaseOutSine, 0);
        yield return new WaitForSeconds(1.5f);
        HOTween.To(button.transform, 0.3f, "localScale", new Vector3(1, 1, 1), false, EaseType.EaseOutSine, 0);
    }
}
