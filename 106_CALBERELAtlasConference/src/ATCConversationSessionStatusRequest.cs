using System;
using System.Runtime.Serialization;
using System.ServiceModel;

using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Connection;


namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// This message is sent by a conference enabled client to indicate the server to send a conference session
    /// status for this client.
    /// </summary>
    [DataContract(Name = "CSStatusRequest", Namespace = "http://schemas.datacontract.org/2004/07/CALBEREL.XPhone.Model")]
    [ServiceKnownType(typeof(ATGuid))]
    public class ATCConversationSessionStatusRequest : IExtensibleDataObject
    {
        #region Static constructor
        /// <summary>
        /// Registers the wire type name before the type is first used, so incoming requests decode
        /// to this class.
        /// </summary>
        static ATCConversationSessionStatusRequest()
        {
            // The first name must match the DataContract name and namespace above, or requests
            // will not resolve.
            IMMessage.AddBinaryTypeConverter("CALBEREL.XPhone.Model.CSStatusRequest", "CALBEREL.Atlas.Conference.ATCConversationSessionStatusRequest");
        }
        #endregion


        #region ctions
        /// <summary>
        /// Creates a session status request.
        /// </summary>
        public ATCConversationSessionStatusRequest()
        {
            // Every request carries the running client's version; ClientKey stays null with this
            // constructor.
            ClientVersion = ATClientVersionInfo.Version_Current;
        }

        /// <summary>
        /// Creates a session status request.
        /// </summary>
        /// <param name="a_clientKey">the key of the client that sent the status</param>
        public ATCConversationSessionStatusRequest(Guid? a_clientKey)
        {
            ClientKey = a_clientKey;
            ClientVersion = ATClientVersionInfo.Version_Current;
        }
        #endregion

        #region Serialized members
        /// <summary>
        /// Serialized as an int under "ClientVersionInt" so the contract does not depend on the
        /// enum type.
        /// </summary>
        [DataMember(Name="ClientVersionInt")]
        private int m_clientVersion;

        /// <summary>
        /// Indicates the version of the XPhone client which has send this status
        /// </summary>
        public ATClientVersionInfo ClientVersion
        {
            get { return (ATClientVersionInfo)m_clientVersion; }
            private set { m_clientVersion = (int)value; }
        }

        /// <summary>
        /// Gets the client identification key.
        /// </summary>
        [DataMember]
        public Guid? ClientKey { get; private set; }

        /// <summary>
        /// Indicates the sender's URI (is equal to the sender's 'from' attribute).
        /// When the message type is CSStatusRequest the From needs to be added to the ExtensionData.
        /// </summary>
        [DataMember]
        public ATUri From { get; set; }
        #endregion

        /// <summary>
        /// The serialization holder.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Only the sender URI is printed; the client key and version are left out.
        /// </summary>
        public override string ToString()
        {
            // A null From prints as an empty value.
            return string.Format("ATCConversationSessionStatusRequest({0})", From);
        }
    }
}
