// Stand-in for the Unity engine API (UnityEngine): Transform and RectTransform with parent/child world maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        /// <summary>
        /// Only settable here; Unity's localEulerAngles can also be read.
        /// </summary>
        public Vector3 localEulerAngles { set { lr = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            var v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (par != null) par.kids.Remove(this);
            par = p;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                ls = p == null ? ws : new Vector3(Div(ws.x, p.lossyScale.x), Div(ws.y, p.lossyScale.y), Div(ws.z, p.lossyScale.z));
            }
            Engine.Refresh(gameObject);
        }
        /// <summary>
        /// With no parent this does nothing here, unlike Unity, where a root object also moves to
        /// the end of the scene's root order.
        /// </summary>
        public void SetAsLastSibling() { if (par != null) { par.kids.Remove(this); par.kids.Add(this); } }
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var k in t.kids) if (k.name == part) { next = k; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        // Replaces this plain Transform with a RectTransform that keeps its place in the hierarchy.
        internal RectTransform ToRect()
        {
            var r = new RectTransform { par = par, kids = kids, lp = lp, lr = lr, ls = ls, go = go };
            foreach (var k in kids) k.par = r;
            if (par != null) par.kids[par.kids.IndexOf(this)] = r;
            go.comps[go.comps.IndexOf(this)] = r;
            destroyed = true;
            return r;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = Vector2.one, pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Built from sizeDelta and pivot alone; in Unity, anchors set apart also add their share
        /// of the parent's size to the rect.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
