using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSync.Logging
{
    public static class XpSyncLogExtensions
    {


        /// <summary>
        /// Clones log if IXpSyncLogEx interface is supported. Otherwise original log is returned.
        /// </summary>
        public static IATLog TryGetClone(this IATLog log)
        {
            // Null log stays null so callers can pass an optional log straight through.
            if (log == null)
            {
                return null;
            }

            // Only loggers implementing IXpSyncLogEx are cloned; the clone may be null, as the
            // file logger returns.
            IXpSyncLogEx logEx = log as IXpSyncLogEx;
            if (logEx != null)
            {
                return logEx.Clone();
            }

            return log;
        }




    }
}
