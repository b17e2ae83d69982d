// Stand-in for UnityEngine.Object and ScriptableObject (Unity engine): fake-null after Destroy, Instantiate
// (hierarchy clone with serialized fields copied and in-copy references remapped), Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && c.gameObject is not null ? c.gameObject.name : m_Name; }
            set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else m_Name = value; }
        }

        public int GetInstanceID() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>Destroys at the end of the current frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj)) EngineHost.destroyQueue.Add((obj, Time.time + t));
        }

        /// <summary>The first component of a live, active GameObject (prefab assets excluded), in creation order.</summary>
        public static T FindObjectOfType<T>() where T : Object
            => EngineHost.components.OfType<T>().FirstOrDefault(c => c is Component k && !k.destroyed && k.gameObject.activeInHierarchy);

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Clone(original, parent, worldPositionStays);

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is not GameObject && original is not Component)
            {
                var copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Object src, Object dst)>();
            EngineHost.building++;
            GameObject root;
            try
            {
                root = CloneObject(srcRoot, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
                root.name = srcRoot.name + "(Clone)";
                Transform src = srcRoot.transform, t = root.transform;
                // The copy starts at the original's world pose; under a parent it keeps that pose or its local one.
                if (parent is null || worldStays)
                {
                    t.localPosition = src.position;
                    t.localRotation = src.rotation;
                }
                t.SetParent(parent, worldStays);
            }
            finally { EngineHost.building--; }
            if (EngineHost.building == 0) EngineHost.Refresh(root);
            return map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<(Object, Object)> pairs)
        {
            var go = new GameObject(src.name, src.transform.GetType());
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_Active = src.activeSelf;
            Transform st = src.transform, t = go.transform;
            map[src] = go;
            map[st] = t;
            pairs.Add((st, t));
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (var c in src.components.Skip(1))
            {
                var cc = (Component)Create(c.GetType());
                go.Attach(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in st) CloneObject(child.gameObject, map, pairs).transform.SetParent(t, false);
            return go;
        }

        internal static object Create(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static readonly Type[] bookkeeping = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour),
            typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(ValueType) };

        /// <summary>
        /// Copies what Unity serializes: public or [SerializeField] fields of the game's types; every field of the
        /// stand-ins' own types (their state is native in Unity). References into the copy are remapped.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); Array.IndexOf(bookkeeping, t) < 0; t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((stub || IsSerialized(f)) && Copyable(f.FieldType, stub))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        internal static bool IsSerialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsStatic
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static bool Copyable(Type t, bool stub)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return stub;
            // A list or array of lists or arrays passes here and is copied, though Unity
            // serializes no nested list or array.
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType(), stub);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0], stub);
            if (t.IsInterface || t.IsAbstract || t.Namespace is not null && t.Namespace.StartsWith("System")) return false;
            return stub && t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object o && map.TryGetValue(o, out var m)
                        ? Delegate.CreateDelegate(x.GetType(), m, x.Method) : x).ToArray());
                case Array a:
                    var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                    return r;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Namespace == "UnityEngine" && t.IsValueType) return v;
            var copy = t.IsValueType ? v : Create(t);
            CopyFields(v, copy, map);
            return copy;
        }

        #endregion
    }

    /// <summary>A data asset. CreateInstance sends Awake and OnEnable, as Unity does.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Create(typeof(T));
            Wake(so);
            return so;
        }

        internal static void Wake(ScriptableObject so)
        {
            EngineHost.Send(so, "Awake");
            EngineHost.Send(so, "OnEnable");
        }
    }
}
