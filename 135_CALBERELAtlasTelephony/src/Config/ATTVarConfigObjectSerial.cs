namespace CALBEREL.Atlas.Telephony.Config
{
    using System;

    /// <summary>
    /// A variable configuration (VarConfig) of the lines of a PBX.
    /// </summary>
    [Serializable]
    public class ATTVarConfigObjectSerial : ATTConfigObjectSerial
    {
        public ATTVarConfigObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
        }

        public override ATTConfigObject Type { get { return ATTConfigObject.VarConfigObject; } }
    }
}
