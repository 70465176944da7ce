using System;

namespace SOLLETRO.Utils
{
    /// <summary>
    /// Names a field in JSON text. The filters say in which filtered forms the field is written
    /// (see JSONCoder.Serialize); a field with none is written only in the unfiltered form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JSONFieldAttribute : Attribute
    {
        public readonly string m_name;

        public readonly int[] m_filters;

        public JSONFieldAttribute(string name, params int[] filters)
        {
            m_name = name;
            m_filters = filters;
        }
    }
}
