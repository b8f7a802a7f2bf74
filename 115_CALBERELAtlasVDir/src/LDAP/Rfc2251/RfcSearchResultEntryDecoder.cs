/*
 * Turns one BER-encoded entry into an RfcSearchResultEntry with the LBER decoder. The outer
 * application tag is unwrapped when present. Element 0 then gives the DN and element 1 gives the
 * attribute list, and each value is tested separately. Close drops the decoder, so Decode throws
 * if it is called after Close.
 */
using System.IO;
using System.Text;
using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// Reads a search result entry from its BER encoding: [APPLICATION 4] SEQUENCE { objectName,
    /// SEQUENCE OF SEQUENCE { type, SET OF value } }. A value that is valid UTF-8 becomes text, any other
    /// stays binary (byte[]).
    /// </summary>
    public class RfcSearchResultEntryDecoder
    {
        /// <summary>
        /// Throws on invalid bytes instead of substituting characters, and that exception is what
        /// lets Decode tell text from binary.
        /// </summary>
        private static readonly Encoding s_strictUtf8 = new UTF8Encoding(false, true);
        private LBERDecoder m_decoder = new LBERDecoder();

        public RfcSearchResultEntry Decode(byte[] a_encoding)
        {
            Asn1Object decoded = m_decoder.decode(new MemoryStream(a_encoding));
            Asn1Tagged tagged = decoded as Asn1Tagged;
            // Any other shape, such as a tag around something that is not a sequence, throws
            // InvalidCastException.
            Asn1Sequence entry = (Asn1Sequence)(tagged != null ? tagged.taggedValue() : decoded);

            var attributes = new RfcPartialAttributeList(0);
            foreach (Asn1Object element in ((Asn1Structured)entry.get_Renamed(1)).toArray())
            {
                Asn1Sequence attribute = (Asn1Sequence)element;
                var partialAttribute = new RfcPartialAttribute { type = ((Asn1OctetString)attribute.get_Renamed(0)).stringValue() };
                foreach (Asn1Object value in ((Asn1Structured)attribute.get_Renamed(1)).toArray())
                {
                    byte[] bytes = SupportClass.ToByteArray(((Asn1OctetString)value).byteValue());
                    try
                    {
                        // The bytes 0x41 0x42 become the text "AB". A lone 0xFF is invalid UTF-8,
                        // so it is kept as a one-byte array.
                        partialAttribute.AddValue(s_strictUtf8.GetString(bytes));
                    }
                    catch (DecoderFallbackException)
                    {
                        partialAttribute.AddValue(bytes);
                    }
                }
                attributes.add(partialAttribute);
            }
            return new RfcSearchResultEntry(new RfcLdapDN(((Asn1OctetString)entry.get_Renamed(0)).stringValue()), attributes);
        }

        public void Close()
        {
            m_decoder = null;
        }
    }
}
