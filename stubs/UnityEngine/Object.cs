// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour, the inspector attributes) and the engine's internal bookkeeping (creation order, messages,
// activation, deferred destroy, cloning). Written from the game's calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The header text is dropped. Unity's attribute keeps it in a public header field for the
    /// inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        /// <summary>
        /// This gives the short type name, as in "Cube (GameObject)". Unity's ToString uses the
        /// full type name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) Engine.doomed.Add((obj, Time.time + t)); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            // Unity logs a warning when the target is not a root object. This stub gives no
            // warning and keeps the whole tree under the target's root.
            if (g) g.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, true, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in Engine.all.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                if (g is T tg) r.Add(tg);
                foreach (var c in g.components) if (c is T t && !c.destroyed) r.Add(t);
            }
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, active = true;
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.all.Add(this);
            if (Engine.building) Engine.born.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (!Engine.building && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) r.Add(t);
            return r.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    // Rotation is kept but not applied: the game places things by position and scale only.
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localEulerAngles;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only a direct child with exactly this name matches. Unity's Find also takes a
        /// slash-separated path such as "Arm/Hand" and follows it down through several levels.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (var c in children) if (c.name == n) return c;
            return null;
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent is null ? value : Div(value - _parent.position, _parent.lossyScale);
        }
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = wp; localScale = p is null ? ws : Div(ws, p.lossyScale); }
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, live, started;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (Engine.building || destroyed) return;
                if (value && go.activeInHierarchy) Engine.Wake(this);
                else if (!value && live) { live = false; Engine.Send(this, "OnDisable"); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = this };
            Engine.routines.Add(c);
            Engine.Step(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in Engine.routines) if (c.owner == (object)this) c.done = true; }
    }

    // The engine's bookkeeping, shared by the object model, the scene loader and the frame driver.
    internal static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();     // live objects, creation order
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static readonly List<Action> later = new List<Action>();            // run at the next frame
        internal static bool building, cloning;
        internal static readonly List<GameObject> born = new List<GameObject>();    // made by the scene being built
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (var t in g.transform.children.ToArray())
                foreach (var x in Tree(t.gameObject)) yield return x;
        }

        static MethodInfo Method(Type t, string msg)
        {
            if (methods.TryGetValue((t, msg), out var m)) return m;
            for (var k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var x in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == msg) { m = x; break; }
            return methods[(t, msg)] = m;
        }

        // Sends a message by name, as Unity does; an exception is logged and the frame goes on.
        internal static object Send(Component c, string msg, params object[] args)
        {
            var m = Method(c.GetType(), msg);
            if (m == null || (m.GetParameters().Length != args.Length)) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // Awake the first time the behaviour's object is active in the hierarchy; OnEnable when it goes live.
        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && !b.live && !b.destroyed && b.go.activeInHierarchy) { b.live = true; Send(b, "OnEnable"); }
        }

        internal static void ActiveChanged(GameObject g)
        {
            if (building || cloning) return;
            foreach (var x in Tree(g))
                foreach (var c in x.components.ToArray())
                {
                    if (x.activeInHierarchy) Wake(c);
                    else if (c is Behaviour b && b.live)
                    {
                        b.live = false;
                        (b as MonoBehaviour)?.StopAllCoroutines();
                        Send(b, "OnDisable");
                    }
                }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c is Behaviour b) { if (b.live) { b.live = false; Send(b, "OnDisable"); } if (b.awoken) Send(b, "OnDestroy"); }
                (c as MonoBehaviour)?.StopAllCoroutines();
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            var g = (GameObject)o;
            var tree = new List<GameObject>(Tree(g));
            foreach (var x in tree)
                foreach (var b in x.GetComponents<Behaviour>())
                    if (b.live) { b.live = false; (b as MonoBehaviour)?.StopAllCoroutines(); Send(b, "OnDisable"); }
            foreach (var x in tree)
                foreach (var b in x.GetComponents<Behaviour>())
                    if (b.awoken && !b.destroyed) { (b as MonoBehaviour)?.StopAllCoroutines(); Send(b, "OnDestroy"); }
            foreach (var x in tree)
            {
                foreach (var k in x.components) k.destroyed = true;
                x.destroyed = true;
                all.Remove(x);
            }
            g.transform.parent?.children.Remove(g.transform);
        }

        // Instantiate: copies the whole tree, points references inside it at the copies, then wakes the copy.
        internal static T Clone<T>(T original, Transform parent, bool place, Vector3 pos, Quaternion rot) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (!src) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<Component>();
            GameObject Copy(GameObject s, Transform p)
            {
                var d = new GameObject(s.name) { layer = s.layer, active = s.active };
                map[s] = d; map[s.transform] = d.transform;
                var st = s.transform; var dt = d.transform;
                dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.rotation = st.rotation; dt.localEulerAngles = st.localEulerAngles;
                if (p != null) dt.SetParent(p, false);
                foreach (var c in s.components)
                {
                    if (c is Transform) continue;
                    // Every instance field is copied, serialized or not, and no constructor runs.
                    // Unity's Instantiate copies only serialized fields, so in Unity the other
                    // fields start from their initial values.
                    var k = (Component)MemberwiseCloneOf(c);
                    if (k is Behaviour kb) { kb.awoken = kb.live = kb.started = false; }
                    d.Attach(k);
                    map[c] = k; made.Add(k);
                }
                foreach (var ch in st.children.ToArray()) Copy(ch.gameObject, dt);
                return d;
            }
            cloning = true;
            GameObject root;
            try { root = Copy(src, null); root.name = src.name + "(Clone)"; }
            finally { cloning = false; }
            foreach (var k in made) Remap(k, k.GetType(), map, 0);
            if (parent != null) root.transform.SetParent(parent, place);
            if (place) { root.transform.position = pos; root.transform.rotation = rot; }
            if (!building && root.activeInHierarchy) ActiveChanged(root);
            return (T)map[original];
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object o) => memberwise.Invoke(o, null);

        // Rewrites the fields of a copied component (or of a value inside it) so they point into the copy;
        // tells whether any field changed.
        static bool Remap(object o, Type type, Dictionary<object, object> map, int depth)
        {
            bool changed = false;
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType == typeof(Component) || f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                    var v = f.GetValue(o);
                    var n = Mapped(v, map, depth);
                    if (!ReferenceEquals(n, v)) { f.SetValue(o, n); changed = true; }
                }
            return changed;
        }

        // The component's own lists and arrays are copied, as Unity copies serialized data; deeper values
        // (UnityEvents, [Serializable] data, listener closures) are copied where they hold something of the tree.
        static object Mapped(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object || depth > 4) return v;
            if (v is Delegate d)
            {
                var list = d.GetInvocationList();
                if (list.Length > 1) { Delegate r = null; foreach (var x in list) r = Delegate.Combine(r, (Delegate)Mapped(x, map, depth)); return r; }
                var tgt = Mapped(d.Target, map, depth + 1);
                return ReferenceEquals(tgt, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), tgt, d.Method);
            }
            var t = v.GetType();
            bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (v is Array || isList)
            {
                var src = (IList)v;
                var c = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(t);
                bool changed = false;
                for (int i = 0; i < src.Count; i++)
                {
                    var n = Mapped(src[i], map, depth + 1);
                    changed |= !ReferenceEquals(n, src[i]);
                    if (isList) c.Add(n); else c[i] = n;
                }
                return changed || depth == 0 ? c : v;
            }
            bool closure = t.Name.Contains("<>c__DisplayClass");
            if (v is Events.UnityEventBase || closure || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsValueType && t.Assembly != typeof(object).Assembly))
            {
                var c = MemberwiseCloneOf(v);
                map[v] = c;
                if (c is Events.UnityEventBase e) e.calls = new List<Delegate>(e.calls);
                if (Remap(c, t, map, depth + 1) || !closure) return c;
                map[v] = v;
            }
            return v;
        }

        // Coroutines: the first step runs at once; later steps when what they yielded is over.
        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) y = c.owner.StartCoroutine(e2);
            c.wait = y;
            c.frame = frame;
            if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        internal static bool Ready(Coroutine c)
        {
            if (c.frame >= frame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case WaitForEndOfFrame _: return false;
                case Coroutine k: return k.done;
                case AsyncOperation a: return a.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (endOfFrame ? c.wait is WaitForEndOfFrame : Ready(c)) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }
    }
}
