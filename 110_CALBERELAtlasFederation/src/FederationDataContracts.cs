/*
 * Defines the serializable contact-request record exchanged over the federation contracts and the
 * flags enum of its states. Apart from ExtensionData, a request cannot be changed after it is
 * built, so a state change produces a new object through Update. Implementing
 * IExtensibleDataObject keeps members the local type does not define in ExtensionData, so they
 * survive a deserialize-and-reserialize round trip.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Federation
{
    [DataContract]
    public class FederationContactRequest : IExtensibleDataObject
    {
        public FederationContactRequest(long a_requestId, ATUri a_senderId, string a_senderName, string a_senderDN, ATUri a_receiverId, FederationContactRequestState a_state, System.DateTime a_firstAttempt, System.DateTime a_lastAttempt)
        {
            RequestId = a_requestId;
            SenderId = a_senderId;
            SenderName = a_senderName;
            SenderDN = a_senderDN;
            ReceiverId = a_receiverId;
            State = a_state;
            FirstAttempt = a_firstAttempt;
            LastAttempt = a_lastAttempt;
        }

        /// <summary>
        /// DataMember on properties with private setters lets the serializer read and assign them,
        /// while code outside the class can only read them.
        /// </summary>
        [DataMember]
        public long RequestId { get; private set; }

        [DataMember]
        public ATUri SenderId { get; private set; }

        [DataMember]
        public string SenderName { get; private set; }

        [DataMember]
        public string SenderDN { get; private set; }

        [DataMember]
        public ATUri ReceiverId { get; private set; }

        [DataMember]
        public FederationContactRequestState State { get; private set; }

        [DataMember]
        public System.DateTime FirstAttempt { get; private set; }

        [DataMember]
        public System.DateTime LastAttempt { get; private set; }

        /// <summary>
        /// Tests exact equality, so a combined State such as New | Processed (value 5) is not
        /// counted as new.
        /// </summary>
        public bool IsNew { get { return State == FederationContactRequestState.New; } }

        public override string ToString()
        {
            return string.Format("FederationContactRequest (RequestId = {0}, SenderId = {1}, SenderName = {2}, SenderDN = {3}, ReceiverId = {4}, State = {5}, FirstAttempt = {6}, LastAttempt = {7})", RequestId, SenderId, SenderName, SenderDN, ReceiverId, State, FirstAttempt, LastAttempt);
        }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Returns the same instance when the state is unchanged; otherwise it returns a copy with
        /// only State replaced, and ExtensionData is not carried over to the copy.
        /// </summary>
        public static FederationContactRequest Update(FederationContactRequest a_request, FederationContactRequestState a_state)
        {
            if (a_state == a_request.State) { return a_request; }
            return new FederationContactRequest(a_request.RequestId, a_request.SenderId, a_request.SenderName, a_request.SenderDN, a_request.ReceiverId, a_state, a_request.FirstAttempt, a_request.LastAttempt);
        }
    }

    /// <summary>
    /// Each value is a single bit (1, 2, 4, 8, 16), so values can be ORed into one uint; for
    /// example, New | Deleted is 9.
    /// </summary>
    [ DataContract,  Flags]
    public enum FederationContactRequestState : uint
    {
        [EnumMember]
        New = 1 << 0,

        [EnumMember]
        Unprocessed = 1 << 1,

        [EnumMember]
        Processed = 1 << 2,

        [EnumMember]
        Deleted = 1 << 3,

        /// <summary>
        /// Asks the server to store the sender as a contact and process the request (named by
        /// other client versions; the next free bit). It is sent, never a state a request is in.
        /// </summary>
        [EnumMember]
        DoStore = 1 << 4
    }
}
