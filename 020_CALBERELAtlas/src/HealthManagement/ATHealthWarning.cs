namespace CALBEREL.Atlas.HealthManagement
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized through DataContract. Only the two DataMember properties cross the wire.
    /// </summary>
    [DataContract]
    public class ATHealthWarning
    {
        /// <summary>
        /// Returns the detailed health message information. This information can be displayed per server as tooltip for example.
        /// </summary>
        [DataMember]
        public String DetailedMessage { get; set; }

        /// <summary>
        /// Returns the short health message information. This information can be displayed within a notification pop-up for example.
        /// </summary>
        [DataMember]
        public String ShortMessage { get; set; }

        public ATHealthWarning(String a_detailedMessage, String a_shortMessage)
        {
            this.DetailedMessage = a_detailedMessage;
            this.ShortMessage = a_shortMessage;
        }
    }
}
