/*
 * Presents an LDAP SearchResultEntry as an IVDRecord that can also carry extra values and hide
 * attributes. TryGetValue looks in the hidden list first, then in the extra values, then in the
 * entry's attributes. AddValue appends to an attribute the entry already has, or otherwise stores
 * the value as an extra. Setting ResultEntry discards both the extra values and the hidden keys.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public class VDSearchResultEntryWrapper : IVDRecord
    {
        private SearchResultEntry m_resultEntry;
        private Dictionary<object, IVDValue> m_additionalValues = new Dictionary<object, IVDValue>();
        /// <summary>
        /// Keys are compared with object.Equals, so string keys match case-sensitively.
        /// </summary>
        private List<object> m_valuesToHide = new List<object>();

        public VDSearchResultEntryWrapper()
        {
        }

        public VDSearchResultEntryWrapper(SearchResultEntry a_resultEntry)
        {
            this.m_resultEntry = a_resultEntry;
        }

        /// <summary>
        /// Getter und Setter für <see cref="System.DirectoryServices.Protocols.SearchResultEntry"/>-Objekt.
        /// Beim Setzen werden die zusätzlichen und die ausgeblendeten Werte verworfen.
        /// </summary>

        public SearchResultEntry ResultEntry
        {
            get { return m_resultEntry; }
            set
            {
                m_additionalValues.Clear();
                m_valuesToHide.Clear();
                m_resultEntry = value;
            }
        }

        public void HideValue(object a_valueKey)
        {
            if (a_valueKey == null)
            {
                return;
            }

            m_valuesToHide.Add(a_valueKey);
        }

        public bool TryGetValue(object a_key, out IVDValue a_value)
        {
            a_value = null;
            try
            {
                var key = a_key as string;

                // Non-string and empty keys are never found, and a hidden key takes precedence
                // over both extra values and entry attributes.
                if (string.IsNullOrEmpty(key) || m_valuesToHide.Contains(key))
                {
                    return false;
                }

                // An extra value takes precedence over an entry attribute with the same key.
                if (m_additionalValues.ContainsKey(key))
                {
                    a_value = m_additionalValues[key];
                    return true;
                }

                if (!ResultEntry.Attributes.Contains(key))
                {
                    return false;
                }

                // The column is named after the requested key and wraps the entry's
                // DirectoryAttribute.
                IVDColumn column = new VDColumn(key);
                var attrNameToLoad = ResultEntry.Attributes[key];
                a_value = new VDDirectoryAttributeValue(column, attrNameToLoad);
                return true;
            }
            catch (Exception)
            {
                // This also covers a null ResultEntry, which makes the attribute lookup throw.
                return false;
            }
        }

        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            // The extra parameter is ignored.
            return TryGetValue(a_key, out a_value);
        }

        public void AddValue(IVDValue a_value)
        {
            var key = a_value.Column.ID.ToString();

            // Wenn der Wert nicht vorhanden ist, dann als zusätzlichen Wert
            // im VDResultWrapper speichern.
            if (!ResultEntry.Attributes.Contains(key))
            {
                // Overwrites any earlier extra value stored under the same key.
                m_additionalValues[key] = a_value;
                return;
            }

            // Wert zum vorhandenen Attribut hinzufügen
            for (int i = 0; i < a_value.ValueCount; ++i)
            {
                // Each value is added as a string and changes the SearchResultEntry itself. Unlike
                // TryGetValue, this method does not catch a null ResultEntry.
                ResultEntry.Attributes[key].Add(a_value.GetStringValue(i));
            }
        }
    }
}
