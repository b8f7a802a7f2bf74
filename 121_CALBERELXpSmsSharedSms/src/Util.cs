/*
 * Pulls named control words (Mode, SendDateTime, SmsText) out of a text file and builds a display
 * name from contact fields. The public ExtractControlWords reads the file and passes the text to
 * the private overload. That overload builds one regex per name in the static controlWords table.
 * Each non-empty match becomes a ControlWord tagged with that name's numeric id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CALBEREL.XpUmsShared.Log;

namespace CALBEREL.XpSmsShared.Sms {
    public class Util {

        public enum ControlWordIds {
            Mode = 100,
            SendDateTime = 101,
            SmsText = 102
        }

        /// <summary>
        /// Maps each control word name to its ControlWordIds value; the keys are the names searched
        /// for in the text.
        /// </summary>
        static private Dictionary<string, int> controlWords = new Dictionary<string, int>();

        static Util() {
            controlWords.Add("Mode", (int)CALBEREL.XpSmsShared.Sms.Util.ControlWordIds.Mode);
            controlWords.Add("SendDateTime", (int)CALBEREL.XpSmsShared.Sms.Util.ControlWordIds.SendDateTime);
            controlWords.Add("SmsText", (int)CALBEREL.XpSmsShared.Sms.Util.ControlWordIds.SmsText);
        }

        static private CALBEREL.XpUmsShared.ControlWords.ControlWords ExtractControlWords(string text, Dictionary<string, int> list) {
            CALBEREL.XpUmsShared.ControlWords.ControlWords extractedWords = new CALBEREL.XpUmsShared.ControlWords.ControlWords();
            foreach (string cw in list.Keys) {
                string name = cw.Trim(new char[] { '[', ']', '<', '>' });

                // Case-insensitive and multiline, with two forms: a line "Name = value", or a
                // marker like "@@~~Name= value~~". In the second form the start character (@ or #)
                // and the margin character (~ or *) each appear twice, and the name's letters may
                // be split by whitespace. Its value is taken lazily up to the first doubled margin
                // and may span lines.
                Regex regex = new Regex(@"("
                    + @"^" + @"[ \t]*" + name + @"[ \t]*=[ \t]*" + @"(.+)" + @"$"
                    + @")"
                    +@"|"
                    + @"("
                    + @"(?<start>[@#]{1})" + @"(\s*\k<start>\s*)" + @"(?<margin>[~\*]{1})" + @"(\s*\k<margin>\s*)"
                    + "("
                    + String.Join(@"\s*", name.ToCharArray().Select(c => c.ToString()).ToArray())
                    + @"\s*="
                    + @")"
                    + @"((.|\n)+?)" + @"(\k<margin>\s*\k<margin>)"
                    + @")"
                    , RegexOptions.IgnoreCase | RegexOptions.Multiline);

                MatchCollection matches = regex.Matches(text);
                if (matches != null && matches.Count > 0) {
                    foreach (Match match in matches) {
                        string value = String.Empty;
                        // In .NET, named groups are numbered after unnamed ones. Group 2 is the
                        // line form's value and group 7 is the marker form's value.
                        if (!match.Groups[2].Value.Equals(String.Empty)) {
                            value = match.Groups[2].Value.Trim(new char[] { ' ', '\f', '\n', '\r', '\t', '\v' });
                        }
                        else if (!match.Groups[7].Value.Equals(String.Empty)) {
                            value = match.Groups[7].Value.Trim(new char[] { ' ', '\f', '\n', '\r', '\t', '\v' });
                        }
                        // Values that are empty after trimming are dropped; repeated matches each
                        // add their own entry.
                        if (!value.Equals(String.Empty)) {
                            extractedWords.Add(new CALBEREL.XpUmsShared.ControlWords.ControlWord(list[cw], value));
                        }
                    }
                }
            }

            return extractedWords;
        }

        static private Logging logging = new Logging();

        static public CALBEREL.XpUmsShared.ControlWords.ControlWords ExtractControlWords(string path) {
            CALBEREL.XpUmsShared.ControlWords.ControlWords extractedWords = new CALBEREL.XpUmsShared.ControlWords.ControlWords();

            try {
                // A missing file yields an empty collection. Any read or parse exception is
                // logged, and the method then returns the collection, which is still empty.
                if (File.Exists(path)) {
                    string text = File.ReadAllText(path, Encoding.Default);
                    extractedWords.AddRange(ExtractControlWords(text, controlWords));
                }
            }
            catch (Exception ex) {
                logging.LogError(ex.Message);
            }

            return extractedWords;
        }
        static public string GetFullName(string firstname, string surname, string phone, string emptyValue) {
            firstname = firstname ?? String.Empty;
            surname = surname ?? String.Empty;
            phone = phone ?? String.Empty;
            emptyValue = emptyValue ?? String.Empty;

            // Trimming removes the joining space when either part is empty, so ("Ann", null) gives
            // "Ann".
            string fullname = firstname + " " + surname;
            fullname = fullname.Trim();

            // Falls back first to phone, then to emptyValue: (null, "", "555", "-") gives "555",
            // and all empty gives "-".
            if (fullname.Equals(String.Empty)) {
                if (phone.Equals(String.Empty)) {
                    fullname = emptyValue;
                }
                else {
                    fullname = phone;
                }
            }

            return fullname;
        }
    }
}
