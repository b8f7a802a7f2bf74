using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// DTMF key of a voicemail announcement: the key (e.g. "1" or "noinput"), its action
    /// ("transfer", "record", "exit") and the transfer destination.
    /// </summary>
    [DataContract]
    public class UMSDtmfKey
    {
        public UMSDtmfKey(string a_id, string a_action, bool a_active)
        {
            ID = a_id;
            Action = a_action;
            Active = a_active;
        }

        [DataMember]
        public string ID { get; private set; }

        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public string Destination { get; set; }

        /// <summary>
        /// Name of the workflow announcement when Destination holds its guid
        /// </summary>
        [DataMember]
        public string DestinationWorkflowName { get; private set; }

        /// <summary>
        /// true, if Destination is a workflow guid rather than a number or system destination
        /// </summary>
        public bool IsDestinationGuid()
        {
            Guid guid;
            return Guid.TryParse(Destination, out guid);
        }
    }
}
