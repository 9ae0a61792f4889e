// Stand-in for the Unity engine API (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }
        internal Object Copy() { return (Object)MemberwiseClone(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }
        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? ((Component)target).gameObject;
            // A component or child object marks its whole root as kept here, unlike Unity, which
            // honours DontDestroyOnLoad only on root objects and warns otherwise.
            g.Root.keep = true;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find<T>().ToArray(); }
        public static T FindObjectOfType<T>() where T : Object { var l = Engine.Find<T>(); return l.Count > 0 ? l[0] : null; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true, asset, keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Engine.objects.Add(this);
            tr = rect ? new RectTransform() : new Transform();
            Attach(tr);
        }
        internal void Attach(Component c) { c.go = this; comps.Add(c); }
        internal GameObject Root { get { var t = tr; while (t.par != null) t = t.par; return t.gameObject; } }
        internal bool InScene { get { return !destroyed && !Root.asset; } }

        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && (tr.par == null || tr.par.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) tr = tr.ToRect();
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T) return (T)(object)c; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T) l.Add((T)(object)c); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(tr, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, bool all, List<T> l)
        {
            var g = t.gameObject;
            if (!all && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T) l.Add((T)(object)c);
            foreach (var k in t.kids) Collect(k, all, l);
        }
        public T GetComponentInParent<T>() { var a = GetComponentsInParent<T>(false); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var l = new List<T>();
            for (var t = tr; t != null; t = t.par)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.comps) if (c is T) l.Add((T)(object)c);
            return l.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var g in Engine.objects.ToArray())
            {
                if (!g.InScene || !g.activeInHierarchy) continue;
                var t = g.tr; int i = parts.Length - 1;
                for (; i >= 0 && t != null && t.name == parts[i]; i--) t = t.par;
                if (i < 0 && (!name.StartsWith("/") || t == null)) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(false); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set { if (en == value) return; en = value; var mb = this as MonoBehaviour; if (mb != null) mb.Sync(); }
        }
        public bool isActiveAndEnabled { get { return en && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started, pending;

        // Brings Awake/OnEnable/OnDisable up to date with the object's active state and enabled flag.
        internal void Sync()
        {
            if (destroyed || pending) return;
            bool act = go.activeInHierarchy && go.InScene;
            if (act && !awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                if (destroyed) return;
                act = go.activeInHierarchy && go.InScene;
            }
            bool want = act && en;
            if (want && !live) { live = true; Engine.Call(this, "OnEnable"); }
            else if (!want && live) { live = false; Engine.Call(this, "OnDisable"); }
            if (!act) StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, e = routine };
            Engine.routines.Add(co);
            Engine.Step(co);
            return co;
        }
        public void StopAllCoroutines() { foreach (var c in Engine.routines) if (c.owner == (object)this) c.done = true; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator e;
        internal bool done;
        internal object wait;
        internal float until;
        internal int frame;
        internal List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
