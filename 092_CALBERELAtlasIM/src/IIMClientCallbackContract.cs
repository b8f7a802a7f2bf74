/*
 * Declares the event operations delivered to an IM client: user state and registration changes,
 * new sessions, member and client state, messages, alerts, subject and tag changes, session
 * closing, and the result of enabling session events. Every session-level operation identifies its
 * session by a DateTime value. All twelve operations are one-way and carry the same
 * SyncContextName on their behavior attribute.
 */
namespace CALBEREL.Atlas.IM
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using CALBEREL.Atlas.Connection;

    /// <summary>
    /// ServiceKnownType adds ATUri, IMMessage and IMSessionInfo to the serializer's known types for
    /// every operation of this contract.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(ATUri))]
    [ServiceKnownType(typeof(IMMessage))]
    [ServiceKnownType(typeof(IMSessionInfo))]
    [ATContract(typeof(IIMClientContract), null, IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    public interface IIMClientCallbackContract
    {
        /// <summary>
        /// With IsOneWay, the sender gets no reply and no fault from the handler, which is why
        /// every operation returns void. The explicit Name gives each operation a distinct name on
        /// the wire.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.StateChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void StateChanged(ATUri a_user, IMState a_userState, List<IMRegistration> a_registrations);

        /// <summary>
        /// a_from pairs a sender uri with a string. a_mergeToMUC lists further session ids in the
        /// same DateTime form used as the session key elsewhere.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.NewSession")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void NewSession(DateTime a_sessionId, Tuple<ATUri, string> a_from
                      , IMSessionInfo a_sessionInfo, IMMessage a_message, List<DateTime> a_mergeToMUC);

        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.MemberStateChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void MemberStateChanged(DateTime a_sessionId, Dictionary<ATUri, IMChatState> a_members);

        /// <summary>
        /// This overload shares its C# name with the one above, and WCF needs each operation name
        /// to be unique, so it is exposed as MemberStateChangedEx. Members come as a list of pairs,
        /// which can hold a uri more than once, while clients come as a dictionary keyed by uri.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.MemberStateChangedEx")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void MemberStateChanged(DateTime a_sessionId, List<Tuple<ATUri, IMChatState>> a_members
                              , Dictionary<ATUri, IMChatState> a_clients);

        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.NewMessage")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void NewMessage(DateTime a_sessionId, List<IMMessage> a_messages);

        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.AlertSession")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void AlertSession(DateTime a_sessionId, IMMessage a_message);

        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.CloseSession")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void CloseSession(DateTime a_sessionId);

        /// <summary>
        /// This overload is exposed as CloseSessionExt to stay distinct from the one-argument
        /// CloseSession, and it adds who closed the session and why.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.CloseSessionExt")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void CloseSession(DateTime a_sessionId, ATUri a_closer, IMCloseStateReason a_reason);

        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.SubjectChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void SubjectChanged(DateTime a_sessionId, string a_subject);

        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.TagChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void TagChanged(DateTime a_sessionId, string a_tag);

        /// <summary>
        /// Endpoint information is a list of uri/bool pairs, so the same uri may appear in it more
        /// than once.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.ClientStateChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void ClientStateChanged(DateTime a_sessionId, IMChannels a_channels, List<Tuple<ATUri, bool>> a_endpointInfos, ATUri a_partnerInfo);

        /// <summary>
        /// This operation takes no session id. Its result is tied to the given channels, not to a
        /// single session.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IIMClientCallbackContract.SessionEventsEnabled")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IIMClientCallbackContract.Event")]
        void SessionEventsEnabled(IMChannels a_channels, IMSessionEventsResult a_result);
    }
}
