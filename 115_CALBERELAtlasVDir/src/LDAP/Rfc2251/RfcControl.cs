/*
 * Builds an LDAP control as an ASN.1 sequence whose elements are, in order, the type, the
 * criticality and an optional value. It is built either from these parts or by copying the
 * elements of a decoded sequence, and ControlValue reads and writes the third element.
 */
using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// Control ::= SEQUENCE { controlType LDAPOID, criticality BOOLEAN, controlValue OCTET STRING OPTIONAL }
    /// </summary>
    public class RfcControl : Asn1Sequence
    {
        public RfcControl(RfcLdapOID a_controlType, Asn1Boolean a_criticality, Asn1OctetString a_controlValue)
        {
            add(a_controlType);
            add(a_criticality);
            // Without a value the sequence has two elements, which ControlValue reads as having no
            // value.
            if (a_controlValue != null)
            {
                add(a_controlValue);
            }
        }

        /// <summary>
        /// Takes the elements of a decoded control.
        /// </summary>
        public RfcControl(Asn1Sequence a_seqObj)
        {
            foreach (Asn1Object element in a_seqObj.toArray())
            {
                add(element);
            }
        }

        public Asn1OctetString ControlValue
        {
            get
            {
                // Index 2 holds the value; a third element of another type also gives null.
                return size() > 2 ? get_Renamed(2) as Asn1OctetString : null;
            }
            set
            {
                if (size() > 2)
                {
                    set_Renamed(2, value);
                }
                else
                {
                    // When only the type and criticality are present, add places the value third.
                    add(value);
                }
            }
        }
    }
}
