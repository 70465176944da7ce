using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace SOLLETRO.Utils
{
    /// <summary>
    /// Writes and reads the [JSONField] fields of objects as JSON text, through MiniJSON.
    /// </summary>
    public static class JSONCoder
    {
        /// <summary>
        /// With a name, the text is an object holding the value under that name. With filters, a
        /// field is written only when its own filters share a value with them; nested objects are
        /// filtered the same way. Enums are written as numbers.
        /// </summary>
        public static string Serialize(object obj, string name, int[] filters)
        {
            object value = Encode(obj, filters);
            if (!string.IsNullOrEmpty(name))
            {
                Dictionary<string, object> root = new Dictionary<string, object>();
                root[name] = value;
                value = root;
            }
            return MiniJSON.Json.Serialize(value);
        }

        /// <summary>
        /// Fills the target's fields from the JSON object text. Null for empty or unreadable text.
        /// </summary>
        public static object Deserialize(string json, object target)
        {
            return Deserialize(MiniJSON.Json.Deserialize(json) as IDictionary<string, object>, target);
        }

        /// <summary>
        /// Fills the target's fields from MiniJSON's table, converting the values to the field
        /// types; a field missing from the table keeps its value. Returns the target, or null when
        /// the table is null.
        /// </summary>
        public static object Deserialize(IDictionary<string, object> table, object target)
        {
            if (table == null)
            {
                return null;
            }
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                JSONFieldAttribute attribute = field.GetCustomAttribute<JSONFieldAttribute>();
                object value;
                if (attribute == null || !table.TryGetValue(attribute.m_name, out value))
                {
                    continue;
                }
                if (value == null && field.FieldType.IsValueType)
                {
                    continue;
                }
                field.SetValue(target, Decode(value, field.FieldType));
            }
            return target;
        }

        private static object Encode(object value, int[] filters)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value is decimal)
            {
                return value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value);
            }
            if (value is IDictionary)
            {
                Dictionary<string, object> table = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    table[entry.Key.ToString()] = Encode(entry.Value, filters);
                }
                return table;
            }
            if (value is IEnumerable)
            {
                List<object> list = new List<object>();
                foreach (object item in (IEnumerable)value)
                {
                    list.Add(Encode(item, filters));
                }
                return list;
            }
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                JSONFieldAttribute attribute = field.GetCustomAttribute<JSONFieldAttribute>();
                if (attribute != null && Passes(attribute.m_filters, filters))
                {
                    fields[attribute.m_name] = Encode(field.GetValue(value), filters);
                }
            }
            return fields;
        }

        private static bool Passes(int[] own, int[] filters)
        {
            if (filters == null)
            {
                return true;
            }
            if (own != null)
            {
                foreach (int filter in own)
                {
                    if (Array.IndexOf(filters, filter) >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a MiniJSON value (Dictionary, List, string, long, double, bool or null) to the
        /// given type.
        /// </summary>
        private static object Decode(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                IList items = (IList)value;
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Decode(items[i], type.GetElementType()), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Decode(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary table = (IDictionary)Activator.CreateInstance(type);
                foreach (KeyValuePair<string, object> entry in (IDictionary<string, object>)value)
                {
                    table[entry.Key] = Decode(entry.Value, type.GetGenericArguments()[1]);
                }
                return table;
            }
            return Deserialize((IDictionary<string, object>)value, Activator.CreateInstance(type, true));
        }
    }
}
