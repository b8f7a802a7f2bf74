using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// define some helper functionality
    /// </summary>
    public static class O365LogExtensions
    {
        /// <summary>
        /// Null gives null. IO365LogEx loggers return their Clone, which may be null. Any other
        /// logger is returned as the same shared instance.
        /// </summary>
        public static IATLog TryGetClone(this IATLog log)
        {
            if (log == null)
            {
                return null;
            }

            var logEx= log as IO365LogEx;
            if (logEx != null)
            {
                return logEx.Clone();
            }

            return log;
        }
    }

    public interface IO365LogEx
    {
        /// <summary>
        ///  open a new "connection" to logger for stream like logger(tracewriter, filestreams, etc..)
        /// </summary>
        /// <returns></returns>
        IO365LogEx Clone();

        /// <summary>
        /// reopen/Recreate stream(tracewriter, filestreams, etc..)
        /// </summary>
        /// <returns></returns>
        bool Open();
    }
}
