using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SOLLETRO
{
    /// <summary>
    /// Deep copies as a serialize-deserialize round trip would: every field is copied, objects
    /// and arrays are copied in turn (an object reached twice is copied once), and [NonSerialized]
    /// fields are left at their default. No constructor runs on the copies.
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(T source)
        {
            return (T)Copy(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object Copy(object source, Dictionary<object, object> copies)
        {
            if (source == null)
            {
                return null;
            }
            Type type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string || source is decimal || source is Delegate || source is UnityEngine.Object || source is Type)
            {
                return source;
            }
            object copy;
            if (copies.TryGetValue(source, out copy))
            {
                return copy;
            }
            if (type.IsArray)
            {
                Array array = (Array)source;
                Array arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            copy = RuntimeHelpers.GetUninitializedObject(type);
            copies[source] = copy;
            for (Type current = type; current != null; current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsNotSerialized)
                    {
                        field.SetValue(copy, Copy(field.GetValue(source), copies));
                    }
                }
            }
            return copy;
        }
    }
}
