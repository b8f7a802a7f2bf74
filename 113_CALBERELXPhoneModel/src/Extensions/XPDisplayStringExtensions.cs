/*
 * Escapes the angle brackets of script, form and img tags, and of any tag that has an on-prefixed
 * attribute assignment, as &lt; and &gt;. The tag text stays in the string but no longer forms
 * that tag.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model.Converter;

namespace CALBEREL.XPhone.Model.Extensions
{
    public static class XPDisplayStringExtensions
    {
        private static readonly Dictionary<Regex, string>
            s_regexReplacements = new Dictionary<Regex, string>
            {
                {new Regex(@"(?is)<(script)(.*?)>"), @"&lt;$1$2&gt;"},
                {new Regex(@"(?is)<(form)(.*?)>"), @"&lt;$1$2&gt;"},
                {new Regex(@"(?i)</(script)\s*>"), @"&lt;/$1&gt;"},
                {new Regex(@"(?i)</(form)\s*>"), @"&lt;/$1&gt;"},
                {new Regex(@"(?is)<(img)(.*?)>"), @"&lt;$1$2&gt;"},
                {new Regex(@"(?is)<([a-z][^\s/>]*)([\s/][^>]*\bon[a-z]+\s*=[^>]*)>"), @"&lt;$1$2&gt;"}
            };

        public static string Sanitize(this string a_input)
        {
            if (string.IsNullOrEmpty(a_input))
            {
                return a_input;
            }

            var output = a_input;
            foreach (var item in s_regexReplacements)
            {
                var regex = item.Key;
                // Each pattern is applied again until it stops matching, because one Replace pass
                // handles only matches that do not overlap. Null or empty input has already
                // returned unchanged.
                while (regex.IsMatch(output))
                {
                    output = regex.Replace(output, item.Value);
                }
            }

            return output;
        }
    }

}
