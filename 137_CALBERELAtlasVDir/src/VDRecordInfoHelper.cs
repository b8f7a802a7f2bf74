/*
 * Parses text of the form "key=value;key=value" into a StringDictionary, and reads values from it
 * with an empty-string default.
 */
using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.VDir
{
    public static class VDRecordInfoHelper
    {
        internal const char RecordInfoPartsSplitChar = '=';

        internal static readonly Char[] RecordInfoSplitChar = new[] { ';' };

        public static StringDictionary ParseRecordInfo(string a_recordInfo)
        {
            var stringDict = new StringDictionary();

            var splitRecordInfo = a_recordInfo.Split(RecordInfoSplitChar, StringSplitOptions.RemoveEmptyEntries);

            foreach (var recordInfoPart in splitRecordInfo)
            {
                string key, value;
                if (TrySplitRecordInfoPart(recordInfoPart, out key, out value))
                {
                    // Parts without '=' or with an empty key are skipped, and a value keeps any
                    // further '=', so "a=1;b=x=y;c;=z" gives a→"1" and b→"x=y". StringDictionary
                    // keys are case-insensitive, so a repeated key such as "a=1;A=2" makes Add
                    // throw.
                    stringDict.Add(key, value);
                }
            }

            return stringDict;
        }

        internal static bool TrySplitRecordInfoPart(string a_recordInfoPart, out string a_key, out string a_value)
        {
            var splitIndex = a_recordInfoPart.IndexOf(RecordInfoPartsSplitChar);

            if (splitIndex < 0)
            {
                a_key = string.Empty;
                a_value = string.Empty;
                return false;
            }

            a_key = a_recordInfoPart.Substring(0, splitIndex);

            var valueStartIndex = splitIndex + 1;
            var valueLength = a_recordInfoPart.Length - valueStartIndex;

            a_value = a_recordInfoPart.Substring(valueStartIndex, valueLength);

            return !string.IsNullOrEmpty(a_key);
        }

        public static string GetValueOrEmptyString(this StringDictionary a_dictionary, string a_key)
        {
            // The lookup is case-insensitive like the dictionary; a missing key returns the empty
            // string.
            return a_dictionary.ContainsKey(a_key) ? a_dictionary[a_key] : string.Empty;
        }
    }
}
