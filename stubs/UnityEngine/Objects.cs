// Stand-in for the Unity engine (not rebuilt): objects, game objects, components, transforms and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int ids;
        readonly int id = ++ids;
        internal string _name = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.go._name : _name;
            set { if (this is Component c) c.go._name = value; else _name = value; }
        }
        public int GetInstanceID() => id;
        public override string ToString() => name;
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => id;

        internal static bool Alive(Object o) => o is not null && !o.destroyed;
        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => !Alive(a) || !Alive(b) ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object exists) => Alive(exists);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        public static void Destroy(Object obj, float t = 0f) { if (Alive(obj)) Engine.doomed.Add((obj, Engine.now + t)); }
        /// <summary>
        /// Unity honours this only for root objects and warns otherwise; this stub climbs to the
        /// root and keeps the whole hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var t = (target as GameObject)?.transform ?? (target as Component)?.transform;
            while (t?._parent is not null) t = t._parent;
            if (t is not null) t.go.kept = true;
        }
        public static T FindObjectOfType<T>() where T : Object => Engine.SceneObjects(false).OfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneObjects(false).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool _active = true, scene, kept, dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            scene = !Engine.building;
            transform = new Transform { go = this };
            comps.Add(transform);
            if (scene) Engine.all.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _active;
        public bool activeInHierarchy => scene && ActiveChain;
        internal bool ActiveChain => _active && !dying && (transform._parent is null || transform._parent.go.ActiveChain);

        public bool CompareTag(string tag) => this.tag == tag;
        public void SetActive(bool value) { if (_active != value) { _active = value; Engine.Refresh(this); } }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && GetComponent(t) is null) AddComponent(t);
            if (componentType == typeof(Transform)) return transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            (c.go = this).comps.Add(c);
            if (scene) Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Engine.Tree(this).Where(g => includeInactive || g.ActiveChain).SelectMany(g => g.comps).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            // Inactive parents are searched too, while Unity's default call skips inactive
            // objects.
            for (var t = transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        /// <summary>
        /// Only an exact name matches, while Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.all.Find(g => g.activeInHierarchy && g._name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.all.Find(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, onCalled;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (go.scene) Engine.Sync(this); }
        }
        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity also logs an error here; this stub returns null silently.
            if (!go.activeInHierarchy) return null; // Unity refuses coroutines on inactive objects
            var c = new Coroutine { owner = this };
            c.st.Push(routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = Vector3.one;

        internal Transform() { }

        public Vector3 position
        {
            // Parent rotation and scale are ignored, so the world position is the plain sum of the
            // offsets, unlike Unity.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }
        public Quaternion rotation
        {
            // Euler angles are added instead of composing quaternions as Unity does, which differs
            // once rotations about several axes combine.
            get => _parent is null ? localRotation : Quaternion.Euler(_parent.rotation.eulerAngles + localRotation.eulerAngles);
            set => localRotation = _parent is null ? value : Quaternion.Euler(value.eulerAngles - _parent.rotation.eulerAngles);
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, _parent)) return;
            var (wp, wr) = (position, rotation);
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) (position, rotation) = (wp, wr);
            Engine.Refresh(go);
            foreach (var g in Engine.Tree(go))
                foreach (var c in g.comps.ToArray()) Engine.Send(c, "OnTransformParentChanged");
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent?.children.IndexOf(this) ?? 0;
        public void SetSiblingIndex(int index)
        {
            var l = _parent?.children;
            if (l == null) return;
            l.Remove(this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.Find(c => c.go._name == part)) is null) return null;
            return t;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> st = new();
        internal bool done;
        internal double wake;
        internal Coroutine wait;
        internal int frame;

        internal bool Ready => Engine.now >= wake - 1e-6 && (wait == null || wait.done);

        // Runs the routine up to its next yield; nested routines run inside it.
        internal void Advance()
        {
            (frame, wait, wake) = (Engine.frame, null, 0);
            try
            {
                while (st.Count > 0 && !done)
                {
                    var e = st.Peek();
                    if (!e.MoveNext()) { st.Pop(); continue; }
                    switch (e.Current)
                    {
                        case IEnumerator n: st.Push(n); continue;
                        case Coroutine c: wait = c; return;
                        case WaitForSeconds w: wake = Engine.now + w.t; return;
                        // Real-time waits run on the same simulated clock as scaled ones, unlike
                        // Unity.
                        case WaitForSecondsRealtime w: wake = Engine.now + w.t; return;
                        default: return;
                    }
                }
                done = true;
                foreach (var k in Engine.coroutines.ToArray()) if (k.wait == this && !k.done) k.Advance(); // a waiting parent goes on at once
            }
            catch (Exception x) { done = true; Debug.LogError(x); } // logged, as Unity's console does
        }
    }

    public sealed class WaitForSeconds { internal float t; public WaitForSeconds(float seconds) => t = seconds; }
    public sealed class WaitForSecondsRealtime { internal float t; public WaitForSecondsRealtime(float time) => t = time; }
}
