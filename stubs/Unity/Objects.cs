// Stand-in for the engine's object model: Object, GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);
        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform)) { }
        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.go = this;
            components.Add(t);
            sceneData = SceneManager.Current;
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any int is stored here, while Unity only accepts layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
        public Scene scene => new Scene(transform.root.go.sceneData);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            transform.RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? EnsureRect() : transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            c.OnAdded();
            if (c is MonoBehaviour b) { EngineLoop.Register(b); b.Refresh(); }
            return c;
        }

        internal RectTransform EnsureRect()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            r = new RectTransform { go = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, parentT = old.parentT };
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
            r.children.AddRange(old.children);
            foreach (var child in r.children) child.parentT = r;
            components[0] = r;
            old.destroyed = true;
            return r;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (var child in transform.children.ToList()) child.go.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy)
                {
                    var c = t.go.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        internal virtual void OnAdded() { }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
            return Div(q, localScale);
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var rootScene = root.go.sceneData;
            parentT?.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            else go.sceneData = rootScene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (var c in go.components.ToList()) (c as MonoBehaviour)?.Refresh();
            foreach (var child in children.ToList()) child.RefreshTree();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The rect comes from pivot and sizeDelta alone, while Unity's rect also depends on the
        /// anchors and the parent's size and matches this only when the anchors coincide.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled { get => on; set { on = value; (this as MonoBehaviour)?.Refresh(); } }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;
        [NonSerialized] internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            routines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in routines) c.done = true;
            routines.Clear();
        }

        // Awake once the GameObject is active; OnEnable/OnDisable as enabled && activeInHierarchy changes.
        internal void Refresh()
        {
            if (go == null || destroyed) return;
            if (EngineLoop.deferDepth > 0)
            {
                if (!EngineLoop.deferred.Contains(this)) EngineLoop.deferred.Add(this);
                return;
            }
            if (go.activeInHierarchy && !awoken)
            {
                awoken = true;
                EngineLoop.Send(this, "Awake");
                if (destroyed) return;
            }
            bool active = go.activeInHierarchy, on = awoken && active && enabled;
            if (on && !live) { live = true; EngineLoop.Send(this, "OnEnable"); }
            else if (!on && live)
            {
                live = false;
                EngineLoop.Send(this, "OnDisable");
                if (!active) StopAllCoroutines();
            }
        }
    }

    // Object.Instantiate: copies a GameObject hierarchy with its components' serialized fields, references inside it remapped.
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An original that is neither a GameObject nor a Component is copied field by
                // field, so its arrays, lists and other references are shared with the original;
                // Unity's Instantiate copies their serialized data instead.
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = Copy(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            else
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            t.RefreshTree();
            return original is GameObject ? root : map[original];
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name, g.transform.GetType()) { layer = g.layer, isStatic = g.isStatic, active = g.active };
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (var c in g.components.Skip(1).Where(c => !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = copy;
                copy.components.Add(n);
                map[c] = n;
                if (n is MonoBehaviour b) EngineLoop.Register(b);
            }
            foreach (var child in g.transform.children)
            {
                var t = Copy(child.go, map).transform;
                t.parentT = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool Engine(FieldInfo f) => f.DeclaringType.Assembly == typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            // For types outside the engine assembly, only public non-readonly fields are copied,
            // so private fields marked with SerializeField keep their constructed values in the
            // clone, while Unity copies them too. For fields declared in the engine assembly,
            // every field not marked NonSerialized is copied, private ones included.
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (Engine(f) || f.IsPublic && !f.IsInitOnly)
                        && TryCopy(f.GetValue(src), Engine(f), map, 0, out var v))
                        f.SetValue(dst, v);
        }

        // Unity's serialization rules, roughly: Objects remapped, arrays/lists/[Serializable] classes copied, other references left as constructed.
        static bool TryCopy(object v, bool engine, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
            if (v is Array a)
            {
                var arr = (Array)a.Clone();
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopy(arr.GetValue(i), engine, map, depth + 1, out var e)) arr.SetValue(e, i);
                result = arr;
                return true;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) list.Add(TryCopy(e, engine, map, depth + 1, out var x) ? x : e);
                result = list;
                return true;
            }
            if (type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
            {
                if (depth > 7) return true;
                // The copy keeps the value's runtime type, while Unity's default serialization
                // copies such a field as its declared type.
                var copy = FormatterServices.GetUninitializedObject(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields))
                        if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && TryCopy(f.GetValue(v), engine, map, depth + 1, out var x))
                            f.SetValue(copy, x);
                result = copy;
                return true;
            }
            return engine;
        }
    }
}
