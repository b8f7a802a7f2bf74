using CALBEREL.Atlas.Log;

namespace Outlook.ForceAddInLoad.App
{
    /// <summary>
    /// Represents a logger used in the instance, which performs Addin Installer registry modifications
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Static ctor, which sets the logger in environment
        /// </summary>
        static Log()
        {
            // The log manager must be assigned before the client log is created, since the factory
            // call follows it and the log stores its settings in the user registry.
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            Write = ATLogFactory.GetOrCreateClientLog(
                   "Outlook.ForceAddInLoad.App", ATLogLevelCategory.Everything);
        }

        /// <summary>
        /// Gets the generic logger for the instance of the executable
        /// </summary>
        internal static IATLog Write { get; }
    }
}
