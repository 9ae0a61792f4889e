/*
 * Passes every click on this overlay through to whatever lies beneath it. It uses the same raycast
 * as ForceClick but without target filtering or onClick, and the overlay always stays active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class FreeClick : MonoBehaviour, IPointerClickHandler {
    public void OnPointerClick(PointerEventData eventData) {
        // 模拟一次点击
        collider.enabled = false;
        List<RaycastResult> results = new List<RaycastResult>();
        // Disables this object's collider and the enabled parent colliders so the raycast finds
        // the objects below. Only the ones it turned off are restored afterwards.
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
        // Uses the first result that can take a pointer click, and falls back to a tk2d UI raycast
        // at the same screen position.
        foreach (var result in results) {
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

        foreach(var collider in disables) {
            collider.enabled = true;
        }
        collider.enabled = true;

        // 派发一次点击
        if (target != null) {
            // When no event-system handler runs, the click is sent through the target's tk2dUIItem
            // instead.
            if (!ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler)) {
                target.GetComponent<tk2dUIItem>().SimulateClick();
            }
        }    
    }
}
