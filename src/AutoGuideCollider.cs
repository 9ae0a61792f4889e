/*
 * Keeps a guide object laid over a target each frame. OnEnable caches the target's BoxCollider,
 * BoxCollider2D or Button, and AttachCollider uses the first one found, in that order. It moves
 * the guide to the bounds' center in parent space, sizes its own BoxCollider to match, and places
 * the "Arrow" child at the anchor point. While the target is missing or inactive, the guide is
 * parked out of the way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AutoGuideCollider : MonoBehaviour
{
    public GameObject target;
    public Vector2 anchor = new Vector2(0.5f, 1); //设置的偏移

    [NonSerialized]
    private BoxCollider2D collider2d;
    [NonSerialized]
    private BoxCollider collider3d;
    [NonSerialized]
    private Button uiButton;

    [NonSerialized]
    private Transform arrow;
    [NonSerialized]
    private Transform cursor;

    private BoxCollider _boxCollider;

    public BoxCollider boxCollider {
        get {
            if (_boxCollider == null)
                _boxCollider = GetComponent<BoxCollider>();
            return _boxCollider;
        }
    }

    void OnEnable()
    {
        if (target != null) {
            collider2d = target.GetComponent<BoxCollider2D>();
            collider3d = target.GetComponent<BoxCollider>();
            uiButton = target.GetComponent<Button>();
        }

        AttachCollider();

        arrow = transform.Find("Arrow");
        cursor = transform.Find("Cursor");
    }

    public void SetTarget(GameObject t)
    {
        target = t;
        // Reruns OnEnable so the cached components come from the new target.
        OnEnable();
    }

    void Update()
    {
        if (target == null || !target.activeSelf) {
            // A fixed far position takes the guide out of view.
            transform.position = new Vector3(100, 100, -100);
            return;
        }
        AttachCollider();
    }

    public void AttachCollider()
    {
        Bounds bounds = new Bounds();
        if (collider3d != null) {
            bounds = collider3d.bounds;
        } else if (collider2d != null) {
            bounds = collider2d.bounds;
        } else if (uiButton != null) {
            RectTransform uirect = uiButton.transform as RectTransform;
            Vector3[] uipos = new Vector3[4];
            uirect.GetWorldCorners(uipos);
            // Corners 0 and 2 are bottom-left and top-right, giving the center as their midpoint
            // and the size as their absolute difference, with depth 0.
            bounds = new Bounds((uipos[0] + uipos[2]) / 2, new Vector3(Mathf.Abs(uipos[2].x - uipos[0].x), Mathf.Abs(uipos[2].y - uipos[0].y)));
        } else
            return;

        // The bounds are in world space; the guide's position is kept in its parent's space.
        Vector3 center = transform.parent == null ? bounds.center : transform.parent.InverseTransformPoint(bounds.center);
        center.z = 0;
        Vector3 size = bounds.size;
        size.z = 0;
        // Offset from center to the anchor: anchor (0.5,1) on a 2×1 box gives (0,0.5), top middle.
        Vector3 offset = new Vector3(size.x * anchor.x - size.x / 2, size.y * anchor.y - size.y / 2);
        if (arrow != null) arrow.localPosition = offset;
        if (cursor != null) cursor.localPosition = Vector3.zero;

        transform.localPosition = center;

        boxCollider.center = Vector3.zero;
        boxCollider.size = size;
    }

}
