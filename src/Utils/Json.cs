namespace Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.Encodings.Web;
    using System.Text.Json;

    /// <summary>
    /// JSON text to and from objects: request bodies are written from JsonObject, replies are read
    /// into objects by their instance fields, public and private, matched by name; enums are
    /// numbers, DateTime is ISO 8601 text.
    /// </summary>
    public static class Json
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Writes a value as JSON text.
        /// </summary>
        /// <param name="value">The value: a JsonObject or dictionary, an array, a string, a bool, an integer or an enum.</param>
        /// <returns>The JSON text.</returns>
        public static string Serialize(object value)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Reads JSON text into a new value of the type, filling its fields by name.
        /// </summary>
        /// <typeparam name="T">The type to read.</typeparam>
        /// <param name="json">The JSON text.</param>
        /// <returns>The value.</returns>
        /// <exception cref="JsonException">The text is not JSON.</exception>
        /// <exception cref="InvalidCastException">A value does not fit the field it names.</exception>
        public static T Deserialize<T>(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return (T)ConvertValue(ToValue(document.RootElement), typeof(T));
            }
        }

        /// <summary>
        /// Reads JSON text into a new value of the type, filling its fields by name.
        /// </summary>
        /// <typeparam name="T">The type to read.</typeparam>
        /// <param name="json">The JSON text.</param>
        /// <param name="value">The value, or the default when false is returned.</param>
        /// <returns>True if the text was JSON that fits the type.</returns>
        public static bool TryDeserialize<T>(string json, out T value)
        {
            try
            {
                value = Deserialize<T>(json);
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Converts a value read from JSON (JsonObject, List&lt;object&gt;, string, long, double,
        /// bool or null) to the type.
        /// </summary>
        internal static object ConvertValue(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return (type.IsValueType && underlying == null) ? Activator.CreateInstance(type) : null;
            }
            if (underlying != null)
            {
                type = underlying;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                string text = value as string;
                return text != null ? Enum.Parse(type, text, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            JsonObject obj = value as JsonObject;
            if (obj != null && typeof(IDictionary).IsAssignableFrom(type) && type.IsGenericType)
            {
                Type valueType = type.GetGenericArguments()[1];
                IDictionary result = (IDictionary)Activator.CreateInstance(type);
                foreach (KeyValuePair<string, object> pair in obj)
                {
                    result[pair.Key] = ConvertValue(pair.Value, valueType);
                }
                return result;
            }
            if (obj != null)
            {
                return FillFields(obj, type);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException(string.Format("A JSON value of type {0} does not convert to {1}.", value.GetType().Name, type.Name));
        }

        /// <summary>
        /// Makes a new object of the type and sets each field that the JSON object names.
        /// </summary>
        private static object FillFields(JsonObject obj, Type type)
        {
            object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            foreach (KeyValuePair<string, object> pair in obj)
            {
                FieldInfo field = FindField(type, pair.Key);
                if (field != null)
                {
                    field.SetValue(result, ConvertValue(pair.Value, field.FieldType));
                }
            }
            return result;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, FieldFlags);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = ToValue(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long number;
                    return element.TryGetInt64(out number) ? (object)number : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is Enum || value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
        }
    }
}
