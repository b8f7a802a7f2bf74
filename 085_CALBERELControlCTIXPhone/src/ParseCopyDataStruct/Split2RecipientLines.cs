/*
 * Cuts a message down to its recipient section, splits it into per-recipient text blocks and
 * raises them as one list. The text is truncated before any fax section and trimmed to start at
 * the first recipient tag. It is then split on ']', stripped of recipient header tags and filtered
 * of empty or tag-only pieces. Exceptions are logged, and in that case no list is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    internal class Split2RecipientLines
    {
        public event Action<string> Out_Log_Error;
        public event Action<IEnumerable<string>> Out_Lines;

        private const string LogPrefix = "ControlCTI.XPhone.Split2RecipientLines - ";
        private const string Seperator = "]";
        private const int NotFound = -1;

        public void In_Execute(string a_msg)
        {
            try
            {
                List<string> recipientLines = null;
                Remove_Non_Recipient_Data(a_msg, cleaned =>
                {
                    // The recipient count is taken from the original message, before the fax cut,
                    // so tags inside a fax section also count.
                    Remove_Recipient_Header(cleaned, Get_Recipients_Count(a_msg));
                    // Example: '[Recipient-1]\n1=A\n' splits into '[Recipient-1' and '\n1=A\n'.
                    // Header removal empties the first piece, which the length filter drops,
                    // leaving one block.
                    recipientLines = cleaned
                        .Where(x => x.Length >= 1)
                        .Where(x => x != "\n")
                        .Where(x => !x.Contains(Seperator))
                        .Where(x => !x.EndsWith("[Recipient"))
                        .ToList();
                });
                Out_Lines(recipientLines);

            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
        }

        private static void Remove_Non_Recipient_Data(string a_val, Action<IList<string>> out_cleaned)
        {
            var val = Remove_Fax_Data(a_val);
            val = Remove_Sms_Data(val);
            // Splitting on ']' removes every closing bracket, so a tag such as '[Recipient-1]'
            // arrives as '[Recipient-1'.
            out_cleaned(val.Split(Seperator.ToArray()).ToList());
        }

        private static string Remove_Fax_Data(string a_val)
        {
            int idx = a_val.IndexOf("[XPhone Fax]");
            if (idx != NotFound)
            {
                return a_val.Substring(0, idx);
            }
            return a_val;
        }

        private static string Remove_Sms_Data(string a_val)
        {
            int idx = a_val.IndexOf("[Recipient");
            if (idx == NotFound)
            {
                return a_val;
            }

            // Text ahead of the first recipient tag is dropped; when the tag already sits at index
            // zero, the string is returned whole.
            if (idx > 0)
            {
                return a_val.Substring(idx);
            }
            return a_val;
        }

        private static int Get_Recipients_Count(string a_inputString)
        {
            var searchString = "[Recipient";
            if (searchString.Length > a_inputString.Length || searchString.Equals(""))
            {
                return 0;
            }

            // Matches are counted without overlap, because after a hit the index skips past the
            // tag.
            var maxloop = a_inputString.Length - searchString.Length;
            var count = 0;
            for (int i = 0; i < maxloop; i++)
            {
                if (a_inputString.Substring(i, searchString.Length).Equals(searchString))
                {
                    count++;
                    i += searchString.Length - 1;
                }
            }
            return count;
        }

        private static void Remove_Recipient_Header(IList<string> a_splitted, int a_recCount)
        {
            var counter = 0;
            while (counter < a_splitted.Count)
            {
                // For every piece, pass zero strips '[Recipient]' and '[Recipient-1', and each
                // later pass i strips '[Recipient-i'. Pieces are changed in place in the list that
                // the caller filters afterwards.
                for (var i = 0; i < a_recCount; i++)
                {
                    var replace = new List<string>();
                    if (i == 0)
                    {
                        replace.AddRange(new string[] { "[Recipient]", "[Recipient-1" });
                    }
                    else
                    {
                        replace.Add($"[Recipient-{i}");
                    }

                    replace.ForEach(recInfo => {
                        a_splitted[counter] = a_splitted[counter].Replace(recInfo, string.Empty);
                    });
                }
                counter++;
            }
        }
    }
  
}
