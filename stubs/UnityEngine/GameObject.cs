// Stand-in for UnityEngine.GameObject, Component and Behaviour (Unity engine): components, activation, tags, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool asset;

        /// <summary>A Transform subtype among the components (RectTransform) becomes the object's transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            Attach((Component)Create(tt));
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag is plain equality, unlike Unity,
        /// which throws when a tag that is not defined in the Tag Manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => m_Active;

        /// <summary>Active itself and through its parents, ignoring whether it sits in a prefab asset.</summary>
        internal bool ActiveChain => m_Active && (transform.parent is null || transform.parent.gameObject.ActiveChain);
        internal bool InAsset => asset || transform.parent is not null && transform.parent.gameObject.InAsset;
        public bool activeInHierarchy => !destroyed && ActiveChain && !InAsset;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            EngineHost.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineHost.components.Add(c);
            EngineHost.Refresh(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (!typeof(Transform).IsAssignableFrom(type))
            {
                // Components named by [RequireComponent] are added first when missing, as Unity does.
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
                var c = (Component)Create(type);
                Attach(c);
                return c;
            }
            if (type == transform.GetType()) return null;
            // A RectTransform replaces the plain Transform in place, keeping parent, children and local pose.
            Transform old = transform, t = (Transform)Create(type);
            t.gameObject = this;
            t.children.AddRange(old.children);
            foreach (var ch in t.children) ch.m_Parent = t;
            t.m_Parent = old.m_Parent;
            if (t.m_Parent is not null) t.m_Parent.children[t.m_Parent.children.IndexOf(old)] = t;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            components[0] = t;
            EngineHost.components[EngineHost.components.IndexOf(old)] = t;
            old.destroyed = true;
            return t;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>Depth first, this object first; objects inactive in the hierarchy are skipped unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || ActiveChain) Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            list.AddRange(go.components.OfType<T>());
            foreach (var ch in go.transform.children)
                if (includeInactive || ch.gameObject.m_Active) Collect(ch.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.gameObject.ActiveChain && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }
    }

    public class Component : Object
    {
        GameObject m_GameObject;

        /// <summary>Null for a component made with new (it has no GameObject).</summary>
        public GameObject gameObject { get { return m_GameObject; } internal set { m_GameObject = value; } }

        /// <summary>Throws for a component made with new, as Unity does.</summary>
        public Transform transform => m_GameObject is null ? throw new NullReferenceException("The component has no GameObject.") : m_GameObject.transform;
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        [Obsolete("Property camera has been deprecated. Use GetComponent<Camera>() instead.")]
        public Component camera => throw new NotSupportedException("camera property has been deprecated");

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal bool awoken, on, started;
    }

    public class Behaviour : Component
    {
        /// <summary>Whether it has had OnEnable (its GameObject is active in the hierarchy).</summary>
        public bool isActiveAndEnabled => on;
    }
}
