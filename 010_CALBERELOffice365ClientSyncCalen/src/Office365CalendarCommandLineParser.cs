/*
 * Turns a command line into a lookup of one accepted switch. The constructor fixes the accepted
 * name, Match scans the argument array and keeps that switch when present, and the indexer then
 * returns its name and value or null. Each Match replaces the previous result entirely, so the
 * indexer reflects only the most recent call.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    /// <summary>
    /// One argument "/name=value", "-name:value" or "/name" of the command line.
    /// </summary>
    public class Office365CalendarCommandLineArg
    {
        /// <summary>
        /// Nothing is checked here; a bare "/name" arrives with a null value.
        /// </summary>
        public Office365CalendarCommandLineArg(string a_argument, string a_value)
        {
            Argument = a_argument;
            Value = a_value;
        }

        public string Argument { get; private set; }
        public string Value { get; private set; }
    }

    /// <summary>
    /// Picks the predefined arguments out of a command line; names are compared without case.
    /// </summary>
    public class Office365CalendarCommandLineParser
    {
        /// <summary>
        /// Only the constructor adds to this set, so it holds at most one name; the comparer makes
        /// "/Test" and "/test" the same switch.
        /// </summary>
        private readonly HashSet<string> m_predefinedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Starts empty, so the indexer returns null for every name until Match has run.
        /// </summary>
        private Dictionary<string, Office365CalendarCommandLineArg> m_args = new Dictionary<string, Office365CalendarCommandLineArg>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A null or empty name leaves the set empty, and Match then keeps no argument at all.
        /// </summary>
        public Office365CalendarCommandLineParser(string a_predefinedArg)
        {
            if (!string.IsNullOrEmpty(a_predefinedArg))
            {
                m_predefinedKeys.Add(a_predefinedArg);
            }
        }

        public Office365CalendarCommandLineArg this[string a_arg]
        {
            get
            {
                Office365CalendarCommandLineArg arg;
                // The null check comes first because Dictionary.TryGetValue throws on a null key.
                return (a_arg != null && m_args.TryGetValue(a_arg, out arg)) ? arg : null;
            }
        }

        public void Match(string[] a_args)
        {
            // Filled separately and swapped in at the end, so earlier results never mix with the
            // new ones.
            var args = new Dictionary<string, Office365CalendarCommandLineArg>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in a_args)
            {
                // Arguments without a leading '/' or '-' are skipped; the empty test keeps arg[0]
                // from throwing.
                if (string.IsNullOrEmpty(arg) || (arg[0] != '/' && arg[0] != '-'))
                {
                    continue;
                }
                // Removes every leading '/' and '-', so "--test" and "/-test" both give "test".
                string text = arg.TrimStart('/', '-');
                // Only the first '=' or ':' splits; "/cfg=a:b" gives name "cfg" and value "a:b".
                int separator = text.IndexOfAny(new[] { '=', ':' });
                string name = separator < 0 ? text : text.Substring(0, separator);
                if (m_predefinedKeys.Contains(name))
                {
                    // A repeated switch overwrites the earlier one, so the last wins; "/name="
                    // yields an empty value, not null.
                    args[name] = new Office365CalendarCommandLineArg(name, separator < 0 ? null : text.Substring(separator + 1));
                }
            }
            m_args = args;
        }
    }
}
