/*
 * Reports the outcome of sending one message: its id, its resulting state and, when a protocol
 * other than Internal was used, that protocol's status code and text. It is a data contract that
 * keeps extension data. Its computed properties turn the failure states and protocol details into
 * an error flag and a readable description.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.IM
{
    [DataContract]
    public class IMSendMessageInfo :
        IExtensibleDataObject
    {
        /// <summary>
        /// Shorthand for an internal result: protocol Internal, status code 0 and an empty
        /// description, which makes HasErrorDescription false.
        /// </summary>
        public IMSendMessageInfo(Int64 a_messageId,
                                 IMMessageState a_state) :
            this(a_messageId,
                 a_state,
                 IMSendMessageProtocol.Internal,
                 0,
                 string.Empty)
        {
        }

        public IMSendMessageInfo(Int64 a_messageId,
                                 IMMessageState a_state,
                                 IMSendMessageProtocol a_protocol,
                                 Int32 a_protocolStatusCode,
                                 String a_protocolStatusDescription)
        {
            MessageId = a_messageId;
            State = a_state;
            Protocol = a_protocol;
            ProtocolStatusCode = a_protocolStatusCode;
            ProtocolStatusDescription = a_protocolStatusDescription;
        }

        #region Properties

        [DataMember]
        public Int64 MessageId { get; private set; }

        [DataMember]
        public IMMessageState State { get; private set; }

        [DataMember]
        public IMSendMessageProtocol Protocol { get; private set; }

        [DataMember]
        public Int32 ProtocolStatusCode { get; private set; }

        [DataMember]
        public String ProtocolStatusDescription { get; private set; }

        /// <summary>
        /// Holds members this contract does not know during deserialization, so they are written
        /// back when the object is serialized again.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.OrderingRules",
                         "SA1201:ElementsMustAppearInTheCorrectOrder",
                         Justification = "C#6: Properties with get/set-Methods.")]
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Only these three failure states count as errors.
        /// </summary>
        public Boolean HasError =>
            State == IMMessageState.Failed_Exception ||
            State == IMMessageState.Failed_MembersNotRegistered ||
            State == IMMessageState.Failed_SomeMembersNotReachable;

        /// <summary>
        /// A description exists only for Failed_Exception from a non-Internal protocol with a
        /// non-zero code or a non-blank description.
        /// </summary>
        public Boolean HasErrorDescription =>
            State == IMMessageState.Failed_Exception &&
            Protocol != IMSendMessageProtocol.Internal &&
            (ProtocolStatusCode != 0 || !string.IsNullOrWhiteSpace(ProtocolStatusDescription));

        public String ErrorDescription
        {
            get {
                if (!HasErrorDescription)
                {
                    return null;
                }
                // With code 0, the description must be non-blank to reach this point, giving the
                // protocol name, a colon and the text. Code 500 with a blank description gives the
                // protocol name and "500"; with text it gives the protocol name, "500", a comma
                // and the text.
                if (ProtocolStatusCode == 0)
                {
                    return string.Format("{0}: {1}", Protocol, ProtocolStatusDescription);
                }
                return string.IsNullOrWhiteSpace(ProtocolStatusDescription)
                    ? string.Format("{0}: {1}", Protocol, ProtocolStatusCode)
                    : string.Format("{0}: {1}, {2}", Protocol, ProtocolStatusCode, ProtocolStatusDescription);
            }
        }

        #endregion Properties

        #region Serialization

        [DebuggerHidden]
        public override string ToString()
        {
            return string.Format("IMSendMessageInfo(MessageId: '{0}', State: '{1}', Protocol: '{2}', ProtocolStatusCode: '{3}', ProtocolStatusDescription: '{4}')",
                                 MessageId, State, Protocol, ProtocolStatusCode, ProtocolStatusDescription);
        }

        #endregion Serialization
    }
}
