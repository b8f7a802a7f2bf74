using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Security.Permissions;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;

using CallerMemberName = System.Runtime.CompilerServices.CallerMemberNameAttribute;
using CallerFilePath = System.Runtime.CompilerServices.CallerFilePathAttribute;
using CallerLineNumber = System.Runtime.CompilerServices.CallerLineNumberAttribute;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// String constants shared by senders and log appenders; changing a value breaks matching on
    /// the other side.
    /// </summary>
    public static class ATLogDefines
    {
        /// <summary>
        /// WcfLogAppender logSource
        /// </summary>
        public const string WcfCommunication = "WCFCommunication";

        #region default categories
        public const string DefaultCategory = "DefaultCategory";
        #endregion
    }

    /// <summary>
    /// Type of a logged event
    /// </summary>
    public enum ATLogEventType
    {
        /// <summary>
        /// Auto leaves the event type to be chosen by the logger rather than the caller.
        /// </summary>
        Auto = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>
    /// Log levels
    /// </summary>
    public enum ATLogLevel
    {
        /// <summary>
        /// Levels are ordered by verbosity; 5 to 7 are unused, so Debug (8) and DebugHigh (9) sit
        /// apart from the lower levels.
        /// </summary>
        Off = 0,
        Alert = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Debug = 8,
        DebugHigh = 9,
    }

    /// <summary>
    /// Categories a log level applies to
    /// </summary>
    public enum ATLogLevelCategory
    {
        Common = 0,
        ClientServerCommunication = 1,
        Exceptions = 2,
        XPUms = 3,
        Unqualified = 4,
        Application = 5,
        Info = 6,
        Stable = 7,
        /// <summary>
        /// Debug output of a component, switched on its own (named by other client versions; the
        /// next value).
        /// </summary>
        Debug = 8,
        /// <summary>
        /// Categories of single programs and libraries (named by other client versions); each gets
        /// its own switch, which stays off while the configuration does not name it.
        /// </summary>
        Everything = 9,
        Trace = 10,
        UiAccessible = 11,
        Disabled = 12,
        Undefined = 13,
    }
}
