/*
 * Declares the WCF contracts between call center clients and the host. A client opens a session on
 * ICCServiceContract, calls Connect, then sends agent or queue change requests; results and change
 * notifications come back through the one-way operations of ICCServiceCallbackContract rather than
 * as return values. ICCInfoContract is a second session contract for reading and setting single
 * agent states and requesting a snapshot, with its own callback contract. ICCServiceBaseContract
 * and ICCServiceBaseCallbackContract merge the service and callback contracts with the base
 * contracts under one explicit namespace, and add a catch-all operation for messages no other
 * operation matches.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.CallCenter.Info;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;

namespace CALBEREL.Atlas.CallCenter
{
    #region Service and callback implementation TO HOST
    /// <summary>
    /// AgentChange and QueueChange declare base detail types, so each concrete action type a client
    /// may actually send has to be listed here; the data contract serializer rejects a runtime type
    /// it does not know, so a new action subtype must be added to this list as well.
    /// </summary>
    [ServiceKnownType(typeof(ATUri))]
    [ServiceKnownType(typeof(ATGuid))]
    [ServiceKnownType(typeof(ATCallCenterAgentActionDetail))]
    [ServiceKnownType(typeof(ATCallCenterAgentActionChangeState))]
    [ServiceKnownType(typeof(ATCallCenterAgentActionChangeContact))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionDetail))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionRemoveAgents))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionAddAgent))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionAddAgents))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionAddAgentsBehaviour))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionChangeStrategy))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionUpdateAgent))]
    [ServiceKnownType(typeof(ATCallCenterQueueActionUpdateAgents))]

    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICCServiceCallbackContract))]
    [ATContract(typeof(ICCServiceContract), CallbackContract = typeof(ICCServiceCallbackContract))]
    [ATWcfShieldExceptions]
    public interface ICCServiceContract
    {
        /// <summary>
        /// If the Client returns from this call, the connection has been established. The callback sync context (for ApplyChanges events) has been established too.
        /// </summary>
        [OperationContract(Name = "ICCServiceContract.Connect")]
        void Connect();


        /// <summary>
        /// Change the state of one or more agents.
        /// </summary>
        [OperationContract(Name = "ICCServiceContract.AgentChange")]
        void AgentChange(ATCallCenterAgentActionDetail a_detail);

        /// <summary>
        /// Change one or more agent data or add or remove one ore more agents in one or more queues.
        /// </summary>
        [OperationContract(Name = "ICCServiceContract.QueueChange")]
        void QueueChange(ATCallCenterQueueActionDetail a_detail);
    }
    #endregion

    #region Service Listener interface
    /// <summary>
    /// Sessions are required, so only a binding that supports sessions can host this contract.
    /// Clients match operations by the Name given in OperationContract, not by the method name:
    /// ForceAgentBreakOut is exposed on the wire as "ICCInfoContract.ForceCallerBreakOut", and
    /// changing that string breaks existing clients while renaming the method does not.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICCInfoCallbackContract))]
    [ATContract(typeof(ICCInfoContract), CallbackContract = typeof(ICCInfoCallbackContract))]
    [ATWcfShieldExceptions]
    public interface ICCInfoContract
    {
        /// <summary>
        /// If the Client returns from this call, the connection has been established. The callback sync context (for ApplyChanges events) has been established too.
        /// </summary>
        [OperationContract(Name = "ICCInfoContract.Connect")]
        void Connect();


        /// <summary>
        /// Fire info snapshot to client.
        /// </summary>
        [OperationContract(Name = "ICCInfoContract.FireInfoSnapshot")]
        void FireInfoSnapshot();


        /// <summary>
        /// Gets the state for one agent user.
        /// </summary>
        [OperationContract(Name = "ICCInfoContract.GetAgentState")]
        API.ATCallCenterAgentSimpleState GetAgentState(ATGuid a_userGuid);


        /// <summary>
        /// Sets the agent state. The unit has to operate according the current agent strategy.
        /// </summary>
        [OperationContract(Name = "ICCInfoContract.SetAgentState")]
        void SetAgentState(ATGuid a_userGuid, API.ATCallCenterAgentSimpleState a_state);


        /// <summary>
        /// Force the agent of the current call to break out of this call at the given container and queue.
        /// </summary>
        [OperationContract(Name = "ICCInfoContract.ForceCallerBreakOut")]
        void ForceAgentBreakOut(ATGuid a_userGuid, Guid a_containerID, Guid a_queueID, string a_callID, string a_newDestination, ATCallCenterQueueEndCause a_breakOutCause);
    }
    #endregion

    #region Callback TO Client
    // The known types below cover the event argument types that may arrive in place of the
    // declared parameter types, plus the schedule and DTO types they carry. A type missing from
    // this list cannot be deserialized on the client, so each new event argument or DTO class sent
    // through these callbacks needs an entry here.
    [ServiceContract]
    [ATContract(typeof(ICCServiceContract), IsCallback = true)]
    [ATWcfShieldExceptions]
    [ServiceKnownType(typeof(ATCallCenterResultEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterAgentChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterAgentNewEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterAgentStateChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterAgentContactChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueCallingDataUpdateEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueStrategyChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueStateChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueKpiThresholdChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueScheduledWeekChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAddAgentsBehaviourChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueNameChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentAddedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentsChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentRemovedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueMemberEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueMemberStartEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueMemberUpdateEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueMemberCountChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueMemberEndEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueWaitingTimeDataChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentOfferingEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentBridgeStartEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentBridgeEndEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterQueueAgentBridgeFailEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterContainerChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterContainerAddedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterContainerRemovedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterContainerNameChangedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterContainerQueueAddedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterContainerQueueRemovedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterAgentRemovedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterUserEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterUserAddedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterUserRemovedEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterUserChangedRoleEventArgs))]
    [ServiceKnownType(typeof(ATCallCenterUserChangedLicenseEventArgs))]

    [ServiceKnownType(typeof(ATScheduledDaysDto))]
    [ServiceKnownType(typeof(ATScheduledExclusionDto))]
    [ServiceKnownType(typeof(ATScheduledWeekReadonlyDto))]

    [ServiceKnownType(typeof(ATCallCenterUserDTO))]
    [ServiceKnownType(typeof(ATCallCenterAgentDTO))]
    [ServiceKnownType(typeof(ATCallCenterQueueDTO))]
    [ServiceKnownType(typeof(ATCallCenterCallDTO))]
    [ServiceKnownType(typeof(ATCallCenterContainerDTO))]
    [ServiceKnownType(typeof(ATCallCenterSuperVisorDTO))]

    public interface ICCServiceCallbackContract
    {
        // One-way: the host does not wait for the client to process the result, and exceptions on
        // the client are not returned to the host. The result of AgentChange or QueueChange
        // reaches the client only through this call.
        [OperationContract(Name = "ICCServiceCallbackContract.OnChangeResult", IsOneWay = true), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ICCServiceCallbackContract.Event")]
        void OnChangeResult(ATCallCenterResultEventArgs a_agentState);

        // Each callback carries the same SyncContextName value, so all six are bound to the same
        // named context; giving one a different name would separate it from the others.
        [OperationContract(Name = "ICCServiceCallbackContract.OnAgentChanged", IsOneWay = true), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ICCServiceCallbackContract.Event")]
        void OnAgentChanged(ATCallCenterAgentChangedEventArgs a_evtArgs);

        [OperationContract(Name = "ICCServiceCallbackContract.OnQueueChanged", IsOneWay = true), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ICCServiceCallbackContract.Event")]
        void OnQueueChanged(ATCallCenterQueueChangedEventArgs a_evtArgs);

        [OperationContract(Name = "ICCServiceCallbackContract.OnUserChanged", IsOneWay = true), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ICCServiceCallbackContract.Event")]
        void OnUserChanged(ATCallCenterUserEventArgs a_evtArgs);

        [OperationContract(Name = "ICCServiceCallbackContract.OnContainerChanged", IsOneWay = true), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ICCServiceCallbackContract.Event")]
        void OnContainerChanged(ATCallCenterContainerChangedEventArgs a_evtArgs);

        // Sent one-way like the other events, so the host continues without knowing whether the
        // client has processed initialization.
        [OperationContract(Name = "ICCServiceCallbackContract.OnInitialized", IsOneWay = true), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "ICCServiceCallbackContract.Event")]
        void OnInitialized(ATCallCenterInitializedEventArgs a_evtArgs);
    }
    #endregion

    #region Callback TO Client
    /// <summary>
    /// Both the service and callback base contracts use this same namespace string, and it goes
    /// into the action names on the wire, so both sides must use the exact same value.
    /// </summary>
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.ICCServiceBaseContract")]
    [ATWcfShieldExceptions]
    public interface ICCServiceBaseCallbackContract : IATServiceBaseCallbackContract, ICCServiceCallbackContract
    {
        /// <summary>
        /// Action and ReplyAction "*" make this the dispatch target for any incoming callback
        /// message whose action matches no other operation; it receives and returns the raw
        /// Message. WCF allows only one such operation per contract.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
    #endregion

    #region Service and callback implementation TO HOST
    /// <summary>
    /// The callback type here is the base callback contract, so a client of this contract has to
    /// implement both the base callbacks and every ICCServiceCallbackContract event.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICCServiceBaseCallbackContract), Namespace = "http://CALBEREL.XPhone.ICCServiceBaseContract")]
    [ATWcfShieldExceptions]
    public interface ICCServiceBaseContract : IATServiceBaseContract, ICCServiceContract
    {
        /// <summary>
        /// Catch-all on the service side: any request whose action matches none of the Connect,
        /// AgentChange, QueueChange or base operations is handed here as a raw Message.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
    #endregion
}
