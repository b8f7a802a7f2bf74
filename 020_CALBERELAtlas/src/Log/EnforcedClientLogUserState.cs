using System.Runtime.Serialization;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log
{
    [DataContract]
    public enum EnforcedClientLogUserState
    {
        /// <summary>
        /// Members have no explicit values, so inserting a member in the middle shifts every later
        /// value.
        /// </summary>
        None,

        LogCategoryCommonActivated,

        LogCategoryCommonDeactivated,

        LogCategoryClientServerConnectionActivated,

        LogCategoryClientServerConnectionDeactivated,

        LogsRequested,

        LogsReceived,

        LogsTransferError,

        LogsRequestAborted
    }
}
