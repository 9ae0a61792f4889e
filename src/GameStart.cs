/*
 * Title screen. Awake preloads glyphs, sets up HOTween with its overwrite manager off, and starts
 * user data and background init. Update scrolls the background by speed, Start blinks the tap
 * prompt in a loop, and a click hides the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class GameStart : MonoBehaviour
{
    public Font[] preloadFonts;
    public string preloadString;
    public GameBackground background;
    public SpriteRenderer tapStart;
    public float speed = 1;
    
    void Awake()
    {
        foreach (var font in preloadFonts) {
            // Makes each dynamic font render these characters up front.
            font.RequestCharactersInTexture(preloadString);
        }
        HOTween.Init(true, true, true);
        HOTween.EnableOverwriteManager(false);
        UserData.Instance.WaitInit();
        background.Init();
    }
    
    void Update()
    {
        // Negative step scrolls the background in the opposite direction at speed units per
        // second.
        background.Move(-speed * Time.smoothDeltaTime);
    }
    
    public void OnClick()
    {
        gameObject.SetActive(false);
    }
    
    IEnumerator Start()
    {
        tapStart.color = Color.white;
        // Each cycle waits 0.5 s, fades out over 1 s, waits 0.5 s, then fades in over 1 s: 3 s in
        // all. The loop ends only when the object is deactivated, which stops its coroutines.
        while (true) {
            yield return new WaitForSeconds(0.5f);
            yield return this.StartCoroutine(HOTween.To(tapStart, 1f, "color", new Color(1, 1, 1, 0)).WaitForCompletion());
            
            yield return new WaitForSeconds(0.5f);
            yield return this.StartCoroutine(HOTween.To(tapStart, 1f, "color", new Color(1, 1, 1, 1)).WaitForCompletion());
        }
    }
}
