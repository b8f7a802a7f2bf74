using System;
using System.Text.RegularExpressions;

namespace CALBEREL.Common
{
    /// <summary>
    /// Tells call numbers and SIP uris apart.
    /// </summary>
    public static class CnoServices
    {
        private static readonly Regex s_number = new Regex(@"^(tel:)?\+?[0-9 ()./-]*[0-9][0-9 ()./-]*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A call number: an optional "tel:" and '+', then digits with spaces, brackets, dots,
        /// slashes or dashes between them, e.g. "+49 (711) 123-4".
        /// </summary>
        public static bool IsNumber(string a_text)
        {
            return !string.IsNullOrWhiteSpace(a_text) && s_number.IsMatch(a_text.Trim());
        }

        public static bool IsSipURI(string a_uri)
        {
            return a_uri != null && a_uri.StartsWith("sip:", StringComparison.OrdinalIgnoreCase);
        }
    }
}
