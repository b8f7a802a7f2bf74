/*
 * Snapshot of one call: its ID, caller name and number, the time it joined, and whether it is
 * connected. Agents hold it in Call and queues list it in Caller.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    [DataContract]
    public class ATCallCenterCallDTO : IExtensibleDataObject
    {
        [DataMember]
        public String ID { get; set; }
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public String Number { get; set; }
        [DataMember]
        public DateTime JoinedTime { get; set; }
        [DataMember]
        public Boolean Connected { get; set; }

        #region IExtensibleDataObject implementation
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }
}
