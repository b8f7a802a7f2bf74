/*
 * Translates a query tree into an RFC 2251 search filter by appending to one shared RfcFilter as
 * each node is visited. Attributes go through the column translator and then the VDMapping, and
 * the first source column ID of the mapping entry becomes the filter attribute; a node whose
 * attribute cannot be mapped adds nothing. AND, OR and NOT nodes open a nested filter, visit their
 * operands recursively and close it, so start and end calls pair up. Strict greater and less
 * become negated less-or-equal and greater-or-equal, and phone, full-text and address nodes become
 * extensible matches, each with a fixed rule id.
 */
using System;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using Query;
    using LDAP.Rfc2251;
    using Telephony;

    class RfcATVisitor : IATQueryVisitor
    {
        /// <summary>
        /// The caller keeps a_filter and reads the finished filter from it after visiting the root
        /// query; every visit method appends to it in call order.
        /// </summary>
        public RfcATVisitor(RfcFilter a_filter,
                            Func<string, string> a_columnTranslator,
                            IATQueryElement a_query,
                            ATGuid a_dialParamGuid,
                            Mapping.VDMapping a_mapping)
        {
            m_filter       = a_filter;
            m_dialParamGuid = a_dialParamGuid;
            m_mapping      = a_mapping;
            m_columnTranslator = a_columnTranslator;
        }

        /// <summary>
        /// Two steps: the translator turns the query attribute into a mapping key, and the mapping
        /// entry for that key yields its first source column ID. Null comes back when the
        /// translator gives null, no entry exists or the entry has no source columns; for example,
        /// if the translator turns "A" into "B" and B's first source column has ID "C", the filter
        /// uses "C".
        /// </summary>
        private string GetSourceAttribute(string a_destinationAttribute)
        {
            string searchAttribute = m_columnTranslator(a_destinationAttribute);

            if (searchAttribute == null)
            {
                return null;
            }

            Mapping.VDMappingEntry mappingEntry;
            // The Length check keeps Source[0] from being read on an empty array.
            if (!m_mapping.TryGetMappingEntry(searchAttribute, out mappingEntry) || mappingEntry.Source.Length == 0)
            {
                return null;
            }

            return (string)mappingEntry.Source[0].ID;
        }

        public void VisitATQuery(ATQuery a_query)
        {
            // A query without a filter becomes a presence test on objectClass, so the filter is
            // never left empty.
            if (a_query.Filter == null)
                m_filter.addPresent("objectClass");
            else
                a_query.Filter.ReceiveVisitor(this);
        }

        public void VisitATQueryOrderElement(ATQueryOrderElement a_query)
        {
            throw new NotImplementedException();
        }

        public void VisitATQueryElementEqual(ATQueryElementEqual a_equal)
        {
            string attributeName = GetSourceAttribute(a_equal.Attribute);
            // Same rule in every comparison below: an unmapped attribute returns early and the
            // node adds nothing.
            if (String.IsNullOrEmpty(attributeName))
                return;

            // The value is turned into text with ToString and then into the signed byte array the
            // assertion takes.
            m_filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_EQUALITY, attributeName, SupportClass.ToSByteArray(a_equal.Value.ToString()));
        }

        public void VisitATQueryElementUnequal(ATQueryElementUnequal a_unequal)
        {
            string attributeName = GetSourceAttribute(a_unequal.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            // Not-equal has no direct assertion, so it is an equality assertion bracketed by a NOT
            // start and end.
            m_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
            m_filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_EQUALITY, attributeName, SupportClass.ToSByteArray(a_unequal.Value.ToString()));
            m_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
        }

        public void VisitATQueryElementGreaterOrEqual(ATQueryElementGreaterOrEqual a_greaterOrEqual)
        {
            string attributeName = GetSourceAttribute(a_greaterOrEqual.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            m_filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_GE, attributeName, SupportClass.ToSByteArray(a_greaterOrEqual.Value.ToString()));
        }

        public void VisitATQueryElementGreater(ATQueryElementGreater a_greater)
        {
            string attributeName = GetSourceAttribute(a_greater.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            // Strict greater is the negation of less-or-equal: for value 5, an entry with 6 passes
            // and one with 5 fails.
            m_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
            m_filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_LE, attributeName, SupportClass.ToSByteArray(a_greater.Value.ToString()));
            m_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
        }

        public void VisitATQueryElementLessOrEqual(ATQueryElementLessOrEqual a_lessOrEqual)
        {
            string attributeName = GetSourceAttribute(a_lessOrEqual.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            m_filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_LE, attributeName, SupportClass.ToSByteArray(a_lessOrEqual.Value.ToString()));
        }

        public void VisitATQueryElementLess(ATQueryElementLess a_less)
        {
            string attributeName = GetSourceAttribute(a_less.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            // Strict less is the negation of greater-or-equal: for value 5, 4 passes and 5 fails.
            m_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
            m_filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_GE, attributeName, SupportClass.ToSByteArray(a_less.Value.ToString()));
            m_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
        }

        public void VisitATQueryElementPresent(ATQueryElementPresent a_present)
        {
            string attributeName = GetSourceAttribute(a_present.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            m_filter.addPresent(attributeName);
        }

        public void VisitATQueryElementSubstring(ATQueryElementSubstring a_substring)
        {
            string attributeName = GetSourceAttribute(a_substring.Attribute);
            if (String.IsNullOrEmpty(attributeName))
                return;

            // Initial and Final are added only when non-empty, while every Middle element is added
            // as an Any part in order; Initial "ab", Middle ["c"] and Final "d" give attr=ab*c*d.
            m_filter.startSubstrings(attributeName);

            if(!String.IsNullOrEmpty(a_substring.Initial))
                m_filter.addSubstring(RfcFilter.SubstringType.Initial, SupportClass.ToSByteArray(a_substring.Initial));
            if (a_substring.Middle != null)
                foreach (string stringElement in a_substring.Middle)
                    m_filter.addSubstring(RfcFilter.SubstringType.Any, SupportClass.ToSByteArray(stringElement));
            if (!String.IsNullOrEmpty(a_substring.Final))
                m_filter.addSubstring(RfcFilter.SubstringType.Final, SupportClass.ToSByteArray(a_substring.Final));

            m_filter.endSubstrings();
        }

        public void VisitATQueryElementHasDocumentReference(ATQueryElementHasDocumentReference a_docRef)
        {
            throw new NotImplementedException();
        }

        public void VisitATQueryElementHasOwnDocumentReference(ATQueryElementHasOwnDocumentReference a_docRef)
        {
            throw new NotImplementedException();
        }

        public void VisitATQueryElementAnd(ATQueryElementAnd a_and)
        {
            m_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
            // Each operand is visited inside the bracket, so its assertions become children of
            // this AND; an operand dropped for an unmapped attribute leaves fewer children.
            foreach (IATQueryElement element in a_and.Operands)
            {
                element.ReceiveVisitor(this);
            }
            m_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
        }

        public void VisitATQueryElementOr(ATQueryElementOr a_or)
        {
            m_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_OR);
            // Same as AND, with the operands becoming children of the OR.
            foreach (IATQueryElement element in a_or.Operands)
            {
                element.ReceiveVisitor(this);
            }
            m_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_OR);
        }

        public void VisitATQueryElementNot(ATQueryElementNot a_not)
        {
            m_filter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
            // The single operand is visited between start and end, so everything it appends is
            // negated.
            a_not.Operand.ReceiveVisitor(this);
            m_filter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
        }

        public void VisitATQueryElementFullTextSearch(ATQueryElementFullTextSearch a_fullTextSearch)
        {
            string attributeName = null;
            // Without an attribute the match is added with a null attribute name; with an
            // attribute that cannot be mapped the whole node is dropped.
            if(!string.IsNullOrEmpty(a_fullTextSearch.Attribute))
 	        {
 	           attributeName = GetSourceAttribute(a_fullTextSearch.Attribute);
 	           if(String.IsNullOrEmpty(attributeName))
 	              return;
 	        }
            
            m_filter.addExtensibleMatch("1.3.6.1.4.1.453.33.334", 
                                        attributeName, 
                                        a_fullTextSearch.Value.ToString(), 
                                        false);
        }

        public void VisitATQueryElementPhoneNumber(ATQueryElementPhoneNumber a_phoneNumber)
        {
            // The number may arrive as an ATTCallNumber or as a string, which is parsed into one;
            // any other type drops the node.
            ATTCallNumber callNumber = a_phoneNumber.PhoneNumber as ATTCallNumber;

            if( callNumber == null )
            {
                // PhoneNumber must be CNO
                string number = a_phoneNumber.PhoneNumber as string;
                if (number == null)
                    return;
                callNumber = new ATTCallNumber(number);
            }

            string numberToCompare = null;

            // Search for CNO first, cause a CNO is better to match with external callnumbers
            if (callNumber.HasValidCnoService)
            {
                try
                {
                    numberToCompare = callNumber.GetCallNumber(enumCallNumberFormat.CNFMT_CANONICAL);
                }
                catch (Exception)
                {
                    // If conversion fails, fall back to the normalized call number
                    numberToCompare = null;
                }
            }

            // Was there an error or no CNO at all ?
            if (numberToCompare == null)
            {
                // Get the normalized CallNumber
                numberToCompare = callNumber.GetCallNumber();
                // An empty dial guid keeps the normalized number as is; otherwise
                // Cno2International converts it using that guid.
                if (!m_dialParamGuid.IsEmptyGuid)
                {
                    numberToCompare = VDTelephonyServices.Cno2International(m_dialParamGuid, numberToCompare);
                }
            }

            string attributeName = null;
            // The number is computed before the attribute check, so a node later dropped for an
            // unmapped attribute has already gone through the conversion.
            if( !string.IsNullOrEmpty(a_phoneNumber.Attribute))
            {
                attributeName = GetSourceAttribute(a_phoneNumber.Attribute);
                if(String.IsNullOrEmpty(attributeName))
                    return;
            }

            m_filter.addExtensibleMatch("1.3.6.1.4.1.453.33.333",
                                        attributeName,
                                        numberToCompare,
                                        false);
        }

        /// <summary>
        /// Shared by the four address kinds: an ATUri becomes UserName@Host (user "u" and host "h"
        /// give "u@h") and any other value its ToString text; the attribute rules match the
        /// full-text case.
        /// </summary>
        private void VisitUriElement(string a_attribute,
                                     object a_value,
                                     string a_ruleId)
        {
            string attributeName = null;
            
            string uri;
            if (a_value is ATUri)
            {
                ATUri atUri = (ATUri)a_value;

                uri = atUri.UserName + "@" + atUri.Host;
            }
            else
            {
                uri = a_value.ToString();
            }
            

            if(!string.IsNullOrEmpty(a_attribute))
            {
                attributeName = GetSourceAttribute(a_attribute);
                if(String.IsNullOrEmpty(attributeName))
                    return;
            }

            // The rule OID comes from the caller, so each of the four address kinds uses its
            // own extensible match rule.
            m_filter.addExtensibleMatch(a_ruleId,
                                        attributeName,
                                        uri,
                                        false);
        }

        public void VisitATQueryElementSipAddress(ATQueryElementSipAddress a_sipAddress)
        {
            VisitUriElement(a_sipAddress.Attribute,
                            a_sipAddress.SipAddress,
                            "1.3.6.1.4.1.453.33.338");
        }

        public void VisitATQueryElementXmppAddress(ATQueryElementXmppAddress a_xmppAddress)
        {
            VisitUriElement(a_xmppAddress.Attribute,
                            a_xmppAddress.XmppAddress,
                            "1.3.6.1.4.1.453.33.337");
        }

        public void VisitATQueryElementEmailAddress(ATQueryElementEmailAddress a_emailAddress)
        {
            VisitUriElement(a_emailAddress.Attribute,
                            a_emailAddress.EmailAddress,
                            "1.3.6.1.4.1.453.33.339");
        }

        public void VisitATQueryElementImAddress(ATQueryElementImAddress a_imAddress)
        {
            VisitUriElement(a_imAddress.Attribute,
                            a_imAddress.ImAddress,
                            "1.3.6.1.4.1.453.33.340");
        }

        /// <summary>
        /// Shared output of the whole visit; the same instance receives every nested start,
        /// assertion and end.
        /// </summary>
        private readonly RfcFilter m_filter;
        private readonly Mapping.VDMapping m_mapping;
        /// <summary>
        /// Maps a query attribute to the key used in m_mapping; a null return makes
        /// GetSourceAttribute drop the attribute.
        /// </summary>
        private Func<string, string> m_columnTranslator;

        /// <summary>
        /// The constructor always replaces this initializer; an empty guid turns off the
        /// international conversion of phone numbers.
        /// </summary>
        private ATGuid m_dialParamGuid = ATGuid.EmptyGuid();
    }
}
