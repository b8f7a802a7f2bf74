using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Sent from the service to the client once an agent is registered and can receive data; mainly
    /// carries rights.
    /// </summary>
    [DataContract]
    public class ATCallCenterInitializedEventArgs : EventArgs//CallCenterService to AtlasApp//Info wird geschickt wenn Agent an Call Center registriert wird und Daten empfangen können => Primär Rechte
    {
        [DataMember]
        public ATUri XmppAddress { get; private set; }

        [DataMember]
        public ATCallCenterUserDTO Data { get; private set; }

        public ATCallCenterInitializedEventArgs(ATUri a_xmppAddress, ATCallCenterUserDTO a_data)
            : base()
        {
            this.XmppAddress = a_xmppAddress;
            this.Data = a_data;
        }

        /// <summary>
        /// Present but the class does not implement IExtensibleDataObject, so the serializer does
        /// not fill it.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
    }
}
