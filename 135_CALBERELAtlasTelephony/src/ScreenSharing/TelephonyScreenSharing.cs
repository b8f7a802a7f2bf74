/*
 * Declares a duplex WCF contract for screen-sharing sessions. The client calls the server
 * interface to start or stop the service and to create, close and edit sessions. The server
 * reports service state, session creation, session state and member changes back through the
 * callback interface named in CallbackContract. SessionMode.Required ties every call to one
 * session-bearing channel, and the duplex callback travels back to the client on that channel.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony.ScreenSharing
{
    /// <summary>
    /// Server side of the contract. Each operation sets an explicit Name, and that string, not the
    /// C# method name, identifies the operation on the wire, so renaming a method leaves peers
    /// compatible while editing a Name does not.
    /// </summary>
    [ATDoNotModify]
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ITelephonyScreenSharingServiceCallback))]
    [ATContract(typeof(ITelephonyScreenSharingService), CallbackContract = typeof(ITelephonyScreenSharingServiceCallback))]
    [ATWcfShieldExceptions(true, true)]
    public interface ITelephonyScreenSharingService /* Server */
    {
        [OperationContract(Name = "ITelephonyScreenSharingService.Start")]
        void Start();

        [OperationContract(Name = "ITelephonyScreenSharingService.Stop")]
        void Stop();

        /// <summary>
        /// Takes the full initial member list and flags in one call. The callback's
        /// OnSessionCreated echoes the same values and adds a session state.
        /// </summary>
        [OperationContract(Name = "ITelephonyScreenSharingService.CreateSessionAsync")]
        Task CreateSessionAsync(
            ATGuid a_serviceId,
            ATGuid a_sessionId,
            ATTScreenSharingMember[] a_members,
            ATTScreenSharingSessionFlags a_flags,
            string a_diagnostic);

        [OperationContract(Name = "ITelephonyScreenSharingService.CloseSessionAsync")]
        Task CloseSessionAsync(
            ATGuid a_sessionId);

        /// <summary>
        /// The presenter is passed as a value tuple, a user URI plus a sub id, rather than as a
        /// member object.
        /// </summary>
        [OperationContract(Name = "ITelephonyScreenSharingService.SetPresenterAsync")]
        Task SetPresenterAsync(
            ATGuid a_sessionId,
            (ATUri usr, ATGuid sub) a_presenter);

        /// <summary>
        /// The wire name is the singular "AddOrUpdateMemberAsync" while the method is plural. Peers
        /// match on the wire name, so it must stay as it is.
        /// </summary>
        [OperationContract(Name = "ITelephonyScreenSharingService.AddOrUpdateMemberAsync")]
        Task AddOrUpdateMembersAsync(
            ATGuid a_sessionId,
            ATTScreenSharingMember[] a_members);

        /// <summary>
        /// Members are removed by URI alone. The wire name is again the singular
        /// "RemoveMemberAsync".
        /// </summary>
        [OperationContract(Name = "ITelephonyScreenSharingService.RemoveMemberAsync")]
        Task RemoveMembersAsync(
            ATGuid a_sessionId,
            ATUri[] a_memberIds);
    }

    /// <summary>
    /// Callback side, implemented by the client. Every operation is IsOneWay, so the server sends
    /// without waiting for a reply, and no failure in the client handler reaches the sender. All
    /// five operations use the same SyncContextName.
    /// </summary>
    [ATDoNotModify]
    [ServiceContract]
    [ATContract(typeof(ITelephonyScreenSharingService), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    public interface ITelephonyScreenSharingServiceCallback /* Client-Callback */
    {
        [OperationContract(IsOneWay = true, Name = "ITelephonyScreenSharingServiceCallback.OnServiceChanged")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ITelephonyScreenSharingServiceCallback")]
        void OnServiceChanged(
            bool         a_inService,
            string       a_diagnostic);

        [OperationContract(IsOneWay = true, Name = "ITelephonyScreenSharingServiceCallback.OnSessionCreated")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ITelephonyScreenSharingServiceCallback")]
        void OnSessionCreated(
            ATGuid                       a_serviceId,
            ATGuid                       a_sessionId,
            ATTScreenSharingMember[]     a_members,
            ATTScreenSharingSessionFlags a_flags,
            ATTScreenSharingSessionState a_state,
            string                       a_diagnostic);

        [OperationContract(IsOneWay = true, Name = "ITelephonyScreenSharingServiceCallback.OnSessionState")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ITelephonyScreenSharingServiceCallback")]
        void OnSessionState(
            ATGuid                       a_sessionId,
            ATTScreenSharingSessionState a_state);

        /// <summary>
        /// The wire name "OnMemberAddOrUpdate" differs from the method name OnMembersAddOrUpdate.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "ITelephonyScreenSharingServiceCallback.OnMemberAddOrUpdate")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ITelephonyScreenSharingServiceCallback")]
        void OnMembersAddOrUpdate(
            ATGuid                   a_sessionId,
            ATTScreenSharingMember[] a_members);

        [OperationContract(IsOneWay = true, Name = "ITelephonyScreenSharingServiceCallback.OnMembersRemove")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ITelephonyScreenSharingServiceCallback")]
        void OnMembersRemove(
            ATGuid                   a_sessionId,
            ATUri[]                  a_memberIds);
    }
}
