/*
 * Implements IVDValue on top of a DirectoryAttribute, so an LDAP attribute's values can be read,
 * added and replaced by index. Strings and Uris are stored as text and byte arrays as binary.
 * Values of any other type are not added.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    using System;
    using System.DirectoryServices.Protocols;
    using System.Text;

    [Serializable]
    public class VDDirectoryAttributeValue : IVDValue
    {

        public VDDirectoryAttributeValue()
        {
            Column = null;
            m_attribute = new DirectoryAttribute();
        }

        public VDDirectoryAttributeValue(IVDColumn a_column, DirectoryAttribute a_attribute)
        {
            Column = a_column;
            m_attribute = a_attribute;
        }

        public IVDColumn Column { get; set; }
        /// <summary>
        /// A Uri is stored as its ToString text. Any other non-string, non-byte-array value leaves
        /// the attribute unchanged.
        /// </summary>
        public void AddValue(object a_val)
        {
            if ((a_val is string) || (a_val is Uri))
            {
                m_attribute.Add(a_val.ToString());
            }
            else if (a_val is byte[])
            {
                m_attribute.Add(a_val as byte[]);
            }
        }

        /// <summary>
        /// A binary value is rendered as uppercase hexadecimal with two digits per byte, so the
        /// bytes 0x0A and 0xFF give "0AFF". Any other value is read through GetValues as a string.
        /// Every failure, including an index out of range, yields null.
        /// </summary>
        public string GetStringValue(int a_idx)
        {
            try
            {
                byte[] arr = m_attribute[a_idx] as byte[];
                if (arr != null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in arr)
                    {
                        sb.Append("0123456789ABCDEF"[b >> 4]);
                        sb.Append("0123456789ABCDEF"[b & 0xF]);
                    }
                    return sb.ToString();
                }
                else
                {
                    return m_attribute.GetValues(typeof(string))[a_idx] as string;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Values are read through GetValues as byte arrays. An index out of range or a failed
        /// conversion yields null.
        /// </summary>
        public byte[] GetByteValue(int a_idx)
        {
            try
            {
                return m_attribute.GetValues(typeof(byte[]))[a_idx] as byte[];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only string and byte[] are supported. Any other requested type yields null.
        /// </summary>
        public object GetValue(int a_idx, Type a_valueType)
        {
            if (a_valueType == typeof(string))
            {
                return GetStringValue(a_idx);
            }
            else if (a_valueType == typeof(byte[]))
            {
                return GetByteValue(a_idx);
            }
            return null;
        }

        /// <summary>
        /// Returns the stored object as it is. Unlike the typed getters, nothing is caught here, so
        /// a bad index throws.
        /// </summary>
        public object GetRawValue(int a_idx)
        {
            return m_attribute[a_idx];
        }

        /// <summary>
        /// Replaces the value in place, so the value count does not change.
        /// </summary>
        public void SetValue(int a_idx, object a_val)
        {
            m_attribute[a_idx] = a_val;
        }

        public int ValueCount
        {
            get { return m_attribute.Count; }
        }

        public void RemoveAllValues()
        {
            m_attribute.Clear();
        }

        private DirectoryAttribute m_attribute;
    }
}
