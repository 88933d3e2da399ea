// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour, with copying (Instantiate), deferred Destroy and the messages Unity sends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        // Destroy acts at the end of the frame; null is ignored.
        public static void Destroy(Object obj)
        {
            if (obj != null && !Host.pendingDestroy.Contains(obj)) Host.pendingDestroy.Add(obj);
        }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            // Every clone is made active here, even when the original is inactive; Unity's
            // Instantiate keeps the original's active state, so a clone of an inactive object
            // stays inactive there.
            copy.activeSelf_ = true;
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            Host.roots.Add(copy);
            if (!Host.building) copy.Activated();
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            copy.activeSelf_ = source.activeSelf_;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            map[st] = ct;
            if (parent != null) { ct.parentTransform = parent; parent.children.Add(ct); }
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = copy.Add((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in st.children) CopyTree(child.gameObject, ct, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field of each class from the component's own type up to Component is
            // copied, including private fields that are not serialized; Unity copies only
            // serialized fields, so in Unity a private unmarked field starts at its default value
            // in the clone.
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                if (t != typeof(MonoBehaviour))
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        // References into the copied hierarchy point at the copies; lists and dictionaries are
        // copied; anything else keeps its target.
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) c.SetValue(Remap(a.GetValue(i), map), i);
                return c;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) l.Add(Remap(e, map));
                return l;
            }
            // A dictionary field is copied here with the same keys and remapped values; Unity does
            // not serialize dictionaries, so it does not carry a dictionary field's contents into
            // the clone.
            if (v is IDictionary dict)
            {
                var d = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry e in dict) d[e.Key] = Remap(e.Value, map);
                return d;
            }
            // Instances of plain classes are shared between the original and the clone here; Unity
            // serializes fields of [Serializable] class types by value, so in Unity the clone gets
            // its own copy of them.
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = (Transform)Add(new Transform());
            if (inScene) Host.roots.Add(this);
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal GameObject Root => transform.root.gameObject;
        internal bool InScene => !destroyed && Host.roots.Contains(Root);
        // Objects that take messages: in the scene (prefabs are kept outside it), not being built.
        internal bool Live => !Host.building && InScene;

        public void SetActive(bool value)
        {
            if (value == activeSelf_) return;
            bool was = activeInHierarchy;
            if (!value && was && Live) Deactivating();
            activeSelf_ = value;
            if (value && activeInHierarchy && Live) Activated();
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var c in transform.children.ToList())
                foreach (var g in c.gameObject.Tree()) yield return g;
        }

        // Awake (once) and OnEnable for the behaviours under this object that are now active.
        internal void Activated()
        {
            foreach (var g in Tree().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (g.destroyed || !g.activeInHierarchy) break;
                    b.Wake();
                }
            }
        }

        internal void Deactivating()
        {
            foreach (var g in Tree().ToList())
                if (g.activeInHierarchy)
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (b.awoken && b.enabled_) b.Send("OnDisable");
                        Host.coroutines.RemoveAll(c => c.owner == b);
                    }
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T);
        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
        public T GetComponentInChildren<T>()
        {
            foreach (var g in Tree())
                if (g.activeInHierarchy && g.GetComponent<T>() is T c && c != null) return c;
            return default;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Add(new T());
            if (c is MonoBehaviour b && activeInHierarchy && Live) b.Wake();
            return c;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                var root = Host.roots.FirstOrDefault(r => r.name == parts[0]);
                var t = root?.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Host.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        // The old shortcuts.
        public Renderer renderer => GetComponent<Renderer>();
        public Camera camera => GetComponent<Camera>();
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                // Disabling a behaviour also drops its coroutines in this stub; in Unity,
                // disabling a MonoBehaviour leaves its coroutines running, and only deactivating
                // its GameObject or destroying it stops them.
                if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy && gameObject.Live)
                {
                    if (value) b.Send("OnEnable");
                    else { b.Send("OnDisable"); Host.coroutines.RemoveAll(c => c.owner == b); }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Wake()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            if (enabled_ && gameObject.activeInHierarchy && !destroyed) Send("OnEnable");
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        internal void Send(string message, params object[] args)
        {
            var m = Method(GetType(), message);
            if (m == null) return;
            try
            {
                if (m.Invoke(this, m.GetParameters().Length == 0 ? null : args) is IEnumerator e) StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Host.Error(e.InnerException, GetType().Name + "." + message); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }
        public void StopCoroutine(IEnumerator routine) => Host.coroutines.RemoveAll(c => c.routine == routine);
        public void StopAllCoroutines() => Host.coroutines.RemoveAll(c => c.owner == this);

        public void Invoke(string methodName, float time) =>
            Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Host.time + time });
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
            return Vector3.Scale(Inv(localScale), Quaternion.Inverse(localRotation) * (p - localPosition));
        }
        static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                else Host.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else Host.roots.Add(gameObject);
                position = p; rotation = r;
                localScale = value == null ? s : Vector3.Scale(s, Inv(value.lossyScale));
            }
        }

        // A direct child by name, or a path of names separated by '/'.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
    }
}
