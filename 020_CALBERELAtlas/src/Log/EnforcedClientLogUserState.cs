/*
 * Lists the states of an enforced client log: a log category switched on or off, and logs
 * requested, received, failed in transfer or aborted.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Members serialize by name, so renaming one changes the wire value.
    /// </summary>
    [DataContract]
    public enum EnforcedClientLogUserState
    {
        [EnumMember]
        None,

        [EnumMember]
        LogCategoryCommonActivated,

        [EnumMember]
        LogCategoryCommonDeactivated,

        [EnumMember]
        LogCategoryClientServerConnectionActivated,

        [EnumMember]
        LogCategoryClientServerConnectionDeactivated,

        [EnumMember]
        LogsRequested,

        [EnumMember]
        LogsReceived,

        [EnumMember]
        LogsTransferError,

        [EnumMember]
        LogsRequestAborted
    }
}
