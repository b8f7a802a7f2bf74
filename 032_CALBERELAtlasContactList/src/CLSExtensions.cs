using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.ContactList
{
    /// <summary>
    /// Matching of cached contacts for the local searches of the contact list.
    /// </summary>
    internal static class CLSExtensions
    {
        /// <summary>
        /// Words of a full text search. A contact matches when every word is contained (ignoring case)
        /// in one of its searched fields; an empty text matches every contact.
        /// </summary>
        internal class FulltextFilter
        {
            public FulltextFilter(string a_text)
            {
                Words = (a_text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            }

            public string[] Words { get; private set; }
        }

        /// <summary>
        /// Without search fields the indexed fields of the schema are searched.
        /// </summary>
        internal static bool MatchFullText(this CLSContact a_contact, FulltextFilter a_filter, IEnumerable<string> a_searchFields)
        {
            var fields = a_searchFields != null ? a_contact.GetData(a_searchFields) : a_contact.Data.Where(a_field => VDCFields.GetAttribute(a_field.Name)?.IsIndexed == true);
            var values = fields.Select(a_field => a_field.GetValueOrDefault() ?? string.Empty).ToList();
            return a_filter.Words.All(a_word => values.Any(a_value => a_value.IndexOf(a_word, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        /// <summary>
        /// The DN is compared with the original DN (origin reference) and with the contact's own DN.
        /// </summary>
        internal static bool MatchDN(this CLSContact a_contact, string a_distinguishedName)
        {
            return !string.IsNullOrEmpty(a_distinguishedName)
                   && (string.Equals(a_contact.OriginalDistinguishedName, a_distinguishedName, StringComparison.OrdinalIgnoreCase)
                       || string.Equals(a_contact.DistinguishedName.GetValueOrDefault(), a_distinguishedName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// With search fields only the e-mail fields among them are compared.
        /// </summary>
        internal static bool MatchEmail(this CLSContact a_contact, string a_address, IEnumerable<string> a_searchFields)
        {
            return MatchAddress(a_contact, a_address, a_searchFields == null ? VDCFields.EMailFieldNames : VDCFields.EMailFieldNames.Intersect(a_searchFields));
        }

        internal static bool MatchXMPP(this CLSContact a_contact, string a_address)
        {
            return MatchAddress(a_contact, a_address, new[] { VDCFields.xmppAccount, VDCFields.xmppAddress });
        }

        internal static bool MatchSIP(this CLSContact a_contact, string a_address)
        {
            return MatchAddress(a_contact, a_address, new[] { VDCFields.sipAddress });
        }

        internal static bool MatchIM(this CLSContact a_contact, string a_address)
        {
            return MatchAddress(a_contact, a_address, new[] { VDCFields.imAddress });
        }

        private static bool MatchAddress(CLSContact a_contact, string a_address, IEnumerable<string> a_fieldNames)
        {
            return !string.IsNullOrEmpty(a_address)
                   && a_fieldNames.Any(a_name => string.Equals(a_contact.GetData(a_name).TryGetValueOrDefault((ATUri)null)?.Value, a_address, StringComparison.OrdinalIgnoreCase));
        }
    }
}
