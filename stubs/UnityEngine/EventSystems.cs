// Stand-in for the Unity engine API (UnityEngine.EventSystems): event system, pointer events, raycasts.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cur;
        public static EventSystem current
        {
            get
            {
                // Reading current creates a persistent EventSystem on first use; Unity gives null
                // when the scene has none.
                if (cur == null)
                {
                    var g = new GameObject("EventSystem");
                    DontDestroyOnLoad(g);
                    cur = g.AddComponent<EventSystem>();
                }
                return cur;
            }
        }
        void OnEnable() { cur = this; }

        // Active, enabled colliders and UI graphics under the point, nearest (smallest world z) first; among
        // equal z the one later in the hierarchy (drawn on top) first. CanvasGroups that do not block
        // raycasts hide their whole subtree.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<RaycastResult>();
            foreach (var r in Engine.Roots()) Walk(r.transform, false, eventData.position, hits);
            for (int i = 0; i < hits.Count; i++) { var h = hits[i]; h.index = i; hits[i] = h; }
            hits.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance) : b.index.CompareTo(a.index));
            for (int i = 0; i < hits.Count; i++) { var h = hits[i]; h.index = i; raycastResults.Add(h); }
        }

        static void Walk(Transform t, bool blocked, Vector2 p, List<RaycastResult> hits)
        {
            var g = t.gameObject;
            if (!g.activeSelf) return;
            var cg = g.GetComponent<CanvasGroup>();
            if (cg != null && cg.enabled) blocked = (blocked && !cg.ignoreParentGroups) || !cg.blocksRaycasts;
            if (!blocked)
            {
                float z = float.NaN;
                foreach (var c in g.comps)
                {
                    var col = c as Collider; var c2 = c as Collider2D; var gr = c as Graphic;
                    Bounds b;
                    if (col != null && col.enabled) b = col.bounds;
                    else if (c2 != null && c2.enabled) b = c2.bounds;
                    else if (gr != null && gr.enabled && gr.raycastTarget && t is RectTransform)
                    {
                        var w = new Vector3[4];
                        ((RectTransform)t).GetWorldCorners(w);
                        b = new Bounds((w[0] + w[2]) / 2, new Vector3(Math.Abs(w[2].x - w[0].x), Math.Abs(w[2].y - w[0].y)));
                        b.center = new Vector3(b.center.x, b.center.y, t.position.z);
                    }
                    else continue;
                    // A point hits when it lies inside the bounds in x and y only. No camera ray
                    // is cast, unlike Unity's raycasters, and the smallest min z among a node's
                    // components becomes its distance.
                    if (b.ContainsXY(p) && !(b.min.z >= z)) z = b.min.z;
                }
                if (!float.IsNaN(z)) hits.Add(new RaycastResult { gameObject = g, distance = z });
            }
            foreach (var k in t.kids.ToArray()) Walk(k, blocked, p, hits);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(d as PointerEventData); } }

        static List<T> Handlers<T>(GameObject go)
        {
            var l = new List<T>();
            if (go == null || !go.activeInHierarchy) return l;
            foreach (var c in go.comps)
                if (c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)) l.Add((T)(object)c);
            return l;
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var l = Handlers<T>(target);
            foreach (var h in l)
                try { functor(h, eventData); } catch (Exception e) { Engine.Report(e); }
            return l.Count > 0;
        }
    }
}
