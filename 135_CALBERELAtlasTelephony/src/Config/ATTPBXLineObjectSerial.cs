namespace CALBEREL.Atlas.Telephony.Config
{
    using System;

    /// <summary>
    /// A line (slot) of a PBX as configured on the server.
    /// </summary>
    [Serializable]
    public class ATTPBXLineObjectSerial : ATTConfigObjectSerial
    {
        public ATTPBXLineObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp, string a_name)
            : base(a_guid, a_modifyTimeStamp)
        {
            Name = a_name;
            LineAddressTrk = string.Empty;
        }

        public override ATTConfigObject Type { get { return ATTConfigObject.PBXLineObject; } }

        public string Name { get; set; }
        public ATGuid DialParamGuid { get; set; }

        /// <summary>
        /// Trunk prefix of the line address; empty for a new line.
        /// </summary>
        public string LineAddressTrk { get; private set; }

        public void ResetLineAddressTrk()
        {
            LineAddressTrk = string.Empty;
        }
    }
}
