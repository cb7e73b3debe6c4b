// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields, nested [Serializable] types, arrays and lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Unity's FromJson throws an ArgumentException when the type derives from MonoBehaviour or
        /// ScriptableObject and sends such types to FromJsonOverwrite; this stub has no such check
        /// and goes straight to building the object.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            using var doc = JsonDocument.Parse(json);
            return ReadObject(doc.RootElement, type, 0);
        }

        static void WriteObject(StringBuilder sb, object o, int depth)
        {
            sb.Append('{');
            if (depth < 10)
            {
                bool first = true;
                foreach (var f in Cloner.SerFieldsOf(o.GetType()))
                {
                    sb.Append(first ? "\"" : ",\"").Append(f.Name).Append("\":");
                    first = false;
                    WriteValue(sb, f.GetValue(o), f.FieldType, depth);
                }
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, int depth)
        {
            if (t == typeof(string))
            {
                WriteString(sb, (string)v ?? "");
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}');
            }
            else if (t == typeof(bool))
            {
                sb.Append((bool)v ? "true" : "false");
            }
            else if (t.IsEnum)
            {
                sb.Append(Convert.ToInt64(v, Inv));
            }
            else if (t == typeof(float))
            {
                sb.Append(((float)v).ToString("R", Inv));
            }
            else if (t == typeof(double))
            {
                sb.Append(((double)v).ToString("R", Inv));
            }
            else if (t.IsPrimitive)
            {
                sb.Append(Convert.ToString(v, Inv));
            }
            else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                int i = 0;
                foreach (var e in (IEnumerable)v ?? Array.Empty<object>())
                {
                    if (i++ > 0)
                    {
                        sb.Append(',');
                    }
                    WriteValue(sb, e, et, depth + 1);
                }
                sb.Append(']');
            }
            else
            {
                WriteObject(sb, v ?? Cloner.New(t), depth + 1);
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append('"');
        }

        static object ReadObject(JsonElement e, Type t, int depth)
        {
            var o = Cloner.New(t);
            if (e.ValueKind == JsonValueKind.Object && depth < 10)
            {
                foreach (var f in Cloner.SerFieldsOf(t))
                {
                    if (e.TryGetProperty(f.Name, out var p))
                    {
                        f.SetValue(o, ReadValue(p, f.FieldType, depth));
                    }
                }
            }
            return o;
        }

        static object ReadValue(JsonElement p, Type t, int depth)
        {
            var k = p.ValueKind;
            if (t == typeof(string))
            {
                return k == JsonValueKind.String ? p.GetString() : k == JsonValueKind.Null ? null : p.GetRawText();
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return null;
            }
            if (t == typeof(bool))
            {
                return k == JsonValueKind.True || k == JsonValueKind.Number && p.GetDouble() != 0;
            }
            if (t.IsEnum)
            {
                return k == JsonValueKind.String ? Enum.Parse(t, p.GetString(), true) : Enum.ToObject(t, k == JsonValueKind.Number ? p.GetInt64() : 0);
            }
            if (t.IsPrimitive)
            {
                if (k == JsonValueKind.Number && p.TryGetInt64(out var l))
                {
                    return Convert.ChangeType(l, t, Inv);
                }
                double d = k == JsonValueKind.Number ? p.GetDouble() : k == JsonValueKind.String && double.TryParse(p.GetString(), NumberStyles.Float, Inv, out var s) ? s : 0;
                return Convert.ChangeType(d, t, Inv);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new ArrayList();
                if (k == JsonValueKind.Array)
                {
                    foreach (var e in p.EnumerateArray())
                    {
                        items.Add(ReadValue(e, et, depth + 1));
                    }
                }
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    items.CopyTo(a);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var i in items)
                {
                    list.Add(i);
                }
                return list;
            }
            return ReadObject(p, t, depth + 1);
        }
    }
}
