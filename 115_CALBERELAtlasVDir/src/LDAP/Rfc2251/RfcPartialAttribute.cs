/*
 * Keeps one attribute's name and values for the mapping layer, storing every value either as a
 * string or as a byte array. AddValue and SetValue send each value through Normalize, so the
 * getters only ever convert between those two forms with UTF-8: text read as bytes is encoded, and
 * bytes read as text are decoded. Column lets a caller attach a mapping column, and when none is
 * attached a VDColumn built from the name stands in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// PartialAttribute ::= SEQUENCE { type AttributeDescription, vals SET OF AttributeValue }.
    /// Values are kept as given: text or binary (byte[]); other values are kept as their text.
    /// </summary>
    public class RfcPartialAttribute : IVDValue
    {
        /// <summary>
        /// Holds only strings and byte arrays, because every write, including those from the params
        /// constructor, goes through Normalize.
        /// </summary>
        private List<object> m_values = new List<object>();
        private IVDColumn m_column;

        public RfcPartialAttribute()
        {
        }

        public RfcPartialAttribute(string a_type, params string[] a_values)
        {
            type = a_type;
            foreach (string value in a_values)
            {
                AddValue(value);
            }
        }

        /// <summary>
        /// The attribute name; a column set without a name gives its ID as name.
        /// </summary>
        public string type { get; set; }

        public IVDColumn Column
        {
            // Nothing is stored when no column is set, so each read builds a fresh VDColumn from
            // type, and two reads return different objects.
            get { return m_column ?? new VDColumn(type); }
            set
            {
                m_column = value;
                // A name that is already set wins. Only a null type takes the column's ID.
                if (value != null && type == null)
                {
                    type = value.ID.ToString();
                }
            }
        }

        public int ValueCount
        {
            get { return m_values.Count; }
        }

        public void AddValue(object a_val)
        {
            m_values.Add(Normalize(a_val));
        }

        public void SetValue(int a_idx, object a_val)
        {
            m_values[a_idx] = Normalize(a_val);
        }

        public void RemoveAllValues()
        {
            m_values.Clear();
        }

        public string GetStringValue(int a_idx)
        {
            object value = m_values[a_idx];
            byte[] bytes = value as byte[];
            // Bytes are decoded with the default UTF-8 encoding, which puts replacement characters
            // in place of invalid sequences instead of throwing.
            return bytes != null ? Encoding.UTF8.GetString(bytes) : (string)value;
        }

        public byte[] GetByteValue(int a_idx)
        {
            object value = m_values[a_idx];
            return value as byte[] ?? Encoding.UTF8.GetBytes((string)value);
        }

        public object GetValue(int a_idx, Type a_valueType)
        {
            if (a_valueType == typeof(string))
            {
                return GetStringValue(a_idx);
            }
            if (a_valueType == typeof(byte[]))
            {
                return GetByteValue(a_idx);
            }
            // Any other requested type gives null, not an exception.
            return null;
        }

        public object GetRawValue(int a_idx)
        {
            return m_values[a_idx];
        }

        private static object Normalize(object a_val)
        {
            // Null becomes the empty string. Any other non-binary value is stored as its ToString
            // text, so the number 42 becomes "42".
            return a_val is byte[] ? a_val : (a_val == null ? string.Empty : a_val.ToString());
        }

        public override string ToString()
        {
            var values = new List<string>();
            for (int i = 0; i < m_values.Count; i++)
            {
                // A binary value shows only its length, so a three-byte array prints as "<3
                // bytes>".
                values.Add(m_values[i] is byte[] ? "<" + ((byte[])m_values[i]).Length + " bytes>" : (string)m_values[i]);
            }
            return type + ": " + string.Join("; ", values);
        }
    }
}
