using System;

namespace CALBEREL.XpSyncOutlookEWS
{
    /// <summary>
    /// Specifies the output options.
    /// </summary>
    [Flags]
    public enum XpSyncOutputOptions
    {
        /// <summary>
        /// Selects the default output action.
        /// </summary>
        Default       = 0x00000000,
        /// <summary>
        /// If selected, then the event source will be sent to the XPhoneServer.
        /// </summary>
        ServerSend    = 0x00000001,
        /// <summary>
        /// If selected, then the event source will be saved to the user workspace directory.
        /// </summary>
        WriteFile     = 0x00000002,
        /// <summary>
        /// If selected, then the event source will be sent to the XPhoneServer and saved to the user workspace directory
        /// </summary>
        Both          = 0x00000003,
    }
}
