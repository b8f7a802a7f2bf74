/*
 * Holds one command-line flag and its argument.
 */
using System;

namespace CALBEREL.Atlas
{
    public class ATCommandLineFlag
    {
        public string Flag { get; set;}
        /// <summary>
        /// Compares ignoring case, using the current culture; two nulls are equal.
        /// </summary>
        public bool IsFlagIgnoreCase(string a_flag) { return String.Compare(a_flag, Flag, true) == 0; }
        public string Argument { get; set;}

        public ATCommandLineFlag()
        {

        }
    }
}
