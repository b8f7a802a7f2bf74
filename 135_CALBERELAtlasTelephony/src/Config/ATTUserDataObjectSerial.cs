/*
 * Represents a user's data as a config object: it passes its identifier and modify time to the
 * base class and reports its kind through Type.
 */
namespace CALBEREL.Atlas.Telephony.Config
{
    using System;

    /// <summary>
    /// Telephony data of a user (provisioned externally).
    /// </summary>
    [Serializable]
    public class ATTUserDataObjectSerial : ATTConfigObjectSerial
    {
        public ATTUserDataObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
        }

        /// <summary>
        /// Always returns UserDataObject (6), so code that switches on Type can tell these objects
        /// apart from the other config kinds.
        /// </summary>
        public override ATTConfigObject Type { get { return ATTConfigObject.UserDataObject; } }
    }
}
