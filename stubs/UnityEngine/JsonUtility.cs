// Stand-in for the Unity engine (UnityEngine): JsonUtility. Reads and writes the fields Unity serialises (public
// ones and [SerializeField] ones) of plain classes and structs, with arrays, lists and enums (as numbers), through
// System.Text.Json. A field the JSON lacks keeps its value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// This stub takes fields of any class, while Unity serialises nested classes only when
        /// they are marked [Serializable].
        /// </summary>
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                    WriteValue(writer, obj, obj.GetType());
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type)
        {
            // A null field of a class type is written as null here, where Unity writes an object
            // holding default values.
            if (value == null)
            {
                if (type == typeof(string)) w.WriteStringValue("");
                else if (type.IsArray || typeof(IList).IsAssignableFrom(type)) { w.WriteStartArray(); w.WriteEndArray(); }
                else w.WriteNullValue();
                return;
            }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: w.WriteBooleanValue((bool)value); return;
                case TypeCode.String: w.WriteStringValue((string)value); return;
                case TypeCode.Single: w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture)); return;
                case TypeCode.Double: w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture)); return;
                case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: case TypeCode.SByte:
                case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32:
                    w.WriteNumberValue(Convert.ToInt64(value)); return;
                case TypeCode.UInt64: w.WriteNumberValue((ulong)value); return;
            }
            if (value is IList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (object item in (IList)value) WriteValue(w, item, element);
                w.WriteEndArray();
                return;
            }
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(value), f.FieldType);
            }
            w.WriteEndObject();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return ReadValue(doc.RootElement, type, null);
            }
        }

        private static object ReadValue(JsonElement e, Type type, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return e.ValueKind == JsonValueKind.True;
                case TypeCode.String: return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                case TypeCode.Single: return (float)e.GetDouble();
                case TypeCode.Double: return e.GetDouble();
                case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: case TypeCode.SByte:
                case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64:
                    return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ReadValue(item, element, null));
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (e.ValueKind != JsonValueKind.Object) return existing;
            object target = existing ?? Activator.CreateInstance(type, true);
            foreach (FieldInfo f in Fields(type))
            {
                JsonElement value;
                if (e.TryGetProperty(f.Name, out value)) f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
            }
            return target;
        }
    }
}
