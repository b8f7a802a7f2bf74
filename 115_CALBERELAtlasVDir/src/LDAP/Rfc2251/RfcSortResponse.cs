/*
 * Represents the sort result control a server returns: a sequence whose first element is an
 * enumerated result code and whose optional second element names the attribute that caused a
 * failure. One constructor decodes received bytes into ResultCode and FailedAttribute. The other
 * encodes a given result code as a non-critical control value.
 */
using Novell.Directory.Ldap.Asn1;
using System.IO;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251 {
    public class RfcSortResponse : RfcControl {
        /// <summary>
        /// The result codes a sort response can carry.
        /// </summary>
        public const int Success = 0;
        public const int OperationsError = 1;
        public const int TimeLimitExceeded = 3;
        public const int StrongAuthRequired = 8;
        public const int AdminLimitExceeded = 11;
        public const int NoSuchAttribute = 16;
        public const int InappropriateMatching = 18;
        public const int InsufficientAccessRights = 50;
        public const int Busy = 51;
        public const int UnwillingToPerform = 53;
        public const int Other = 80;
        public static string ResponseOID = "1.2.840.113556.1.4.474";
        private string m_failedAttribute;
        private int m_resultCode;


        public RfcSortResponse(string a_oid, bool a_critical, sbyte[] a_values) : base(new RfcLdapOID(a_oid), new Asn1Boolean(a_critical), new Asn1OctetString(a_values)) {
            Asn1Object decoded = new LBERDecoder().decode(a_values);
            // Any top-level element other than a sequence is rejected with an IOException.
            if (!(decoded is Asn1Sequence)) {
                throw new IOException("Decoding error");
            }
            Asn1Object resultObject = ((Asn1Structured)((Asn1Sequence)decoded)).get_Renamed(0);
            // When the first element is not enumerated, m_resultCode keeps its default of 0, which
            // equals Success.
            if (resultObject is Asn1Enumerated) {
                m_resultCode = ((Asn1Enumerated)resultObject).intValue();
            }
            // The failed attribute is optional. FailedAttribute stays null when it is absent or is
            // not an octet string.
            if (((Asn1Structured)((Asn1Sequence)decoded)).size() > 1) {
                Asn1Object attributeObject = ((Asn1Structured)((Asn1Sequence)decoded)).get_Renamed(1);
                if (attributeObject is Asn1OctetString) {
                    m_failedAttribute = ((Asn1OctetString)attributeObject).stringValue();
                }
            }
        }

        public RfcSortResponse(int a_sortResult) : base(new RfcLdapOID(ResponseOID), new Asn1Boolean(false), null) {
            // Only the result code is encoded, with no failed attribute.
            Asn1Sequence sequence = new Asn1Sequence();
            sequence.add(new Asn1Enumerated(a_sortResult));
            base.ControlValue = new Asn1OctetString(sequence.getEncoding(new LBEREncoder()));
        }

        public virtual string FailedAttribute {
            get {
                return this.m_failedAttribute;
            } 
        }

        public virtual int ResultCode {
            get {
                return this.m_resultCode;
            }
        }
    }
}
