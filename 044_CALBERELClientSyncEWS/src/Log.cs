/*
 * Installs the client log manager first, then creates the shared EWSLibrary log used whenever
 * callers pass no logger.
 */
namespace CALBEREL.ClientSync.EWS
{
    using CALBEREL.Atlas.Log;

    internal static class Log
    {
        static Log()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();

            EWSLibrary = ATLogFactory.GetOrCreateClientLog("CALBEREL.ClientSync.EWSLibrary");
        }


        internal static IATLog EWSLibrary { get; private set; }
    }
}
