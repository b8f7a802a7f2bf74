/*
 * Collects attributes in insertion order and serves them to the mapping layer as a record. A
 * lookup scans the list for the first attribute whose name matches the key, ignoring case, so a
 * duplicate name is kept but only its first occurrence is found. AddValue first turns any other
 * IVDValue into an RfcPartialAttribute.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// PartialAttributeList ::= SEQUENCE OF PartialAttribute, read as a record keyed by attribute name
    /// (ignoring case).
    /// </summary>
    public class RfcPartialAttributeList : IVDRecord
    {
        private List<RfcPartialAttribute> m_attributes;

        public RfcPartialAttributeList(int a_size)
        {
            // a_size only presizes the list and does not cap it.
            m_attributes = new List<RfcPartialAttribute>(a_size);
        }

        public void add(RfcPartialAttribute a_attribute)
        {
            m_attributes.Add(a_attribute);
        }

        public int size()
        {
            return m_attributes.Count;
        }

        public RfcPartialAttribute[] toArray()
        {
            return m_attributes.ToArray();
        }

        public bool TryGetValue(object a_key, out IVDValue a_value)
        {
            // A key that is not a string, null included, finds nothing and leaves a_value null.
            string key = a_key as string;
            a_value = key == null ? null : m_attributes.Find(a => string.Compare(a.type, key, true) == 0);
            return a_value != null;
        }

        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            // a_param plays no part in the lookup.
            return TryGetValue(a_key, out a_value);
        }

        /// <summary>
        /// Values of another kind are copied into an attribute named by their column ID.
        /// </summary>
        public void AddValue(IVDValue a_value)
        {
            RfcPartialAttribute attribute = a_value as RfcPartialAttribute;
            if (attribute == null)
            {
                attribute = new RfcPartialAttribute { type = a_value.Column.ID.ToString() };
                for (int i = 0; i < a_value.ValueCount; i++)
                {
                    // Raw values are copied, so byte arrays stay binary and everything else passes
                    // through Normalize again.
                    attribute.AddValue(a_value.GetRawValue(i));
                }
            }
            m_attributes.Add(attribute);
        }

        public override string ToString()
        {
            return string.Join(", ", m_attributes);
        }
    }
}
