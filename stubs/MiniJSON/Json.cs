// Stand-in for MiniJSON: JSON text to and from Dictionary<string,object> / List<object> / long / double / string / bool / null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        static readonly JsonWriterOptions Options = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// Objects become Dictionary<string,object>, arrays List<object>, integers long, other
        /// numbers double. Returns null for null or unparsable text.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return FromElement(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = FromElement(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(FromElement(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes compact JSON. Dictionaries become objects (keys as strings), other enumerables
        /// arrays, numbers and bools as such, anything else as its ToString() text.
        /// </summary>
        public static string Serialize(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, Options))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter writer, object obj)
        {
            if (obj == null)
            {
                writer.WriteNullValue();
            }
            else if (obj is string)
            {
                writer.WriteStringValue((string)obj);
            }
            else if (obj is bool)
            {
                writer.WriteBooleanValue((bool)obj);
            }
            else if (obj is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (obj is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)obj)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (obj is float || obj is double || obj is decimal)
            {
                // Floats are widened to double here, so 0.1f is written with the double's extra
                // digits, while MiniJSON prints a float with its round-trip "R" text (0.1). NaN
                // and infinities make Utf8JsonWriter throw here, while MiniJSON writes them out as
                // bare text.
                writer.WriteNumberValue(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
            }
            else if (obj is Enum || obj is char)
            {
                writer.WriteStringValue(obj.ToString());
            }
            else if (obj is int || obj is long || obj is short || obj is byte || obj is sbyte
                || obj is uint || obj is ushort || obj is ulong)
            {
                // A ulong above long.MaxValue makes Convert.ToInt64 throw OverflowException here,
                // while MiniJSON appends the number as it is.
                writer.WriteNumberValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteStringValue(obj.ToString());
            }
        }
    }
}
