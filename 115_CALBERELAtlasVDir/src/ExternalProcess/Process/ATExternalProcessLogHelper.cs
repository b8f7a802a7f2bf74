using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Process
{
    /// <summary>
    /// The loggers of an external adapter process; the adapter replaces them with the loggers of
    /// the log settings the server hands over.
    /// </summary>
    public static class ATExternalProcessLogHelper
    {
        public static IATLoggingEx Log { get; set; } = new ATLogBridgeToATLoggingEx(ATLogFactory.GetOrCreateServerLog("VDir", "General"));

        public static IATLoggingEx Log2 { get; set; }
    }
}
