// Stand-in for UnityEngine.JsonUtility (Unity engine), over System.Text.Json: the fields Unity serializes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Public and [SerializeField] fields (base class first), nested [Serializable] types, List/arrays, enums as ints;
    /// an Object reference is written as {"instanceID":..} and read from a JSON object as a new blank instance.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj is null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms)) WriteFields(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // T is not checked here, unlike Unity, whose FromJson throws for MonoBehaviour and
            // ScriptableObject types and leaves those to FromJsonOverwrite.
            var obj = Object.Create(typeof(T));
            FromJsonOverwrite(json, obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            Overwrite(doc.RootElement, objectToOverwrite);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; Array.IndexOf(Object.bookkeeping, t) < 0; t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => Object.IsSerialized(f) && Object.Copyable(f.FieldType, false));
        }

        static void WriteFields(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v is not null) foreach (var e in (IList)v) Write(w, e, et);
                w.WriteEndArray();
            }
            else WriteFields(w, v ?? Object.Create(t));
        }

        static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static void Overwrite(JsonElement el, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (el.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonElement el, Type t, object existing)
        {
            var k = el.ValueKind;
            if (typeof(Object).IsAssignableFrom(t))
                return k == JsonValueKind.Object && !t.IsAbstract && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) ? Object.Create(t) : null;
            if (t == typeof(string)) return k == JsonValueKind.String ? el.GetString() : existing;
            if (t == typeof(bool)) return k == JsonValueKind.True || k == JsonValueKind.False ? el.GetBoolean() : existing;
            if (t.IsEnum) return k == JsonValueKind.Number ? Enum.ToObject(t, el.GetInt64()) : k == JsonValueKind.String ? Enum.Parse(t, el.GetString(), true) : existing;
            if (t.IsPrimitive) return k != JsonValueKind.Number ? existing : el.TryGetInt64(out var l) ? Convert.ChangeType(l, t) : Convert.ChangeType(el.GetDouble(), t);
            if (IsList(t))
            {
                if (k != JsonValueKind.Array) return existing;
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = el.EnumerateArray().Select(e => Read(e, et, null)).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            if (k != JsonValueKind.Object) return existing;
            var obj = existing ?? Object.Create(t);
            Overwrite(el, obj);
            return obj;
        }
    }
}
