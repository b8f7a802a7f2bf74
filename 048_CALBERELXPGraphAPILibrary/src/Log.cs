/*
 * Creates the shared Graph API client log at trace level on first use and returns that single
 * instance afterwards.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPGraphAPILibrary
{
    internal sealed class Log
    {
        static IATLog s_logger;

        public static IATLog GraphAPI
        {
            get
            {
                if (s_logger is null)
                {
                    lock (s_sync)
                    {
                        // Checked again under the lock so that racing first callers create it only
                        // once.
                        if (s_logger is null)
                            s_logger = ATLogFactory.GetOrCreateClientLog("CALBEREL.XPGraphAPI", ATLogLevelCategory.Trace);
                    }
                }
                return s_logger;
            }
        }

        static object s_sync = new object();
    }
}
