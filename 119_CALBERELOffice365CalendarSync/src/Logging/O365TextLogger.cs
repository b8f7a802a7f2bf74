using CALBEREL.Atlas.Log;
using System.IO;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// A textdump into an StringWriter (string based text stream) object is performed
    /// </summary>
    public class O365TextLogger : O365StreamLogger, IDisplayLogger
    {
        /// <summary>
        /// Each instance owns its own StringWriter, so ToDisplayString returns everything written
        /// so far.
        /// </summary>
        public O365TextLogger(ATLogLevel a_level)
            : base(new StringWriter(), a_level)
        { }

        public O365TextLogger()
            : base(new StringWriter(), DefaultLogLevel)
        { }

        public string ToDisplayString()
        {
            try
            {
                // Returns an empty string if reading the buffer throws.
                return (OutStream as StringWriter).ToString();
            }
            catch { };
            return "";
        }
    }
}
