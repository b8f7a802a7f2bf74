namespace CALBEREL.Atlas.Telephony.Config
{
    using System;

    /// <summary>
    /// A virtual line as configured on the server.
    /// </summary>
    [Serializable]
    public class ATTVirtualLineObjectSerial : ATTConfigObjectSerial
    {
        public ATTVirtualLineObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
        }

        public override ATTConfigObject Type { get { return ATTConfigObject.VirtualLineObject; } }

        /// <summary>
        /// Position among the lines of the same parent; 0 is the user's first line.
        /// </summary>
        public int ChildIndex { get; set; }

        /// <summary>
        /// The PBX line the virtual line uses.
        /// </summary>
        public ATGuid PrimaryLine { get; set; }
    }
}
