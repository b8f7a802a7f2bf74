/*
 * Parses dialed numbers of the form context + number + '#' with an optional argument followed by
 * '#', and turns the number into a single flag of ATTDialCommand. For example, "*#*5#123#" with
 * the default context becomes "5#123#" after the prefix is removed. That splits into "5", "123"
 * and "", which gives cmd = 1 << 4 = 16 and arg1 = "123".
 */
using System;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// ATTDialCommands
    /// </summary>
    public class ATTDialCommands
    {
        private readonly string m_cmdContext  ;
        private readonly ATTDialCommand m_cmdMask = (ATTDialCommand)uint.MaxValue;

        /// <summary>
        /// Create This Instance
        /// </summary>
        public ATTDialCommands( string a_cmdContext = "*#*" )
        {
            m_cmdContext  = a_cmdContext;
        }

        /// <summary>
        /// Create This Instance with command mask
        /// </summary>
        public ATTDialCommands( ATTDialCommand a_cmdMask, string a_cmdContext = "*#*" ) : this( a_cmdContext )
        {
            m_cmdMask     = a_cmdMask;
        }

        /// <summary>
        /// Gets Last Command
        /// </summary>
        public ATTDialCommand LastCmd { get; private set; }
        /// <summary>
        /// Gets Arg1 for Last Command (Optional)
        /// </summary>
        public string LastArg1 { get; private set; }

        /// <summary>
        /// Parst command from DIALEDNUMBER
        /// </summary>
        public bool Parse( string a_DialedNumber )
        {
            ATTDialCommand cmd;
            string arg1;
            // The results of every parse, including a failed one, replace LastCmd and LastArg1. A
            // failed parse leaves DCMD_NONE and null.
            var ret = Parse( a_DialedNumber, out cmd, out arg1 );
            LastCmd     = cmd;
            LastArg1    = arg1;
            return ret;
        }

        /// <summary>
        /// Parse Incoming Dial command
        /// </summary>
        public bool Parse( string a_DialedNumber, out ATTDialCommand cmd, out string arg1 )
        {
            cmd         = ATTDialCommand.DCMD_NONE;
            arg1        = null;

            // With an empty or whitespace context no number can match, so parsing stops here.
            if ( string.IsNullOrWhiteSpace(m_cmdContext) ) return false;

            try {
                if (!string.IsNullOrEmpty(a_DialedNumber) && a_DialedNumber.StartsWith(m_cmdContext) && a_DialedNumber.EndsWith("#"))
                {
                    a_DialedNumber = a_DialedNumber.Remove(0, m_cmdContext.Length );

                    string[] digits = a_DialedNumber.Split( new char[] {'#'} );
                    if ( digits.Length > 0 ) {
                        // A first part that is not a number throws inside Convert.ToInt32 (an
                        // empty part such as in "*#*#" does too); the catch below turns that into
                        // a false result.
                        int bits = Convert.ToInt32( digits[0] );
                        // Only numbers 1 to 30 map to a flag, 1 to bit 0 and 30 to bit 29. A
                        // number outside that range still returns true, with cmd left as
                        // DCMD_NONE.
                        if ( bits > 0 && bits < 31 ) {
                            cmd = (ATTDialCommand)(1 << (bits-1));
                        }
                    }
                    if ( digits.Length > 1 ) {
                        arg1 = digits[1];
                    }

                    // True means the text had the command shape, not that a known command was
                    // found.
                    return true;
                }
            } catch {}

            return false;
        }
    }
}
