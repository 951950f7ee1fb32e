// Stand-in for Unity's engine core: objects, game objects, components and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        int id = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return id; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static void Destroy(Object o) { if (o) EngineHost.destroyQueue.Add(o); }
        public static void DestroyImmediate(Object o) { if (o) o.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T FindObjectOfType<T>() { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type t) { return FindAll(t).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() { return FindAll(typeof(T)).Cast<T>().ToArray(); }
        static IEnumerable<Object> FindAll(Type t)
        {
            foreach (GameObject go in GameObject.live.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (t.IsInstanceOfType(c) && c) yield return c;
            }
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }
        static Object Clone(Object original)
        {
            if (original is GameObject go) return GameObject.CloneTree(go, null);
            if (original is Component c)
            {
                GameObject copy = GameObject.CloneTree(c.gameObject, null);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            // MemberwiseClone makes a shallow copy, so reference fields are shared with the
            // original. Unity clones through serialization instead, which gives the copy its own
            // serialized collections.
            Object o = (Object)original.MemberwiseClone();
            o.id = nextId++;
            return o;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        bool awakened;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = types.Contains(typeof(RectTransform));
            Attach(rect ? new RectTransform() : new Transform());
            live.Add(this);
            foreach (Type t in types) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
            Wake();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            var before = Subtree().Where(g => g.activeInHierarchy).ToList();
            selfActive = value;
            if (value) Wake();
            else foreach (GameObject g in before) g.OnDeactivated();
        }

        // Runs Awake/OnEnable on every object in this subtree that is now active and has not had them.
        internal void Wake()
        {
            foreach (GameObject g in Subtree().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToList()) c.Activate();
                g.awakened = true;
            }
        }

        internal void OnDeactivated()
        {
            foreach (Component c in components.ToList()) c.Deactivate(true);
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Subtree()) yield return g;
        }

        Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (t == typeof(RectTransform) && !(transform is RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.CopyFrom(transform);
                rt.owner = this;
                components[0] = rt;
                return rt;
            }
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && c); }
        public T GetComponent<T>() { return (T)(object)components.FirstOrDefault(c => c is T && c); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && c).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => c is T && c).Cast<T>().ToArray();
        }

        /// <summary>
        /// With no matching method on any MonoBehaviour, this stub does nothing silently; Unity's
        /// default RequireReceiver option logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string method) { Send(method, null, false); }
        /// <summary>
        /// As above, a missing receiver is silent here but logged as an error by Unity.
        /// </summary>
        public void SendMessage(string method, object value) { Send(method, value, true); }
        public void BroadcastMessage(string method, object value) { foreach (GameObject g in Subtree().ToList()) g.Send(method, value, true); }
        void Send(string method, object value, bool withValue)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour) Messages.Call(c, method, value, withValue);
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in live.ToList())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (path.StartsWith("/") && go.transform.parent != null) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return live.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in components.ToList()) c.Deactivate(wasActive);
            foreach (Component c in components.ToList()) c.Dispose();
            if (transform.parent != null) transform.parent.children.Remove(transform);
            live.Remove(this);
            destroyed = true;
        }

        // Copies a hierarchy with its components and their fields; references into the copied
        // hierarchy are pointed at the copies.
        internal static GameObject CloneTree(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CopyObjects(original, map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            foreach (var pair in map)
                if (pair.Key is Transform srcT) ((Transform)pair.Value).CopyValues(srcT);
            // Without a parent argument, the copy goes under the original's parent in this stub;
            // Unity's Instantiate(original) places it at the scene root instead.
            copy.transform.SetParent(parent != null ? parent : original.transform.parent, false);
            copy.Wake();
            return copy;
        }

        static GameObject CopyObjects(GameObject original, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name + "(Clone)", new Type[0]);
            live.Remove(copy);
            copy.selfActive = original.selfActive;
            copy.tag = original.tag;
            copy.layer = original.layer;
            live.Add(copy);
            if (original.transform is RectTransform) copy.components[0] = new RectTransform { owner = copy };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.name = child.gameObject.name;
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            // Unity's Instantiate copies only serialized fields, so private fields without
            // SerializeField start at their defaults in the copy. This stub copies every instance
            // field through reflection, including private and non-serialized ones. Lists, arrays
            // and other reference values outside the map are assigned by reference, so the copy
            // shares them with the original, while Unity gives the copy its own copy of serialized
            // collections.
            for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
                    f.SetValue(dst, v);
                }
            }
            if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public bool CompareTag(string t) { return owner.tag == t; }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string method) { owner.SendMessage(method); }
        public void SendMessage(string method, object value) { owner.SendMessage(method, value); }

        internal virtual void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Call(this, "Awake", null, false);
            }
        }
        internal virtual void Deactivate(bool wasActive) { }
        internal virtual void Dispose()
        {
            if (awoken) Messages.Call(this, "OnDestroy", null, false);
            destroyed = true;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { owner.DestroyNow(); return; }
            Deactivate(owner.activeInHierarchy);
            Dispose();
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        bool enabledCalled;
        internal bool started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (!owner.activeInHierarchy || !awoken) return;
                if (value) Enable(); else Disable();
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && owner.activeInHierarchy; } }

        internal override void Activate()
        {
            base.Activate();
            if (enabledFlag && owner.activeInHierarchy && !destroyed) Enable();
        }
        internal override void Deactivate(bool wasActive)
        {
            if (wasActive && enabledFlag) Disable();
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
        }
        void Enable()
        {
            if (enabledCalled) return;
            enabledCalled = true;
            Messages.Call(this, "OnEnable", null, false);
        }
        void Disable()
        {
            if (!enabledCalled) return;
            enabledCalled = false;
            Messages.Call(this, "OnDisable", null, false);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
        public Coroutine StartCoroutine(string method, object value)
        {
            IEnumerator e = (IEnumerator)Messages.Invoke(this, method, value, value != null);
            return EngineHost.StartRoutine(this, e, method);
        }
        public void StopCoroutine(string method) { foreach (Coroutine c in routines.Where(r => r.methodName == method).ToList()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in routines.ToList()) c.Stop(); }

        public void Invoke(string method, float delay) { EngineHost.AddInvoke(this, method, delay, -1f); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string typeName)
        {
            Type t = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName, false)).FirstOrDefault(x => x != null);
            return t == null ? null : CreateInstance(t);
        }
        public static ScriptableObject CreateInstance(Type t)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(t, true);
            Messages.Call(o, "Awake", null, false);
            Messages.Call(o, "OnEnable", null, false);
            return o;
        }
    }

    // Finds and calls the methods Unity calls by name (messages), private or public.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                return cache[(type, name)] = list.ToArray();
            }
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

        // Calls the most derived method of that name: with a value, one taking it if there is
        // one, else one with no parameters (and the other way round without a value).
        internal static object Invoke(object target, string name, object value, bool withValue = true)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            MethodInfo one = methods.FirstOrDefault(x => x.GetParameters().Length == 1);
            MethodInfo none = methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            MethodInfo m = withValue ? one ?? none : none ?? one;
            if (m == null) return null;
            if (m.GetParameters().Length == 0) return m.Invoke(target, new object[0]);
            Type p = m.GetParameters()[0].ParameterType;
            if (value == null && p.IsValueType) value = Activator.CreateInstance(p);
            return m.Invoke(target, new[] { value });
        }

        internal static void Call(object target, string name, object value, bool withValue)
        {
            try
            {
                Invoke(target, name, value, withValue);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
