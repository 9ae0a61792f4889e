/*
 * Shows one item as layered sprites. Create loads the prefab from Resources once, caches it, and
 * attaches the info. Refresh sets the icon, quality, rune and background from that info. Present
 * runs a one-second sweep by moving the shader's _BeginU from -5 to 5 through a per-frame action
 * run in Update, and BeDefeated fades the item out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class GameItem : MonoBehaviour
{
    public ItemInfo info;
    public GameObject bgGo;
    public SpriteRenderer sprite;
    public SpriteRenderer qualitySprite;
    public SpriteRenderer presentSprite;
    public SpriteRenderer runeSprite;
    public bool showBg = true;
    
    /// <summary>
    /// Per-frame callbacks run by Update; Present adds and later removes its own.
    /// </summary>
    Action updateAction = () => { };
    
    static GameItem prefab = null;
    public static GameItem Create(ItemInfo info)
    {
        if (prefab == null)
            prefab = Resources.Load<GameItem>("GameItem");
        var res = Instantiate(prefab) as GameItem;
        res.info = info;
        return res;
    }
    
    public Func<Body, Body, HitResult> onAdd {
        get {
            return info.onAdd;
        }
    }
    
    public Func<Body, Body, HitResult> onUse {
        get {
            return info.onUse;
        }
    }
    
    public Action<Body, Body> onRemove {
        get {
            return info.onRemove;
        }
    }
    

    
    public void Refresh()
    {
        if (info.isRune) {
            runeSprite.gameObject.SetActive(true);
            // Rotates the rune 60° further per slot: slot 2 gives -120.
            var z = -info.slot * 60;
            runeSprite.transform.localEulerAngles = new Vector3(0, 0, z);
            // A rune value of 1 selects "rune"; any other value selects "rune2".
            runeSprite.sprite = ResHelper.GetSprite(info.desc.rune == 1 ? "rune" : "rune2");
            sprite.transform.localScale = Vector3.one / 2;
        } else {
            runeSprite.gameObject.SetActive(false);
            sprite.transform.localScale = Vector3.one;
        }
        
        sprite.sprite = ResHelper.GetSprite(info.image);
        
        // Items with zero stars show no quality frame.
        if (info.desc.star == 0)
            qualitySprite.gameObject.SetActive(false);
        else {
            qualitySprite.sprite = ResHelper.GetSprite(info.qualityImage);
            qualitySprite.gameObject.SetActive(true);
        }
        presentSprite.sprite = ResHelper.GetSprite(info.image);
        bgGo.SetActive(showBg);
    }
    
    
    void Start()
    {
        presentSprite.gameObject.SetActive(false);
    }
    
    void Update()
    {
        updateAction();
    }
    
    float presentX {
        get {
            return presentSprite.material.GetFloat("_BeginU");
        }
        set {
            presentSprite.material.SetFloat("_BeginU", value);
        }
    }

    public IEnumerator Present()
    {
        var duration = 1f;
        var left = 5f;
        // Covers -5 to 5, ten units, in duration: 10 per second.
        var vel = left * 2f / duration;
        transform.localScale = new Vector3(2f, 2f, 1);
        qualitySprite.gameObject.SetActive(false);
        presentX = -left;
        presentSprite.gameObject.SetActive(true);
        
        // Passes the sprite's rect within its atlas texture to the shader, each value divided by
        // the texture width.
        presentSprite.material.SetFloat("_ratio", presentSprite.sprite.textureRect.width / presentSprite.sprite.texture.width);
        presentSprite.material.SetFloat("_x", presentSprite.sprite.textureRect.x / presentSprite.sprite.texture.width);
        presentSprite.material.SetFloat("_y", presentSprite.sprite.textureRect.y / presentSprite.sprite.texture.width);
        
        Action action = null;
        // Declared before assignment so the lambda can remove itself once the sweep reaches left.
        action = () => {
            presentX += vel * Time.smoothDeltaTime;
            if (presentX >= left) {
                updateAction -= action;
                presentSprite.gameObject.SetActive(false);
            }
        };
        updateAction += action;
        yield return new WaitForSeconds(duration);
    }
    
    public IEnumerator BeDefeated()
    {
        yield return this.StartCoroutine(UIExtensions.FadeOut(transform, 0.3f, EaseType.EaseOutSine).WaitForCompletion());
    }
}
