/*
 * Shared strings for external processes: start-mode arguments, a close-after-disconnect argument,
 * and address suffixes for the config and engine endpoints.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    public static class VDExternalProcessHelper
    {
        public const string ArgumentStartEngine = "-engine";
        public const string ArgumentStartConfig = "-config";
        public const string ArgumentCloseTimeAfterDisconnect = "closeAfterDisconnectInMs";
        /// <summary>
        /// Passed to string.Format with 5000, this produces closeAfterDisconnectInMs=5000.
        /// </summary>
        public const string ArgumentCloseTimeAfterDisconnectTemplate = "closeAfterDisconnectInMs={0}";
        public const string AddressExtensionAdminConfig = "_AdapterConfig";
        public const string AddressExtensionAdapterEngine = "_AdapterEngine";
    }
}
