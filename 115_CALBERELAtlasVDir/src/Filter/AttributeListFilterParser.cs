/*
 * Collects the attribute names that an LDAP filter refers to. It does this by passing itself to
 * BasicFilter.Create as the IFilterGenerator callback. Boolean block callbacks do nothing, and
 * every comparison callback passes its attribute name to AddAttribute, which drops empty names and
 * a fixed set of pseudo-attributes and removes duplicates. Extensible matches that carry a phone
 * or full-text rule id but no attribute name are expanded into column ids read from the mapping.
 * The result list is an instance field that each GetAttributeList call clears and returns, so one
 * instance should not serve overlapping calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Filter
{
    public class AttributeListFilterParser: IFilterGenerator
    {
        /// <summary>
        /// Filled during one traversal; GetAttributeList returns this same list object, so a caller
        /// holding it sees it cleared and refilled by the next call.
        /// </summary>
        private List<string> m_attributeList = new List<string>();

        /// <summary>
        /// Read only when a phone or full-text extensible match has no attribute name; if it is
        /// null, those expansions add nothing.
        /// </summary>
        private VDMapping m_mapping;

        #region Constructor

        public AttributeListFilterParser(VDMapping a_mapping)
        {
            this.m_mapping = a_mapping;
        }

        #endregion

        #region extract attributes

        /// <summary>
        /// Example: for (&amp;(cn=a)(|(sn=b)(cn=c))) the list ends up holding "cn" and "sn" once
        /// each, in the order the walker reports them, because AddAttribute skips repeats.
        /// </summary>
        public List<string> GetAttributeList(RfcFilter a_rfcFilter)
        {
            m_attributeList.Clear();
            BasicFilter.Create(a_rfcFilter, this);
            return m_attributeList;
        }  

        /// <summary>
        /// Nesting and negation do not change which attributes are referenced, so every block
        /// callback only returns true.
        /// </summary>
        public bool OpenAnd()
        {
            return true;
        }

        public bool AddAnd()
        {
            return true;
        }

        public bool CloseAnd()
        {
            return true;
        }

        public bool OpenOr()
        {
            return true;
        }

        public bool AddOr()
        {
            return true;
        }

        public bool CloseOr()
        {
            return true;
        }

        public bool OpenNot()
        {
            return true;
        }

        public bool CloseNot()
        {
            return true;
        }

        /// <summary>
        /// Values are ignored by all comparison callbacks; only the attribute name matters for the
        /// list.
        /// </summary>
        public bool AddEqual(string a_attrName, string a_attrValue)
        {
            return AddAttribute(a_attrName);
        }

        public bool AddGreaterOrEqual(string a_attrName, string a_attrValue)
        {
            return AddAttribute(a_attrName);
        }

        public bool AddLessOrEqual(string a_attrName, string a_attrValue)
        {
            return AddAttribute(a_attrName);
        }

        public bool AddPresent(string a_attrName)
        {
            return AddAttribute(a_attrName);
        }

        public bool AddApproximate(string a_attrName, string a_attrValue)
        {
            return AddAttribute(a_attrName);
        }

        /// <summary>
        /// The substring pieces are irrelevant here; only the attribute name is recorded.
        /// </summary>
        public bool AddSubstring(string a_attrName, string a_initial, ArrayList a_middle, string a_final)
        {
            return AddAttribute(a_attrName);
        }

        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            switch (a_matchingRuleId)
            {
                // This rule id is routed to phone/fax column expansion, the same id
                // DenormalizedEntryFilterGenerator turns into a phone-number search.
                case "1.3.6.1.4.1.453.33.333":
                    AddPhoneNumberAttributes(a_attrName);
                    break;

                // This rule id expands to every mapped source column, mirroring the full-text
                // search built by DenormalizedEntryFilterGenerator.
                case "1.3.6.1.4.1.453.33.334":
                    AddFullTextAttributes(a_attrName);
                    break;

                // Same rule id that VDSearchModifierFilterHelper.CreateSearchModifierFilter uses
                // for modifier filters.
                case "1.3.6.1.4.1.453.33.335":
                    //do nothing, as the search modifiers refer to the entire result, not to any specific attributes
                    break;

                // Any other rule id is treated like a plain comparison on the named attribute; the
                // DN flag is ignored.
                default:
                    AddAttribute(a_attrName);
                    break;
            }
            return true;
        }

        #region private helper methods

        /// <summary>
        /// Returns true in every branch. The pseudo-attribute checks are case-insensitive, but the
        /// duplicate check below is not, so "cn" followed by "CN" yields two entries.
        /// </summary>
        private bool AddAttribute(string a_attrName)
        {
            if (String.IsNullOrEmpty(a_attrName))
            {
                return true;
            }

            // These names are not real columns; DenormalizedEntryFilterGenerator.AddExpression
            // turns the same names into a constant true condition.
            if (String.Compare(a_attrName, "adapter", true) == 0)
            {
                return true;
            }
            if (String.Compare(a_attrName, "vdir", true) == 0)
            {
                return true;
            }
            if (String.Compare(a_attrName, "distinguishedName", true) == 0)
            {
                return true;
            }
            if (String.Compare(a_attrName, "adapterClassification", true) == 0)
            {
                return true;
            }
            if (String.Compare(a_attrName, "objectClass", true) == 0)
            {
                return true;
            }

            // List.Contains uses ordinal string equality and a linear scan.
            if (!m_attributeList.Contains(a_attrName))
            {
                m_attributeList.Add(a_attrName);
            }
            return true;
        }

        /// <summary>
        /// With a named attribute this behaves like a plain comparison. Otherwise it scans every
        /// mapping entry's Source columns and adds the ID text of each VDConfigSchemaAttribute
        /// typed Phone or Fax. These IDs are added directly and bypass AddAttribute's pseudo-name
        /// filter.
        /// </summary>
        private void AddPhoneNumberAttributes(string a_attrName)
        {
            if (!String.IsNullOrEmpty(a_attrName))
            {
                AddAttribute(a_attrName);
                return;
            }
            if (m_mapping != null)
            {
                // The enumerator is disposable, so the using block releases it even if iteration
                // throws.
                using (IVDMappingEnumerator l_mappingEnumerator = m_mapping.GetEnumerator())
                {
                    while (l_mappingEnumerator.MoveNext())
                    {
                        foreach (IVDColumn l_sourceColumn in l_mappingEnumerator.Current.Source)
                        {
                            VDConfigSchemaAttribute l_schemaAttribute = l_sourceColumn as VDConfigSchemaAttribute;
                            if (l_schemaAttribute != null)
                            {
                                if (l_schemaAttribute.AttributeType == AttributeType.Phone ||
                                    l_schemaAttribute.AttributeType == AttributeType.Fax)
                                {
                                    if (!m_attributeList.Contains(l_schemaAttribute.ID.ToString()))
                                    {
                                        m_attributeList.Add(l_schemaAttribute.ID.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the phone variant, every source column of every mapping entry is added, without
        /// any type check, when no attribute name is given.
        /// </summary>
        private void AddFullTextAttributes(string a_attrName)
        {
            if (!String.IsNullOrEmpty(a_attrName))
            {
                AddAttribute(a_attrName);
                return;
            }
            if (m_mapping != null)
            {
                using (IVDMappingEnumerator l_mappingEnumerator = m_mapping.GetEnumerator())
                {
                    while (l_mappingEnumerator.MoveNext())
                    {
                        foreach (IVDColumn l_column in l_mappingEnumerator.Current.Source)
                        {
                            if (!m_attributeList.Contains(l_column.ID.ToString()))
                            {
                                m_attributeList.Add(l_column.ID.ToString());
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
