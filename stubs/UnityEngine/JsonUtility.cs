// Stand-in for Unity's JsonUtility: reads and writes the fields Unity serializes (public ones and
// [SerializeField] private ones, not [NonSerialized]), of primitives, strings, enums (as numbers),
// arrays, lists and nested [Serializable] types. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) { return string.Empty; }
            // An array or list passed here is written as a JSON array in this stub, unlike Unity,
            // which only serializes objects at the top level and gives an empty object for an
            // array.
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
            JsonNode node = JsonNode.Parse(json);
            if (!(node is JsonObject)) { throw new ArgumentException("JSON parse error: the root is not an object."); }
            return Read(node, type, null);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
            {
                result.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))));
            }
            return result;
        }

        private static JsonNode Write(object value, Type type)
        {
            if (value == null)
            {
                if (type == typeof(string)) { return JsonValue.Create(string.Empty); }
                if (typeof(IList).IsAssignableFrom(type)) { return new JsonArray(); }
                if (typeof(Object).IsAssignableFrom(type)) { return new JsonObject { ["instanceID"] = 0 }; }
                return type.IsSerializable || type.IsValueType ? Write(Activator.CreateInstance(type), type) : null;
            }
            if (type.IsEnum) { return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture)); }
            if (value is string s) { return JsonValue.Create(s); }
            if (value is bool b) { return JsonValue.Create(b); }
            if (value is float f) { return JsonValue.Create(f); }
            if (value is double d) { return JsonValue.Create(d); }
            if (type.IsPrimitive || value is decimal) { return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture)); }
            if (value is IList list)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                JsonArray array = new JsonArray();
                foreach (object item in list) { array.Add(Write(item, element)); }
                return array;
            }
            if (value is Object uo) { return new JsonObject { ["instanceID"] = uo.GetInstanceID() }; }
            JsonObject obj = new JsonObject();
            foreach (FieldInfo field in Fields(type)) { obj[field.Name] = Write(field.GetValue(value), field.FieldType); }
            return obj;
        }

        private static object Read(JsonNode node, Type type, object existing)
        {
            if (node == null) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
            if (type == typeof(string)) { return node is JsonValue ? node.ToString() : node.ToJsonString(); }
            if (type.IsEnum) { return Enum.ToObject(type, node.GetValue<JsonElement>().GetInt64()); }
            if (type == typeof(bool)) { return node.GetValue<JsonElement>().GetBoolean(); }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                JsonElement e = node.GetValue<JsonElement>();
                return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? decimal.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDecimal(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = node is JsonArray arr ? arr.Select(n => Read(n, element, null)).ToList() : new List<object>();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) { result.SetValue(items[i], i); }
                    return result;
                }
                IList listResult = (IList)Activator.CreateInstance(type);
                foreach (object item in items) { listResult.Add(item); }
                return listResult;
            }
            // FromJson for a UnityEngine.Object type reaches this with no existing instance and
            // gives null in this stub, unlike Unity, which throws an ArgumentException because it
            // cannot create such objects from JSON.
            if (typeof(Object).IsAssignableFrom(type)) { return existing; }
            object target = existing ?? Activator.CreateInstance(type, true);
            if (node is JsonObject obj) { target = Fill(obj, target); }
            return target;
        }

        private static object Fill(JsonObject node, object target)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                JsonNode value;
                if (node.TryGetPropertyValue(field.Name, out value)) { field.SetValue(target, Read(value, field.FieldType, field.GetValue(target))); }
            }
            return target;
        }
    }
}
