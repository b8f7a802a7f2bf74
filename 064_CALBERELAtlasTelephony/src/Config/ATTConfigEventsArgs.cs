/*
 * Declares the config-change callback, which receives the object kind, its GUID, a created,
 * deleted or modified reason, the change and a deleted object's serial, plus a dial-parameter
 * query selector.
 */
using System;
using CALBEREL.Atlas.Telephony.Config.Serialization;

namespace CALBEREL.Atlas.Telephony.Config
{
    public enum ATTConfigChangeReason
    {
        Created,
        Deleted,
        Modified
    }


    public delegate void ATTOnConfigChangeEventHandler(  ATTConfigObject a_objectType, CALBEREL.Atlas.ATGuid a_guid, ATTConfigChangeReason a_reason,   ATTConfigObjectChange a_change,     ATTConfigObjectSerial a_deletedObject);

    public enum ATTDialParamQueryParam
    {
        Guid,
        All,
        Name
    }
}
