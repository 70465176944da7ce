// Stand-in for MiniJSON (namespace MiniJSON), over System.Text.Json: objects come out as
// Dictionary<string, object>, arrays as List<object>, then string, long for whole numbers,
// double, bool and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Null for empty or unreadable text.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> table = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                        table[property.Name] = Read(property.Value);
                    return table;
                case JsonValueKind.Array:
                    List<object> array = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(Read(item));
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole))
                        return whole;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Dictionaries, lists, strings, numbers, bools and null; anything else as its ToString.
        /// </summary>
        public static string Serialize(object obj)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
                writer.WriteNullValue();
            else if (value is string || value is char || value is Enum)
                writer.WriteStringValue(value.ToString());
            else if (value is bool)
                writer.WriteBooleanValue((bool)value);
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                // Any IEnumerable becomes an array here, whereas MiniJSON itself writes only an
                // IList as an array and gives other objects, sets included, as the string of their
                // ToString.
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                    Write(writer, item);
                writer.WriteEndArray();
            }
            else if (value is float)
                writer.WriteNumberValue((float)value);
            else if (value is double)
                writer.WriteNumberValue((double)value);
            else if (value is decimal)
                writer.WriteNumberValue((decimal)value);
            else if (value is ulong)
                writer.WriteNumberValue((ulong)value);
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else
                writer.WriteStringValue(value.ToString());
        }
    }
}
