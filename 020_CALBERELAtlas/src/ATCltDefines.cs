namespace CALBEREL.Atlas
{
    using System;
    using System.Runtime.Serialization;

    public static class ATCltDefines
    {
        /// <summary>
        /// Service instance server name
        /// </summary>
        public const String CltServicesObjName = "CltServices";

        /// <summary>
        /// The module id for atlas spec files
        /// </summary>
        public const String ModuleIdAtlas = "Atlas";

        /// <summary>
        /// The servicing object name for the user language manager at the service
        /// </summary>
        public const String ObjectNameUserLanguageManager = "UserLanguageManager";

        /// <summary>
        /// The servicing object name for the user workplace manager at the service
        /// </summary>
        public const String ObjectNameUserWorkplaceManager = "UserWorkplaceManager";

        /// <summary>
        /// Default sender display name for meetings
        /// </summary>
        public const String MeetingSenderDisplayNameDefault = "XPhone Meeting";

        #region Logging

        /// <summary>
        /// Logging settings for the ATLAS ARL
        /// </summary>
        public static class Logging
        {
            /// <summary>
            /// Connection category for logging
            /// </summary>
            public const string CategoryConnection = "Atlas.LogCategory.Connection";

            /// <summary>
            /// Common category for logging
            /// </summary>
            public const string CategoryCommon = "Atlas.LogCategory.Common";

            /// <summary>
            /// Nested in Logging, so callers refer to it as ATCltDefines.Logging.FileTransferTypes.
            /// </summary>
            public static class FileTransferTypes
            {
                /// <summary>
                /// Upload file bytes
                /// </summary>
                public const string UploadBytes = "AtlasCltExport.UploadBytes";
            }

            #endregion Logging
        }

        /// <summary>
        /// Proxy authentication modes
        /// </summary>
        [DataContract]
        public enum ProxyAuthenticationModes
        {
            /// <summary>
            /// EnumMember keeps these names stable in the wire format, so renaming a member breaks
            /// existing clients.
            /// </summary>
            [EnumMember]
            IntegratedWindowsAuthentication,
            [EnumMember]
            UsernamePassword
        }

        /// <summary>
        /// Workplace settings
        /// </summary>
        public static class Workplace
        {
            /// <summary>
            /// Automatically connects to the server (when starting the arl-application)
            /// </summary>
            public const string AutoConnect = "AutoConnect";
        }
    }
}
