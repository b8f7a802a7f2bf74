/*
 * Builds and reads the LDAP sort request control, whose value is a BER-encoded list of sort keys.
 * The key-array constructor encodes each RfcSortKey into a sequence and stores the encoded bytes
 * as the control value. The sequence constructor decodes an existing control value back into
 * RfcSortKey objects through Parse. SortKeyList returns the keys from either path, and stays null
 * when a decoded control carries no value.
 */
using Novell.Directory.Ldap.Asn1;
using System;
using System.Linq;
using System.IO;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251 {
    public class RfcSortControl : RfcControl {
        public static readonly string RequestOID = "1.2.840.113556.1.4.473";
        /// <summary>
        /// Context-specific tag numbers for the optional fields inside a key sequence: 0 marks the
        /// ordering rule and 1 marks the reverse flag. Both encoding and Parse use them.
        /// </summary>
        private static int ORDERING_RULE = 0;
        private static int REVERSE_ORDER = 1;
        private RfcSortKey[] m_sortKeys;


        public RfcSortControl(RfcSortKey a_key, bool a_critical) : this(new RfcSortKey[] { a_key }, a_critical) {
        }

        /// <summary>
        /// The base gets a null value first because the value can only be built once the keys are
        /// encoded. Optional fields are left out when unset, so a key "cn" with no rule and Reverse
        /// false encodes as just the octet string "cn", while reversing it adds a [1] TRUE element.
        /// </summary>
        public RfcSortControl(RfcSortKey[] a_keys, bool a_critical) : base(new RfcLdapOID(RequestOID), new Asn1Boolean(a_critical), (Asn1OctetString)null) {
            m_sortKeys = a_keys;
            Asn1SequenceOf sortKeyList = new Asn1SequenceOf();

            // Throws if a_keys is null, and an empty array yields an empty encoded list.
            for (int i = 0; i < a_keys.Length; i++) {
                Asn1Sequence keySequence = new Asn1Sequence();
                keySequence.add(new Asn1OctetString(a_keys[i].Key));
                if (a_keys[i].MatchRule != null) {
                    keySequence.add(new Asn1Tagged(new Asn1Identifier(Asn1Identifier.CONTEXT, false, ORDERING_RULE), new Asn1OctetString(a_keys[i].MatchRule), false));
                }
                if (a_keys[i].Reverse) {
                    keySequence.add(new Asn1Tagged(new Asn1Identifier(Asn1Identifier.CONTEXT, false, REVERSE_ORDER), new Asn1Boolean(true), false));
                }
                sortKeyList.add(keySequence);
            }
            this.ControlValue = new Asn1OctetString(sortKeyList.getEncoding(new LBEREncoder()));
        }

        public RfcSortControl(Asn1Sequence a_seqObj) : base(a_seqObj) {
            Asn1OctetString controlValue = this.ControlValue;
            if (controlValue != null) {
                var bytes = controlValue.byteValue();
                MemoryStream stream = new MemoryStream(SupportClass.ToByteArray(bytes));
                // The decoder reads exactly the value's byte count from the in-memory stream.
                Asn1SequenceOf sequence = new Asn1SequenceOf(new LBERDecoder(), (Stream)stream, bytes.Length);
                this.m_sortKeys = this.Parse(sequence);
            }
        }

        public RfcSortKey[] SortKeyList {
            get {
                return m_sortKeys;
            }
        }

        private RfcSortKey[] Parse(Asn1SequenceOf a_sequence) {
            if (a_sequence == null) {
                return null;
            }
            Asn1Object[] elements = a_sequence.toArray();
            // The array size is the total number of children across all outer elements, so each
            // child key sequence gets exactly one slot. Elements that are not Asn1Sequence make
            // the cast throw.
            RfcSortKey[] sortKeys = new RfcSortKey[elements.Sum(e => ((Asn1Sequence)e).size())];
            int count = 0;

            for (int i = 0; i < elements.Length; i++) {
                Asn1Object[] keys = ((Asn1Sequence)elements[i]).toArray();
                for (int j = 0; j < keys.Length; j++) {
                    Asn1Sequence keySequence = (Asn1Sequence)keys[j];
                    // A key holds the attribute name plus at most the two optional tagged fields,
                    // so any other size is rejected.
                    if (keySequence.size() < 1 || keySequence.size() > 3) {
                        throw new SystemException("RfcSortControl: sort key " + j.ToString() + " has wrong size: " + keySequence.size().ToString());
                    }
                    bool reverse = false;
                    string matchRule = null;
                    Asn1Object[] parts = keySequence.toArray();
                    string key = ((Asn1OctetString)parts[0]).stringValue();
                    if (parts.Length > 1) {
                        Asn1Tagged orderingTag = parts[1] as Asn1Tagged;
                        // The ordering rule can only sit right after the name, so only parts[1] is
                        // checked for tag 0.
                        if (orderingTag != null && orderingTag.getIdentifier().Tag == ORDERING_RULE) {
                            Asn1OctetString orderingValue = orderingTag.taggedValue() as Asn1OctetString;
                            if (orderingValue != null) {
                                matchRule = orderingValue.stringValue();
                            }
                        }
                    }
                    if (parts.Length > 1) {
                        // The reverse flag is always the last field, so it is found at the last
                        // index whether or not a rule comes before it. It is read as the first
                        // byte of the tagged content, and any nonzero byte means reverse.
                        Asn1Tagged reverseTag = parts[parts.Length - 1] as Asn1Tagged;
                        if (reverseTag != null && reverseTag.getIdentifier().Tag == REVERSE_ORDER) {
                            Asn1OctetString reverseValue = reverseTag.taggedValue() as Asn1OctetString;
                            if (reverseValue != null && reverseValue.byteValue().Length > 0) {
                                reverse = reverseValue.byteValue()[0] != 0;
                            }
                        }
                    }
                    sortKeys[count++] = new RfcSortKey(key, reverse, matchRule);
                }
            }
            return sortKeys;
        }
    }
}
