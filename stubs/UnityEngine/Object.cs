// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour and
// MonoBehaviour, with the engine's lifecycle (Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy called by name), coroutines, Invoke, Destroy at the end of the frame and Instantiate
// copying as the engine does.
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
        string m_name = "";

        public string name { get { return m_name; } set { m_name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives only the name, whereas Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (obj != null) Engine.QueueDestroy(obj, t); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        /// <summary>
        /// Only components are searched, so asking for GameObject gives null here, while Unity
        /// returns an active GameObject. Matches come in the order the objects were added to the
        /// scene list.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.sceneObjects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public static Object Instantiate(Object original) { return Instantiate(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Cloner.Clone(original, null, go => { go.transform.position = position; go.transform.rotation = rotation; });
            return copy;
        }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, null); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, isPrefab;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        internal GameObject(bool copying) { }
        /// <summary>While the host builds prefabs (Engine.BuildingPrefabs), a new object is a
        /// template that lives outside the scene and never runs.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefab = Engine.BuildingPrefabs;
            bool rect = components.Length > 0 && components[0] == typeof(RectTransform);
            AddComponentInternal(rect ? typeof(RectTransform) : typeof(Transform), false);
            if (!isPrefab) Engine.sceneObjects.Add(this);
            foreach (Type t in components) if (!t.IsSubclassOf(typeof(Transform)) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (isPrefab || destroyed || !activeSelfFlag) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            if (!value)
            {
                List<Behaviour> wasOn = Engine.ActiveBehaviours(this);
                activeSelfFlag = false;
                foreach (Behaviour b in wasOn) b.OnBecameInactive();
            }
            else
            {
                activeSelfFlag = true;
                if (activeInHierarchy) Engine.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponentInternal(type, true); }

        internal Component AddComponentInternal(Type type, bool wake)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null) AddComponentInternal(r.m_Type, wake);
            if (wake && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isPrefab) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children) Collect(child, includeInactive, found);
        }
        public T GetComponentInParent<T>()
        {
            // Inactive ancestors are searched too. The form of Unity's GetComponentInParent
            // without includeInactive passes over components on inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

    }

    public class Component : Object
    {
        [NonSerialized] GameObject m_gameObject;
        public GameObject gameObject { get { return m_gameObject; } internal set { m_gameObject = value; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public new string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; base.name = value; } }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        [NonSerialized] internal bool awoken, started, onEnableCalled;
        internal void enabledRaw(bool value) { m_enabled = value; }

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!gameObject.activeInHierarchy || !awoken) return;
                if (value) { onEnableCalled = true; Engine.Send(this, "OnEnable"); OnEnabledChanged(); }
                else { onEnableCalled = false; Engine.Send(this, "OnDisable"); OnEnabledChanged(); }
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && gameObject.activeInHierarchy; } }
        internal virtual void OnEnabledChanged() { }

        internal void OnBecameInactive()
        {
            if (onEnableCalled) { onEnableCalled = false; Engine.Send(this, "OnDisable"); }
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null) mb.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToList()) if (c.methodName == methodName) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.ToList()) if (c.routine == routine) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = methodName, at = Time.time + time }); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.target == (object)this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName); }
    }

    /// <summary>Copies an object's hierarchy as the engine's Instantiate does.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Action<GameObject> place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component asComponent = original as Component;
            GameObject source = asComponent != null ? asComponent.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Transform) ((Transform)pair.Value).CopyLocal((Transform)pair.Key);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (place != null) place(copy);
            foreach (GameObject go in map.Values.OfType<GameObject>()) Engine.sceneObjects.Add(go);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return asComponent != null ? map[asComponent] : copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(copying: true);
            copy.name = source.name;
            copy.tag = source.tag;
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                cc.name = source.name;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).enabledRaw(b.enabled);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentRaw = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    object value;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
                }
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Namespace == "UnityEngine" || f.DeclaringType.Namespace == "UnityEngine.UI" || f.DeclaringType.Namespace == "TMPro";
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            // A null field stays null in the copy. Unity's copy would hold an empty array or list,
            // or a new instance of a serializable class, in its place.
            if (value == null) return true;
            if (value is Object)
            {
                Object mapped;
                if (map.TryGetValue((Object)value, out mapped)) result = mapped;
                return true;
            }
            Type vt = value.GetType();
            // A struct is copied as it stands, so Object references inside it are not pointed at
            // the clone's objects, unlike Unity, which remaps them within a serializable struct.
            if (vt.IsValueType || value is string) return true;
            if (value is Array)
            {
                Array a = (Array)value, copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e; TryCopy(a.GetValue(i), vt.GetElementType(), map, out e); copy.SetValue(e, i); }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value, copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in list) { object e; if (TryCopy(item, vt.GetGenericArguments()[0], map, out e)) copy.Add(e); }
                result = copy;
                return true;
            }
            if (value is Events.UnityEventBase)
            {
                result = ((Events.UnityEventBase)value).CopyPersistent(map);
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(vt);
                CopyFields(value, copy, map);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
