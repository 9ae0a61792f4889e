/*
 * Catches clicks on a guide overlay. With entity set, it only reports the click through onClick.
 * Otherwise it turns off its own collider and its parents' colliders, raycasts to find what lies
 * beneath, and then restores those colliders. If the hit is autoCollider's target, or any hit when
 * there is no autoCollider, it hides itself, fires onClick so GuidePage can advance, and forwards
 * the click to the hit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class ForceClick : MonoBehaviour, IPointerClickHandler {
    AutoGuideCollider _autoCollider;
    public Action<ForceClick> onClick;
    public bool entity;
    public Transform parent;

    /// <summary>
    /// Looks up the sibling AutoGuideCollider once and caches it.
    /// </summary>
    public AutoGuideCollider autoCollider {
        get {
            if (_autoCollider == null) {
                _autoCollider = GetComponent<AutoGuideCollider>();
            }
            return _autoCollider;
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (entity) {
            if (onClick != null) {
                onClick(this);
            }
            return;
        }

        // 模拟一次点击
        collider.enabled = false;
        List<RaycastResult> results = new List<RaycastResult>();
        // Only colliders that were enabled are recorded, so the later restore doesn't switch on
        // any that were already off.
        var colliders = GetComponentsInParent<Collider>();
        var disables = new List<Collider>();
        foreach(var collider in colliders) {
            if (collider.enabled) {
                collider.enabled = false;
                disables.Add(collider);
            }
        }
        EventSystem.current.RaycastAll(eventData, results);
        GameObject target = null;
        foreach (var result in results) {
            // Takes the first hit, in raycast order, that can handle a pointer click; the tk2d UI
            // raycast below is the fallback.
            if (ExecuteEvents.CanHandleEvent<IPointerClickHandler>(result.gameObject)) {
                target = result.gameObject;
                break;
            }
        }
        if (target == null) {
            var item = tk2dUIManager.Instance.RaycastForUIItem(eventData.position);
            if (item != null) {
                target = item.gameObject;
            }
        }

        // 切换引导页
        if (autoCollider != null && autoCollider.target != target)  {
            // A hit that is not the collider's target swallows the click, and the overlay stays.
            target = null;
        }
        // The overlay stays active only when no click is forwarded.
        gameObject.SetActive(target == null);

        foreach(var collider in disables) {
            collider.enabled = true;
        }
        collider.enabled = true;

        // 派发一次点击
        if (target != null) {
            if (onClick != null) {
                onClick(this);
            }
            // If no IPointerClickHandler ran on the target, the click is replayed through its
            // tk2dUIItem.
            if (!ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler)) {
                target.GetComponent<tk2dUIItem>().SimulateClick();
            }
        }
    }
}
