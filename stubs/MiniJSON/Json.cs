/*
 * Stand-in for MiniJSON.Json, handing on to System.Text.Json. Deserialize gives
 * Dictionary<string, object>, List<object>, long, double, bool, string or null (null also for text
 * that is not JSON); Serialize writes dictionaries, lists, strings, numbers, booleans and null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// Parsing goes through System.Text.Json's JsonDocument, and its tree is turned back into
    /// MiniJSON's shapes; writing is done by hand, recursing through dictionaries and lists.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            if (value == null) sb.Append("null");
            else if (value is string s) sb.Append(JsonSerializer.Serialize(s));
            else if (value is bool b) sb.Append(b ? "true" : "false");
            else if (value is IDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonSerializer.Serialize(entry.Key.ToString())).Append(':');
                    Write(sb, entry.Value);
                }
                sb.Append('}');
            }
            else if (value is IList list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    Write(sb, list[i]);
                }
                sb.Append(']');
            }
            else if (value is char c) sb.Append(JsonSerializer.Serialize(c.ToString()));
            else if (value is float f) sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
            else if (value is double d) sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
            else if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
                sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is Enum) sb.Append(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else sb.Append(JsonSerializer.Serialize(value.ToString()));
        }
    }
}
