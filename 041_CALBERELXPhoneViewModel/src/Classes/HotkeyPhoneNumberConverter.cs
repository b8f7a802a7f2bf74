/*
 * Extracts a dialable phone number from free text such as a selection handed to a dial-out hotkey,
 * and also returns a one-line fallback string. TryGetPhoneNumber runs a fixed pipeline. It strips
 * tabs and line breaks, normalises look-alike dashes and spaces, and takes the longest run of
 * phone-number characters at the end of the text. Separators are then removed from that run. The
 * fallback string is built separately from the untouched input, so it can still stop at the first
 * line break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.XPhone.ViewModel.Classes
{


    /// <summary>
    /// Helper class for converting string to phone number (used by dialing out hotkeys)
    /// </summary>
    public static class HotkeyPhoneNumberConverter
    {
        /// <summary>
        /// Try to convert given string to a phone number and if not found an alternative string
        /// </summary>
        /// <param name="a_baseString">Base string</param>
        /// <returns>Phone number and alternative string</returns>
        public static Tuple<string, string> TryGetPhoneNumber(string a_baseString, int a_minLength = 2)
        {
            // Null, empty or whitespace-only input returns the shared result with a null number
            // and an empty alternative string.
            if (string.IsNullOrWhiteSpace(a_baseString))
            {
                return m_emptyPhoneNumber;
            }
            // Clamping to 1 means an empty extracted number can never be returned as a valid
            // number.
            if (a_minLength < 1)
            {
                a_minLength = 1;
            }
            string text = RemoveTabsAndLineFeed(a_baseString);
            text = ReplaceSimilarChars(text);
            // Example: "Call +49 (0)30-123 456" keeps " +49 (0)30-123 456", because the scan stops
            // at the 'l'. Removing separators then gives "+49(0)30123456", 14 characters, which is
            // at least the default minimum of 2.
            StringBuilder stringBuilder = CopyRightString(text);
            RemoveUnusedChars(stringBuilder);
            string phoneNumber = stringBuilder.ToString().Trim();
            // Uses the base string rather than the stripped text, so GetAlternativeString can
            // still see the line breaks it cuts at.
            string alternativeString = GetAlternativeString(ReplaceSimilarChars(a_baseString));
            if (phoneNumber.Length >= a_minLength)
            {
                return new Tuple<string, string>(phoneNumber, alternativeString);
            }
            return new Tuple<string, string>(null, alternativeString);
        }
        private static string RemoveTabsAndLineFeed(string a_text)
        {
            // Removes every occurrence of each listed character, so "030\n123" becomes "030123"
            // and digits split across lines are joined.
            return "\t\r\n\v\f\u00a0".Aggregate(a_text, (string a_current, char a_char) => a_current.Replace(a_char.ToString(), ""));
        }
        private static StringBuilder CopyRightString(string a_text)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Scans from the end and stops at the first character outside the allowed set. Only
            // the trailing run is kept, so text ending in a letter yields an empty builder and
            // therefore a null number.
            for (int index = a_text.Length - 1; index >= 0; index--)
            {
                char c = a_text[index];
                if ("01234567890-+/()*# .".IndexOf(c) < 0)
                {
                    break;
                }
                // Inserting at position 0 restores the original left-to-right order of the run.
                stringBuilder.Insert(0, c);
            }
            return stringBuilder;
        }
        private static void RemoveUnusedChars(StringBuilder a_text)
        {
            // Only these separators are dropped; '+', '(', ')', '*' and '#' stay in the number.
            string text = "-/. ";
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                a_text.Replace(c.ToString(), string.Empty);
            }
        }
        private static string ReplaceSimilarChars(string a_text)
        {
            string text = a_text;
            foreach (KeyValuePair<char, char> similarChar in SimilarChars)
            {
                char key = similarChar.Key;
                char value = similarChar.Value;
                text = text.Replace(key, value);
            }
            return text;
        }
        private static string GetAlternativeString(string a_originalText)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Outer whitespace is trimmed first, so a leading line break does not produce an empty
            // alternative. The copy then ends at the first inner tab or line break.
            string text = a_originalText.Trim("\t\r\n\v\f\u00a0 ".ToCharArray());
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if ("\t\r\n\v\f\u00a0".IndexOf(c) >= 0)
                {
                    break;
                }
                stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Maps several dash variants to the ASCII hyphen and a wide space to a plain space, so
        /// these characters pass the allowed-character check and get removed as separators.
        /// </summary>
        private static readonly Dictionary<char, char> SimilarChars = new Dictionary<char, char>
        {
            {
                '-',
                '-'
            },
            {
                '­',
                '-'
            },
            {
                '–',
                '-'
            },
            {
                '—',
                '-'
            },
            {
                '―',
                '-'
            },
            {
                '−',
                '-'
            },
            {
                '－',
                '-'
            },
            {
                '　',
                ' '
            }
        };
        private const string CharsToRemove = "\t\r\n\v\f\u00a0";
        private const string AllowedChars = "01234567890-+/()*# .";
        private const string RemoveCharsInValidNumber = "-/. ";
        private const string NotAllowedCharsInAlternative = "\t\r\n\v\f\u00a0";
        private static readonly Tuple<string, string> m_emptyPhoneNumber = new Tuple<string, string>(null, string.Empty);
    }
}
