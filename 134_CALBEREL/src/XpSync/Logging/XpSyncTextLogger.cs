/*
 * Collects log lines in memory by giving the stream logger base a StringWriter. ToDisplayString
 * returns everything written so far as one string.
 */
using CALBEREL.Atlas.Log;
using System.IO;

namespace CALBEREL.XpSync.Logging
{
    /// <summary>
    /// Debug logger.
    /// </summary>
    public class XpSyncTextLogger : XpSyncStreamLogger, IDisplayLogger
    {

        /// <summary>
        /// Ctor.
        /// </summary>
        public XpSyncTextLogger(ATLogLevel a_level)
            : base(new StringWriter(), a_level)
        {

        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public XpSyncTextLogger()
            : base(new StringWriter())
        {

        }



        /// <summary>
        /// Gets text.
        /// </summary>
        public string ToDisplayString()
        {
            try
            {
                // The buffer is never cleared, so repeated calls return a text that keeps growing.
                return (OutStream as StringWriter).ToString();

            }
            catch
            {

            }
            return "";
        }






    }
}
