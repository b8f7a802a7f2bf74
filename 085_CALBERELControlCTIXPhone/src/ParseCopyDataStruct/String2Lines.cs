/*
 * Parses a recipient block of 'number=value' lines into a dictionary keyed by the number and
 * raises that dictionary every time, even after an error. Lines without '=' are skipped, and
 * ParseLine reports a pair only when the line splits into exactly two parts with an integer key.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    internal class String2Lines
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<IDictionary<int, string>> Out_Lines;

        private const string Seperator = "=";
        private const string LogPrefix = "ControlCTI.XPhone.String2Lines - ";

        public void In_Execute(string a_string)
        {
            var result = new Dictionary<int, string>();
            try
            {
                Out_Log_Debug($"{LogPrefix} called with {a_string}");
                using (var reader = new StringReader(a_string))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }
                        
                        if (!line.Contains(Seperator))
                        {
                            continue;
                        }

                        // Empty values are ignored and the first value for an id wins; for
                        // example, '1=Smith', '2=' and '1=Jones' yield {1: Smith}.
                        ParseLine(line, (id, val) => {
                            if (string.IsNullOrEmpty(val))
                            {
                                return;
                            }

                           if (!result.ContainsKey(id))
                            {
                                result.Add(id, val);
                            }
                        });
                    }
                }
                Out_Log_Debug($"{LogPrefix} parsed successfully");
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                // Raised from finally, so a failure mid-parse still delivers the pairs collected
                // up to that point.
                Out_Lines(result);
            }
        }

        private static void ParseLine(string a_line, Action<int, string> out_id2Value)
        {
            var splits = a_line.Split(Seperator.ToCharArray()[0]);
            // A value that itself contains '=' gives three or more parts, so such a line is
            // dropped.
            if (splits.Length != 2)
            {
                return;
            }

            int parsedId = 0;
            // Int32.TryParse accepts surrounding whitespace, so ' 7=x' maps to id 7.
            if (!Int32.TryParse(splits[0], out parsedId))
            {
                return;
            }
            out_id2Value(Int32.Parse(splits[0]), splits[1]);
        }
    }
}
