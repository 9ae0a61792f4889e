// Stand-in for the Unity engine itself (not an API of UnityEngine): scene loading, life cycle, frame loop,
// coroutines, prefab copies and resources, driven by the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
#pragma warning disable SYSLIB0050 // the engine copies fields by the [Serializable]/[NonSerialized] marks

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene model by hand: scenes are registered build actions, and a test or the start
    /// code advances time with Frame or Run. Each frame starts new behaviours, sends Update,
    /// resumes coroutines, sends LateUpdate, destroys queued objects, and only then performs a
    /// level load requested during the frame. Instantiate copies fields by reflection. Behaviours
    /// added between BeginBuild and EndBuild are synced only when the outermost pair closes.
    /// </summary>
    public static class Engine
    {
        public static bool quitRequested;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static HashSet<KeyCode> press = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static int levelIndex, frameCount;
        static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> delayed = new List<KeyValuePair<float, Object>>();
        static readonly List<MonoBehaviour> built = new List<MonoBehaviour>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static int building;
        static bool inFrame;
        static string pendingLevel;

        public static void RegisterScene(string name, Action build) { if (!scenes.ContainsKey(name)) sceneNames.Add(name); scenes[name] = build; }

        public static void LoadLevel(string name)
        {
            if (inFrame) pendingLevel = name;
            else LoadNow(name);
        }
        internal static void LoadLevel(int index) { LoadLevel(index >= 0 && index < sceneNames.Count ? sceneNames[index] : "#" + index); }

        static void LoadNow(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.par == null && !g.asset && !g.keep) Kill(g);
            levelIndex = sceneNames.IndexOf(name);
            BeginBuild();
            try { build(); } catch (Exception e) { Report(e); }
            EndBuild();
        }

        public static void BeginBuild() { building++; }
        public static void EndBuild()
        {
            if (--building > 0) return;
            building = 0;
            var l = built.ToArray();
            built.Clear();
            foreach (var mb in l) mb.pending = false;
            foreach (var mb in l) mb.Sync();
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            var g = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
            if (g == null) return;
            g = g.Root;
            g.asset = true;
            Refresh(g);
        }

        internal static Object Load(string path)
        {
            Object o;
            if (resources.TryGetValue(path, out o)) return o;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            // A path that was not registered falls back to a file under a Resources folder beside
            // the program. Any file with that name loads as a TextAsset of raw bytes, whatever its
            // extension, where Unity would give an imported texture, audio clip and so on.
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) != Path.GetFileName(path)) continue;
                var t = new TextAsset { bytes = File.ReadAllBytes(f), name = Path.GetFileName(path) };
                resources[path] = t;
                return t;
            }
            return null;
        }

        public static GameObject[] Roots() { return objects.FindAll(g => !g.destroyed && g.tr.par == null && !g.asset).ToArray(); }

        public static void KeyPress(KeyCode k) { press.Add(k); }

        /// <summary>
        /// Time moves in fixed 1/30 s frames: 1 s runs 30 frames, and 0.02 s rounds to 1 frame.
        /// Unity's frame length follows real time.
        /// </summary>
        public static void Run(float seconds) { for (int i = (int)Math.Round(seconds * 30); i > 0; i--) Frame(1f / 30); }

        public static void Frame(float dt)
        {
            inFrame = true;
            frameCount++;
            Time.unscaledDeltaTime = dt;
            // smoothDeltaTime simply equals deltaTime here, while Unity smooths it over frames.
            // realtimeSinceStartup also advances by dt rather than by wall-clock time.
            Time.deltaTime = Time.smoothDeltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            up = down; down = press; press = new HashSet<KeyCode>();
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (!mb.live || mb.started) continue;
                    mb.started = again = true;
                    var r = Call(mb, "Start") as IEnumerator;
                    if (r != null && !mb.destroyed && mb.go.activeInHierarchy) mb.StartCoroutine(r);
                }
            }
            Pass("Update");
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                var w = co.wait;
                bool ready = w is Coroutine ? false
                    : w is WaitForSeconds ? Time.time >= co.until
                    : w is AsyncOperation ? ((AsyncOperation)w).isDone
                    : w is WWW ? ((WWW)w).Wait()
                    : co.frame < frameCount;
                if (ready) Step(co);
            }
            routines.RemoveAll(c => c.done);
            Pass("LateUpdate");
            for (int i = 0; i < delayed.Count; i++)
                if (delayed[i].Key <= Time.time) { destroyQueue.Add(delayed[i].Value); delayed.RemoveAt(i--); }
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) Kill(o);
            }
            inFrame = false;
            if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadNow(l); }
        }

        static void Pass(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, message);
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.par == null) Kill(g);
            objects.Clear(); behaviours.Clear(); routines.Clear(); destroyQueue.Clear(); delayed.Clear();
            scenes.Clear(); sceneNames.Clear(); resources.Clear(); built.Clear();
            press.Clear(); down.Clear(); up.Clear();
            building = 0; inFrame = false; pendingLevel = null; levelIndex = frameCount = 0; quitRequested = false;
            Time.timeScale = 1;
            Time.time = Time.deltaTime = Time.smoothDeltaTime = Time.unscaledDeltaTime = Time.unscaledTime = Time.realtimeSinceStartup = 0;
        }

        // Prints an exception the way the engine's console shows one, and lets the caller go on.
        public static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message);
            var lines = (e.StackTrace ?? "").Split('\n');
            for (int i = 0; i < lines.Length && i < 4; i++) Console.WriteLine(lines[i].TrimEnd());
        }

        static MethodInfo Method(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            MethodInfo m;
            if (messages.TryGetValue(key, out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[key] = m;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, null); } catch (Exception e) { Report(e); return null; }
        }

        internal static bool Send(GameObject g, string name, object value)
        {
            bool found = false;
            foreach (var c in g.comps.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null) continue;
                MethodInfo m = null;
                for (var t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length == (value == null ? 0 : 1))) m = mi;
                if (m == null) continue;
                found = true;
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    var v = value == null ? (pt.IsValueType ? Activator.CreateInstance(pt) : null)
                        : !pt.IsInstanceOfType(value) && value is IConvertible ? Convert.ChangeType(value, pt) : value;
                    args = new[] { v };
                }
                try
                {
                    var r = m.Invoke(mb, args) as IEnumerator;
                    if (r != null) mb.StartCoroutine(r);
                }
                catch (Exception e) { Report(e); }
            }
            return found;
        }

        internal static void Added(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (building > 0) { mb.pending = true; built.Add(mb); }
            else mb.Sync();
        }

        internal static void Refresh(GameObject g)
        {
            var all = new List<GameObject>();
            Subtree(g, all);
            foreach (var o in all)
                foreach (var c in o.comps.ToArray()) { var mb = c as MonoBehaviour; if (mb != null) mb.Sync(); }
        }
        static void Subtree(GameObject g, List<GameObject> all) { all.Add(g); foreach (var k in g.tr.kids.ToArray()) Subtree(k.gameObject, all); }

        internal static List<T> Find<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var g in objects.ToArray())
            {
                if (!g.InScene || !g.activeInHierarchy) continue;
                if (g is T) l.Add(g as T);
                foreach (var c in g.comps) if (c is T) l.Add(c as T);
            }
            return l;
        }

        // Runs a coroutine up to its next yield and records what it waits for.
        internal static void Step(Coroutine co)
        {
            for (;;)
            {
                if (co.done) return;
                bool more;
                try { more = co.e.MoveNext(); } catch (Exception e) { Report(e); more = false; }
                if (co.done) return;
                if (!more)
                {
                    co.done = true;
                    foreach (var w in co.waiters.ToArray()) if (!w.done && w.wait == co) Step(w);
                    return;
                }
                var y = co.e.Current;
                co.wait = y;
                co.frame = frameCount;
                var c = y as Coroutine;
                if (c == null && y is IEnumerator)
                {
                    c = new Coroutine { owner = co.owner, e = (IEnumerator)y };
                    routines.Add(c);
                    Step(c);
                    co.wait = c;
                }
                if (c != null) { if (c.done) continue; c.waiters.Add(co); return; }
                var s = y as WaitForSeconds;
                if (s != null) co.until = Time.time + s.seconds;
                return;
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            var g = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (g != null && g.Root.asset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (t > 0) delayed.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else destroyQueue.Add(obj);
        }

        internal static void Kill(Object o)
        {
            if (o == null) return;
            var g = o as GameObject;
            var c = o as Component;
            if (g == null && c == null) { o.destroyed = true; return; }
            // Destroying a Transform is dropped silently here; Unity logs an error instead.
            if (c is Transform) return;
            var all = new List<GameObject>();
            var mbs = new List<MonoBehaviour>();
            if (g != null) { Subtree(g, all); foreach (var x in all) foreach (var k in x.comps) if (k is MonoBehaviour) mbs.Add((MonoBehaviour)k); }
            else if (c is MonoBehaviour) mbs.Add((MonoBehaviour)c);
            foreach (var mb in mbs) { mb.StopAllCoroutines(); if (mb.live) { mb.live = false; Call(mb, "OnDisable"); } }
            foreach (var mb in mbs) if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy"); }
            foreach (var mb in mbs) { mb.destroyed = true; behaviours.Remove(mb); }
            if (c != null) { c.gameObject.comps.Remove(c); c.destroyed = true; return; }
            if (g.tr.par != null) g.tr.par.kids.Remove(g.tr);
            g.tr.par = null;
            foreach (var x in all) { x.destroyed = true; foreach (var k in x.comps) k.destroyed = true; objects.Remove(x); }
        }

        // Instantiate: copies the hierarchy, points inner references at the copy, then wakes the copy.
        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) { var o = original.Copy(); o.destroyed = false; o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            BeginBuild();
            try
            {
                var root = CloneTree(src.tr, null, map, pairs);
                root.go.name = src.name + "(Clone)";
                root.lp = src.tr.position;
                root.lr = src.tr.rotation;
                for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
            }
            finally { EndBuild(); }
            return (Object)map[original];
        }

        static Transform CloneTree(Transform t, Transform parent, Dictionary<object, object> map, List<Component> pairs)
        {
            var g = new GameObject(t.name, t is RectTransform) { self = t.gameObject.self };
            var n = g.tr;
            map[t.gameObject] = g; map[t] = n;
            n.lp = t.lp; n.lr = t.lr; n.ls = t.ls; n.par = parent;
            if (parent != null) parent.kids.Add(n);
            var rt = t as RectTransform;
            if (rt != null) { ((RectTransform)n).sizeDelta = rt.sizeDelta; ((RectTransform)n).pivot = rt.pivot; }
            foreach (var c in t.gameObject.comps)
            {
                if (c is Transform) continue;
                var nc = (Component)New(c.GetType());
                if (c is Behaviour) ((Behaviour)nc).en = ((Behaviour)c).en;
                g.Attach(nc);
                Added(nc);
                map[c] = nc;
                pairs.Add(c); pairs.Add(nc);
            }
            foreach (var k in t.kids) CloneTree(k, n, map, pairs);
            return n;
        }

        static readonly Assembly stubs = typeof(Engine).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Game classes copy what the engine serializes (public or [SerializeField] fields of serializable
        // types); stand-in classes copy all their fields except [NonSerialized] ones.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == stubs;
                foreach (var f in t.GetFields(Fields))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) continue;
                    if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Ser(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool Ser(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Ser(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Ser(t.GetGenericArguments()[0]);
            if (t.Assembly == stubs) return t.IsValueType;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.IsAbstract;
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            var d = v as Delegate;
            if (d != null)
            {
                Delegate r = null;
                foreach (var i in d.GetInvocationList())
                    r = Delegate.Combine(r, i.Target != null && map.TryGetValue(i.Target, out m) ? Delegate.CreateDelegate(d.GetType(), m, i.Method) : i);
                return r;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 8) return v;
            var a = v as Array;
            if (a != null)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList || v is IDictionary)
            {
                var n = Activator.CreateInstance(t);
                if (v is IList) foreach (var e in (IList)v) ((IList)n).Add(CopyValue(e, map, depth + 1));
                else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n)[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return n;
            }
            if (t.Assembly == stubs || (t.IsSerializable && t.Assembly != typeof(object).Assembly))
            {
                var n = New(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
