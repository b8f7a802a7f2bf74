/*
 * Converts text emoticons to emoji symbols and maps each symbol back to its text forms. The static
 * constructor fills four tables in order, merges them into one dictionary, records the longest key
 * and builds a lookup from each symbol to every key that produces it. ReplaceTextWithEmoticons
 * first tries the whole text as a single key. It then runs the tables over the text one after
 * another, each behind a quick character check. ReplaceEmoticonInText does each substitution,
 * bounded by spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model.Extensions
{
    public static class XPEmoticonsTextExtension
    {
        /// <summary>
        /// Each table is applied as its own pass. The first runs only when the text contains ":-",
        /// the second when it contains ':' and the third when it contains ')'. Every key in these
        /// three tables contains its guard, so a guard never skips a possible match.
        /// </summary>
        private static readonly Dictionary<string, string> s_smileysFirstAttempt;
        private static readonly Dictionary<string, string> s_smileysSecondAttempt;
        private static readonly Dictionary<string, string> s_smileysThirdAttempt;
        private static readonly Dictionary<string, string> s_smileysFourthAttempt;
        private static readonly Dictionary<string, string> s_allSmileys;
        private static readonly ILookup<string, string> s_allSmileysByUnicode;
        private static int s_maxSmileyLength;

        static XPEmoticonsTextExtension()
        {
            s_smileysFirstAttempt = new Dictionary<string, string>
            {
                {":-)", "🙂"},
                {":-D", "😃"},
                {":-P", "😛"},
                {":-p", "😛"},
                {":-|", "😐"},
                {":-I", "😐"},
                {":-/", "😪"},
                {":-(", "😞"},
                {":-<", "😢"},
                {":-<<", "😢"},
                {":-@", "😠"},
                {@":-\", "😏"},
                {":-+", "😶"},
                {":-#", "😶"},
                {":-o", "😲"},
                {":-(*)", "😡"},
                {":-$", "😳"},
                {":-*", "😗"},
                {":-x", "🤐"},
                {":-##.", "🤒"},
                {":-#.", "🤒"},
                {":-J", "😏"},
                {":-O", "😮"},
                {":-X", "🤐"},
                {@"',:-|", "🤨"},
                {@">:-)", "😈"},
                {@"O:-)", "😇"}
            };

            s_smileysSecondAttempt = new Dictionary<string, string>
            {
                {":)", "🙂"},
                {":D", "😃"},
                {":'-)", "😂"},
                {":')", "😂"},
                {":'-D", "😂"},
                {":'D", "😂"},
                {":P", "😛"},
                {":p", "😛"},
                {":|", "😐"},
                {":I", "😐"},
                {":(", "😞"},
                {":<", "😢"},
                {":<<", "😢"},
                {":'-(", "😭"},
                {":'(", "😭"},
                {":@", "😠"},
                {":s", "😕"},
                {":S", "😕"},
                {@":\", "😏"},
                {":+", "😶"},
                {":#", "😶"},
                {":o", "😲"},
                {":$", "😳"},
                {":*", "😗"},
                {":x", "🤐"},
                {":/", "😒"},
                {":O", "😮"},
                {":X", "🤐"},
                {@">:)", "😈"},
                {@"D-':", "😨"},
                {@"O:)", "😇"}
            };

            s_smileysThirdAttempt = new Dictionary<string, string>
            {
                {"=)", "😊"},
                {";-)", "😉"},
                {";)", "😉"},
                {"|-)", "😪"},
                {"(L)", "❤"},
                {"(y)", "👍"},
                {"(Y)", "👍"},
                {"(n)", "👎"},
                {"(N)", "👎"},
                {"%)", "😵"},
                {"%-)", "😵"},
                {"|;-)", "😎"}
            };

            s_smileysFourthAttempt = new Dictionary<string, string>
            {
                {"xD", "😆"},
                {"XD", "😆"},
                {"=(", "😞"},
                {"*-\\", "😏"},
                {"X-o", "😵"},
                {"8-o", "😲"},
                {"8o", "😲"},
                {"+o(", "😡"},
                {"|-O", "😪"},
                {"<3", "❤"},
                {";-p", "😜"},
                {";p", "😜"},
                {";-P", "😜"},
                {";P", "😜"},
                {"-.-", "😑"}
            };

            // Add throws on a key that appears in more than one table, which would fail the type
            // initializer and make every member of this class unusable. The capacity is the sum of
            // the four table sizes.
            s_allSmileys = new Dictionary<string, string>(s_smileysFirstAttempt.Count + s_smileysSecondAttempt.Count +
                                                          s_smileysThirdAttempt.Count + s_smileysFourthAttempt.Count);
            foreach (var kvp in s_smileysFirstAttempt)
            {
                s_allSmileys.Add(kvp.Key, kvp.Value);
            }

            foreach (var kvp in s_smileysSecondAttempt)
            {
                s_allSmileys.Add(kvp.Key, kvp.Value);
            }

            foreach (var kvp in s_smileysThirdAttempt)
            {
                s_allSmileys.Add(kvp.Key, kvp.Value);
            }

            foreach (var kvp in s_smileysFourthAttempt)
            {
                s_allSmileys.Add(kvp.Key, kvp.Value);
            }

            // Length of the longest key; for example ":-(*)" has five characters. Text longer than
            // this skips the whole-text lookup.
            s_maxSmileyLength = s_allSmileys.Keys.Select(a_s => a_s.Length).Max();
            // Groups the keys by symbol, so "😛" maps to ":-P", ":-p", ":P" and ":p".
            s_allSmileysByUnicode = s_allSmileys.ToLookup(a_kvp => a_kvp.Value, a_kvp => a_kvp.Key);
        }

        /// <summary>
        /// Returns every text form that yields the given symbol, or an empty list for a symbol that
        /// is in no table.
        /// </summary>
        public static List<string> ToEmoticons(this string a_unicode)
        {
            return s_allSmileysByUnicode.Contains(a_unicode) ? s_allSmileysByUnicode[a_unicode].ToList() : new List<string>();
        }

        /// <summary>
        /// Lists each distinct symbol once, since the lookup holds one grouping per symbol.
        /// </summary>
        public static List<string> AvailableEmoticons()
        {
            return s_allSmileysByUnicode.Select(a_grouping => a_grouping.Key).ToList();
        }

        public static string ReplaceTextWithEmoticons(this string a_text)
        {
            if (string.IsNullOrWhiteSpace(a_text))
            {
                return a_text;
            }

            string symbol;
            // Text that is exactly one emoticon, such as ":)", returns its symbol directly without
            // the space-bounded passes.
            if (a_text.Length <= s_maxSmileyLength && s_allSmileys.TryGetValue(a_text, out symbol))
            {
                return symbol;
            }

            var returnValue = a_text;

            // The guards test the original text, not the partly replaced result.
            if (a_text.IndexOf(':') >= 0)
            {
                if (ContainsEmoticon(a_text, ":-"))
                {
                    foreach (var smiley in s_smileysFirstAttempt)
                    {
                        returnValue = ReplaceEmoticonInText(returnValue, smiley.Key, smiley.Value);
                    }
                }

                foreach (var smiley in s_smileysSecondAttempt)
                {
                    returnValue = ReplaceEmoticonInText(returnValue, smiley.Key, smiley.Value);
                }
            }

            if (a_text.IndexOf(')') >= 0)
            {
                foreach (var smiley in s_smileysThirdAttempt)
                {
                    returnValue = ReplaceEmoticonInText(returnValue, smiley.Key, smiley.Value);
                }
            }

            // The fourth table runs for every text that reaches this point, with no guard.
            foreach (var smiley in s_smileysFourthAttempt)
            {
                returnValue = ReplaceEmoticonInText(returnValue, smiley.Key, smiley.Value);
            }

            return returnValue;
        }

        /// <summary>
        /// Pads the text with one space on each side so that emoticons at the start or end count as
        /// bounded. It replaces occurrences preceded by a space, then those followed by one, and
        /// strips the padding. For example, "Hi :-)" becomes " Hi :-) ", then " Hi 🙂 ", and "Hi 🙂"
        /// is returned. "a:) b" becomes "a🙂 b" through the second Replace, while "a:)b" is left
        /// unchanged.
        /// </summary>
        private static string ReplaceEmoticonInText(this string a_text, string a_emoticonToReplace, string a_symbol)
        {
            a_text = " " + a_text + " ";
            a_text = a_text.Replace(" " + a_emoticonToReplace, " " + a_symbol);
            a_text = a_text.Replace(a_emoticonToReplace + " ", a_symbol + " ");
            return a_text.Substring(1, a_text.Length - 2);
        }

        /// <summary>
        /// A culture-sensitive search, used here to guard the first table.
        /// </summary>
        private static bool ContainsEmoticon(this string a_text, string a_search)
        {
            return a_text.IndexOf(a_search, StringComparison.CurrentCulture) >= 0;
        }

    }
}
