/*
 * Pairs an entry's DN with its attribute list and forwards every record call to that list, so
 * lookups match attribute names while ignoring case. Comparison uses the GetPriority extension,
 * which lets List.Sort order the entries.
 */
using System;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// SearchResultEntry ::= [APPLICATION 4] SEQUENCE { objectName LDAPDN, attributes PartialAttributeList },
    /// read as a record of its attributes. Entries sort by their priority attribute, the best (lowest) first.
    /// </summary>
    public class RfcSearchResultEntry : IVDRecord, IComparable<RfcSearchResultEntry>
    {
        public RfcSearchResultEntry(RfcLdapDN a_objectName) : this(a_objectName, new RfcPartialAttributeList(0))
        {
        }

        public RfcSearchResultEntry(RfcLdapDN a_objectName, RfcPartialAttributeList a_attributes)
        {
            objectName = a_objectName;
            // A null list is replaced by an empty one, so lookups and AddValue never meet null
            // here.
            attributes = a_attributes ?? new RfcPartialAttributeList(0);
        }

        public RfcLdapDN objectName { get; set; }

        public RfcPartialAttributeList attributes { get; set; }

        public bool TryGetValue(object a_key, out IVDValue a_value)
        {
            return attributes.TryGetValue(a_key, out a_value);
        }

        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            // a_param is dropped, so both overloads perform the same lookup.
            return attributes.TryGetValue(a_key, out a_value);
        }

        public void AddValue(IVDValue a_value)
        {
            attributes.AddValue(a_value);
        }

        public int CompareTo(RfcSearchResultEntry a_other)
        {
            return this.GetPriority().CompareTo(a_other.GetPriority());
        }

        public override string ToString()
        {
            // objectName must be set, because a null name throws here.
            return objectName.stringValue() + ": " + attributes;
        }
    }
}
