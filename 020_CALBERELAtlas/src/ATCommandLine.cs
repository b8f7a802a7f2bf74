/*
 * Turns one command-line string into a list of ATCommandLineFlag entries in two passes. Split cuts
 * the text into parts at whitespace outside quotes and drops the quote characters. The constructor
 * then walks the parts and starts a flag at each part that IsFlag accepts. Parts that are neither
 * flags nor follow one are skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Zerlegt eine Kommandozeile in Flags ("/flag", "-flag") mit ihren Argumenten.
    /// Das Argument steht hinter ':' bzw. '=' im selben Teil ("/server:host") oder im nächsten Teil,
    /// wenn dieser kein Flag ist ("-server host"). Anführungszeichen fassen Teile mit Leerzeichen zusammen.
    /// </summary>
    public class ATCommandLine
    {
        public List<ATCommandLineFlag> Flags { get; private set; }

        public ATCommandLine(string a_commandLine)
        {
            Flags = new List<ATCommandLineFlag>();
            var parts = Split(a_commandLine ?? String.Empty);
            for (int i = 0; i < parts.Count; i++)
            {
                if (!IsFlag(parts[i]))
                    continue;

                var flag = new ATCommandLineFlag { Flag = parts[i].Substring(1) };
                // The first ':' or '=' splits the part, so "/a=b:c" gives flag "a" with argument
                // "b:c".
                int separator = flag.Flag.IndexOfAny(new[] { ':', '=' });
                if (separator >= 0)
                {
                    flag.Argument = flag.Flag.Substring(separator + 1);
                    flag.Flag = flag.Flag.Substring(0, separator);
                }
                else if (i + 1 < parts.Count && !IsFlag(parts[i + 1]))
                {
                    // The index is advanced so the argument is not read again as a part; in "-a
                    // -b" neither flag gets an argument.
                    flag.Argument = parts[++i];
                }
                Flags.Add(flag);
            }
        }

        private static bool IsFlag(string a_part)
        {
            // A lone "/" or "-" is not a flag, but "-5" is.
            return a_part.Length > 1 && (a_part[0] == '/' || a_part[0] == '-');
        }

        private static List<string> Split(string a_commandLine)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false, hasPart = false;
            foreach (char c in a_commandLine)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    // A quote marks the part as present, so "" on its own yields an empty part.
                    hasPart = true;
                }
                else if (Char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (hasPart)
                        parts.Add(current.ToString());
                    current.Clear();
                    hasPart = false;
                }
                else
                {
                    current.Append(c);
                    hasPart = true;
                }
            }
            if (hasPart)
                parts.Add(current.ToString());
            return parts;
        }
    }
}
