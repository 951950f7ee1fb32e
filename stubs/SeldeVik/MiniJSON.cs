// Stand-in for the SDK's MiniJSON copy: JSON text to and from plain values, handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SeldeVik.MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string,object>, arrays List<object>, integers long, other
        // numbers double, then bool, string and null; text that is not JSON gives null.
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                using (JsonDocument doc = JsonDocument.Parse(json, options)) return ToValue(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToValue(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToValue(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    // Digits with no '.', 'e' or 'E' that fit a long give a long, so 1e5 gives the
                    // double 100000 and an integer beyond the long range gives a double. MiniJSON
                    // looks only for '.', and gives 0 in both of these cases.
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        // Dictionaries, lists, strings, numbers, bools and null; any other value as its ToString() string.
        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true };
                using (var writer = new Utf8JsonWriter(stream, options)) Write(writer, obj);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(entry.Key.ToString());
                        Write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    break;
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item);
                    w.WriteEndArray();
                    break;
                // A NaN or infinite float or double goes out as a quoted string such as "NaN".
                // MiniJSON writes it unquoted, in the round-trip format.
                case float f:
                    if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
                    break;
                case double d:
                    if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                    break;
                case decimal m: w.WriteNumberValue(m); break;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                    w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
                case ulong u: w.WriteNumberValue(u); break;
                default: w.WriteStringValue(value.ToString()); break;
            }
        }
    }
}
