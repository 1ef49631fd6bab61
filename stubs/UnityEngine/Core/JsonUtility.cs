// Stand-in for the Unity engine: JsonUtility, real JSON of the serialized fields (public or [SerializeField]) of [Serializable] types.
using System;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            Type t = obj.GetType();
            if (t.IsPrimitive || t.IsEnum || obj is string)
            {
                return "{}";
            }
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, t, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object instance = SerializedFields.CreateInstance(type);
            using JsonDocument doc = Parse(json);
            ReadInto(doc.RootElement, instance, type);
            return instance;
        }

        internal static void Overwrite(JsonElement element, object target) => ReadInto(element, target, target.GetType());

        private static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // ---------------- Writing ----------------

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields.Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsFinite(d))
                {
                    if (type == typeof(float))
                    {
                        w.WriteNumberValue((float)value);
                    }
                    else
                    {
                        w.WriteNumberValue(d);
                    }
                }
                else
                {
                    w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(decimal))
            {
                w.WriteNumberValue((decimal)value);
            }
            else if (type == typeof(ulong))
            {
                w.WriteNumberValue((ulong)value);
            }
            else if (type == typeof(char))
            {
                w.WriteNumberValue((char)value);
            }
            else if (type.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsArray || SerializedFields.IsListType(type))
            {
                Type element = SerializedFields.ElementType(type);
                w.WriteStartArray();
                if (value is IEnumerable items)
                {
                    foreach (object item in items)
                    {
                        WriteValue(w, item, element, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                if (value == null && depth <= MaxDepth)
                {
                    value = SerializedFields.CreateInstance(type);
                }
                if (value == null)
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
                else
                {
                    WriteObject(w, value, value.GetType(), depth);
                }
            }
        }

        // ---------------- Reading ----------------

        private static void ReadInto(JsonElement element, object target, Type type)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields.Fields(type))
            {
                if (!TryGetProperty(element, f, out JsonElement property))
                {
                    continue;
                }
                f.SetValue(target, Read(property, f.FieldType, f.GetValue(target)));
            }
        }

        private static bool TryGetProperty(JsonElement element, FieldInfo f, out JsonElement property)
        {
            if (element.TryGetProperty(f.Name, out property))
            {
                return true;
            }
            foreach (FormerlySerializedAsAttribute former in f.GetCustomAttributes<FormerlySerializedAsAttribute>(false))
            {
                if (element.TryGetProperty(former.oldName, out property))
                {
                    return true;
                }
            }
            return false;
        }

        private static Object Blank(Type type)
        {
            if (type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            if (type == typeof(GameObject)) return Engine.CreatePrefab("Blank");
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.CreatePrefab("Blank" + type.Name);
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            return type.GetConstructor(Type.EmptyTypes) != null ? (Object)Activator.CreateInstance(type) : null;
        }

        private static object Read(JsonElement e, Type type, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                switch (e.ValueKind)
                {
                    // A string value is loaded as a path through Resources.Load in this stub;
                    // Unity's JsonUtility does not resolve object references from a string path.
                    case JsonValueKind.String:
                        string path = e.GetString();
                        return string.IsNullOrEmpty(path) ? null : Resources.Load(path, type);
                    case JsonValueKind.Object:
                        if (e.TryGetProperty("instanceID", out JsonElement id) && id.TryGetInt32(out int instanceId))
                        {
                            Object found = instanceId == 0 ? null : Engine.FindByInstanceId(instanceId) ?? Resources.FindCached(instanceId);
                            return found != null && type.IsInstanceOfType(found) ? found : null;
                        }
                        // {} in an asset file: a blank placeholder for art the data has none of (a clip, a prefab).
                        return existing ?? Blank(type);
                    case JsonValueKind.Null:
                        return null;
                    default:
                        return existing;
                }
            }
            if (type == typeof(string))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String:
                        return e.GetString();
                    case JsonValueKind.Null:
                        return null;
                    case JsonValueKind.Object:
                    case JsonValueKind.Array:
                        return existing;
                    default:
                        return e.GetRawText();
                }
            }
            if (type == typeof(bool))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        return e.GetDouble() != 0;
                    case JsonValueKind.String:
                        return bool.TryParse(e.GetString(), out bool b) ? b : existing;
                    default:
                        return existing;
                }
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number)
                {
                    return Enum.ToObject(type, e.TryGetInt64(out long l) ? l : (long)e.GetDouble());
                }
                if (e.ValueKind == JsonValueKind.String)
                {
                    return Enum.TryParse(type, e.GetString(), true, out object parsed) ? parsed : existing;
                }
                return existing;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return ReadNumber(e, type, existing);
            }
            if (type.IsArray || SerializedFields.IsListType(type))
            {
                if (e.ValueKind != JsonValueKind.Array)
                {
                    return e.ValueKind == JsonValueKind.Null ? (type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type)) : existing;
                }
                Type elementType = SerializedFields.ElementType(type);
                var items = new List<object>();
                IList old = existing as IList;
                int index = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    object previous = old != null && index < old.Count ? old[index] : null;
                    items.Add(Read(item, elementType, previous ?? (elementType.IsValueType ? Activator.CreateInstance(elementType) : null)));
                    index++;
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                return existing;
            }
            object instance = existing ?? SerializedFields.CreateInstance(type);
            ReadInto(e, instance, instance.GetType());
            return instance;
        }

        private static object ReadNumber(JsonElement e, Type type, object existing)
        {
            double d;
            long l = 0;
            bool integral = false;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    if (type == typeof(decimal))
                    {
                        return e.GetDecimal();
                    }
                    if (type == typeof(ulong) && e.TryGetUInt64(out ulong u))
                    {
                        return u;
                    }
                    integral = e.TryGetInt64(out l);
                    d = e.GetDouble();
                    break;
                case JsonValueKind.String:
                    if (!double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        return existing;
                    }
                    break;
                case JsonValueKind.True:
                    d = 1;
                    break;
                case JsonValueKind.False:
                    d = 0;
                    break;
                default:
                    return existing;
            }
            if (type == typeof(float))
            {
                return (float)d;
            }
            if (type == typeof(double))
            {
                return d;
            }
            if (type == typeof(decimal))
            {
                return (decimal)d;
            }
            if (!integral)
            {
                l = (long)d;
            }
            if (type == typeof(char))
            {
                return (char)l;
            }
            return Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
        }
    }
}
